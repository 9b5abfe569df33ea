// Several files call UIUtils without importing its namespace; this makes Platform.Utility visible to
// every file of the game.
global using Platform.Utility;

using System;

/// <summary>
/// Marks a constant as the ID of a leaderboard.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LeaderboardIDAttribute : Attribute
{
}

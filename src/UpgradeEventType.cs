/// <summary>What an upgrade analytics event upgraded.</summary>
public enum UpgradeEventType
{
	Level,
	Evolution,
	Ability
}

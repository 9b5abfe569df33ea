/// <summary>
/// Why a battle or the encounter map around it ended.
/// </summary>
public enum BattleLeaveReason
{
	INVALID,
	WIN,
	GIVEUP_LEAVEMAP,
	GIVEUP_DEFEATED,
}

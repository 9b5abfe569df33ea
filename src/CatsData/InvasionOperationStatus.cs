namespace CatsData
{
	/// <summary>The invasion service's answer to an operation.</summary>
	public enum InvasionOperationStatus
	{
		IOS_SUCCESS,
		/// <summary>Other names the files use for a success.</summary>
		IOS_OK = IOS_SUCCESS,
		Success = IOS_SUCCESS,
		IOS_INVASION_DOES_NOT_EXIST,
		IOS_INVASION_HAS_COMPLETED,
		IOS_INVASION_FULL,
		IOS_ALREADY_OWNS_INVASION,
		IOS_MAX_ACTIVE_INVASIONS,
		IOS_ALREADY_INVITED,
		IOS_NOT_PARTICIPANT,
		IOS_SESSION_IN_PROGRESS,
		IOS_NO_TELEPORTERS,
		IOS_NO_SERVER_DATA,
		IOS_SERVER_RESPONSE_NULL
	}
}

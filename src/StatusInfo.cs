/// <summary>What the login info popup shows: the offer to log in, a login just made, or logging out.</summary>
public enum StatusInfo
{
	Login,
	LoggedIn,
	Logout
}

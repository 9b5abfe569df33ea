public class FBSocialCreator : LoginClient.ISocialCreator {
	public FBSocialCreator () {
	}

	/// <summary>
	/// Always builds the wrapper with resetId false, whatever the caller passes, so Facebook logins
	/// never use the reset path.
	/// </summary>
	public KIWrapSocial Create( bool a_resetId){
		//NOTICE : always return not use ResetId Method to get authen key due to it is upgradeInstall dependent!
		a_resetId = false;

		return new KIWrapSocial (AuthenProvider.AP_FACEBOOK, new FacebookSocial (), a_resetId);
	}

	public AuthenProvider GetSocialProvider(){
		return AuthenProvider.AP_FACEBOOK;
	}
}

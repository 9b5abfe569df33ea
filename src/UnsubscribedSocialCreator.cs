/// <summary>
/// Builds a KIWrapSocial for AP_UNSUBSCRIBED, also wrapping a new Anon, and passes a_resetId
/// through unchanged.
/// </summary>
public class UnsubscribedSocialCreator : LoginClient.ISocialCreator {
	public UnsubscribedSocialCreator () {
	}
	
	public KIWrapSocial Create( bool a_resetId){
		return new KIWrapSocial (AuthenProvider.AP_UNSUBSCRIBED, new Anon (), a_resetId);
	}
	
	public AuthenProvider GetSocialProvider(){
		return AuthenProvider.AP_UNSUBSCRIBED;
	}
}

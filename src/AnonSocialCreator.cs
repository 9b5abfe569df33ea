/// <summary>
/// Builds a KIWrapSocial for AP_ANON around a new Anon, passing a_resetId through unchanged.
/// </summary>
public class AnonSocialCreator : LoginClient.ISocialCreator {
	public AnonSocialCreator () {
	}
	
	public KIWrapSocial Create( bool a_resetId){
		return new KIWrapSocial (AuthenProvider.AP_ANON, new Anon (), a_resetId);
	}
	
	public AuthenProvider GetSocialProvider(){
		return AuthenProvider.AP_ANON;
	}
}

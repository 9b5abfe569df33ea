/*
 * Contract that pairs an AuthenProvider identifier with a factory for a Unity ISocialPlatform.
 */
using UnityEngine.SocialPlatforms;

namespace Platform.Login
{
    public interface ISocialCreator
    {
        AuthenProvider ProviderID { get; }

        ISocialPlatform Create();
    }
}

// Stand-in for the Facebook SDK's AccessToken (Facebook.Unity).
// Holds only the signed-in user's id; FB.LogInWithReadPermissions sets CurrentAccessToken and
// FB.LogOut clears it. There is no real token: sign-in is not rebuilt.
namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }
}

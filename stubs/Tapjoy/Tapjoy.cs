// Stand-in for the Tapjoy plug-in (TapjoyUnity.TapjoyRuntimeCallbacks,
// TapjoyUnity.Internal.ApiBindingAndroid): the callbacks base the game derives from, and an
// Install that only logs with Debug.Log; there is no Tapjoy service.
using UnityEngine;

namespace TapjoyUnity
{
    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static void Install()
        {
            Debug.Log("[Tapjoy] ApiBindingAndroid.Install");
        }
    }
}

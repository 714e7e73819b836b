/*
 * Installs the Android API binding when this component awakes.
 */
using UnityEngine;
using TapjoyUnity.Internal;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        void Awake()
        {
            ApiBindingAndroid.Install();
        }
    }
}

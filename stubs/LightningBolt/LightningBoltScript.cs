// Stand-in for the Digital Ruby lightning bolt effect (DigitalRuby.LightningBolt.LightningBoltScript):
// a component that holds the two ends of a bolt and draws nothing. StopPlay clears the ends,
// deactivates the object and returns it to ScriptQueue (the pool the effect manager hands in),
// once only however often it is called.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public static Queue<LightningBoltScript> ScriptQueue;

        public GameObject StartObject;
        public GameObject EndObject;

        public void StopPlay()
        {
            StartObject = null;
            EndObject = null;
            gameObject.SetActive(false);
            if (ScriptQueue != null && !ScriptQueue.Contains(this))
            {
                ScriptQueue.Enqueue(this);
            }
        }
    }
}

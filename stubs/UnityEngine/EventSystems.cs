// Stand-in for UnityEngine.EventSystems.EventSystem, PointerEventData and RaycastResult (Unity engine): raycast hits are designated by the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    // Nothing is drawn, so nothing can be hit-tested: the console player says what the pointer
    // is over with SetRaycastHits (topmost first). The hits stay until replaced, cleared, or the
    // end of the frame in which the pointer is lifted (Input.SimulatePointerUp).
    public class EventSystem
    {
        static readonly EventSystem instance = new EventSystem();
        static readonly List<GameObject> hits = new List<GameObject>();

        public static EventSystem current { get { return instance; } }

        // Fed by the console player: the objects under the pointer, topmost first; none clears.
        public static void SetRaycastHits(params GameObject[] gameObjects)
        {
            hits.Clear();
            if (gameObjects != null)
                foreach (GameObject go in gameObjects)
                    if (go != null) hits.Add(go);
        }

        public static void ClearRaycastHits() { hits.Clear(); }

        // True while a designated hit is alive and active.
        public bool IsPointerOverGameObject()
        {
            foreach (GameObject go in hits)
                if (go != null && go.activeInHierarchy) return true;
            return false;
        }

        // The designated hits that are alive and active, in order; the position is not used.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in hits)
            {
                if (go != null && go.activeInHierarchy)
                {
                    RaycastResult r = new RaycastResult();
                    r.gameObject = go;
                    raycastResults.Add(r);
                }
            }
        }
    }
}

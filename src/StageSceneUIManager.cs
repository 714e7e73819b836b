using UnityEngine;

public class StageSceneUIManager : MonoBehaviour {
    /// <summary>
    /// Unity only calls OnDestroy, so this method name is not invoked by the engine.
    /// </summary>
    void  OnDestro()
    {
        Utility.ReleaseUI(transform);
    }

	// Use this for initialization
	void Start () {

		FadeScreenManager.CreateFadeIn();

    }

}

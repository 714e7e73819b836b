/*
 * Starts a fade-in when this scene UI starts and releases the UI through Utility when destroyed.
 */
using UnityEngine;

public class StageSceneUIManager : MonoBehaviour {
    void  OnDestroy()
    {
        Utility.ReleaseUI(transform);
    }

	// Use this for initialization
	void Start () {

		FadeScreenManager.CreateFadeIn();

    }

}

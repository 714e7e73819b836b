/*
 * Each load method starts a screen fade-out and passes it a callback that loads one of four named
 * scenes through SwitchSceneUIManager. The scene changes only when the fade calls that callback
 * back.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneLoader : MonoBehaviour {
    /// <summary>
    /// This reference is set in Awake, and nothing in this class resets it.
    /// </summary>
    public static SceneLoader Instance = null;

    private void Awake() {
        Instance = this;
    }

    public void LoadStageScene() {
        FadeScreenManager.CreateFadeOut(delegate () {
            SwitchSceneUIManager.LoadScene(Utility.StageSceneName);
        });
    }

    public void LoadLevelScene() {
        FadeScreenManager.CreateFadeOut(delegate () {
            SwitchSceneUIManager.LoadScene(Utility.LevelSceneName);
        });
    }

    public void LoadGameMainScene() {
        FadeScreenManager.CreateFadeOut(delegate () {
            SwitchSceneUIManager.LoadScene(Utility.GameSceneName);
        });
    }

    public void LoadStartGameScene() {
        FadeScreenManager.CreateFadeOut(delegate () {
            SwitchSceneUIManager.LoadScene(Utility.StartGameSceneName);
        });
    }
}

/*
 * Runs the match-3 game scene: on start it plays music, prepares the current level, logs a
 * level-start event, applies the level background, fades in and builds the game root and main game
 * UI. The same build step is repeated by TryAgain. The end-of-game paths route through here:
 * success shows its UI, failure shows a fail dialog whose callback either resumes play or takes a
 * heart and returns to the level scene. A static Instance exposes the manager while the scene
 * lives and is cleared on destroy.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneUIManager : MonoBehaviour
{
    public static GameSceneUIManager Instance;
    public UnityEngine.UI.Image background;
    /// <summary>
    /// Per chip type flag exposed through BombUseFlagDictionary; this class only creates it and
    /// never writes to it.
    /// </summary>
    Dictionary<ChipType, bool> bombUseFlagDictionary = new Dictionary<ChipType, bool>();
    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // The pool manager may already be gone during scene teardown, so the pool is cleared only
        // if it still exists.
        if (ChipPoolManager.Instance != null)
        {
            ChipPoolManager.Instance.ClearChipPool();
        }

        Utility.ReleaseUI(transform);

        Instance = null;
    }

    public Dictionary<ChipType, bool> BombUseFlagDictionary
    {
        get { return bombUseFlagDictionary; }
    }

    public UnityEngine.UI.Image Background
    {
        get { return background; }
    }

    // Use this for initialization
    void Start()
    {
        AudioManager.Instance.PlayMatch3Music();
        DataCenter.Instance.InitCurrentLevel();

        // The level number is turned into a string by concatenating it with an empty string.
        GoogleAnalyticsV4.getInstance().LogEvent("level", "start", string.Empty + DataCenter.Instance.CurrentLevelNumber, 1);

        // Without a level-specific background the image keeps whatever sprite the scene already
        // has.
        if (LevelInfoWrapper.Instance.gameMainBg != null)
        {
            background.sprite = LevelInfoWrapper.Instance.gameMainBg;
            background.SetNativeSize();
        }

        FadeScreenManager.CreateFadeIn(null);

        // Resetting the fail counter before rebuilding the root makes each fresh attempt start
        // with no recorded failures.
        EndGameFailUIManager.failTime = 0;
        Root.CreateGameMainRoot();
        MainGameUIManager.CreatMainGameUI(transform);
    }

    /// <summary>
    /// Rebuilds the game in the same order as Start, but skips music, level init, analytics,
    /// background and fade.
    /// </summary>
    public void TryAgain()
    {
        EndGameFailUIManager.failTime = 0;
        Root.CreateGameMainRoot();
        MainGameUIManager.CreatMainGameUI(transform);
    }

    public void ShowEndGameSuccessUI()
    {
        EndGameSuccessUIManager.CreatEndGameSuccessUI();
    }

    public void ShowEndGameFailUI(EndGameFailUIManager.EndGameFailType failType)
    {
        EndGameFailUIManager.CreatEndGameFailUI(transform, failType, EndGameFailUICallback);
    }

    /// <summary>
    /// canContinue resumes the current match. Otherwise the main UI is hidden, and HideCallback
    /// runs when that finishes. If the match had started, one heart is taken. The profile is first
    /// brought up to date so hearts regained over time are counted before the decrement. The result
    /// is clamped at zero and saved, so 0 hearts stays 0.
    /// </summary>
    public void EndGameFailUICallback(bool canContinue, EndGameFailUIManager.EndGameFailType failType)
    {   
        if (canContinue)
        {
            GameRoot.Instance.StartGame();
        }
        else
        {
            MainGameUIManager.Instance.MainGameHideFail(HideCallback);
            if (GameRoot.Instance.MatchStart)
            {
                DataCenter.Instance.CurrentProfile.UpdateHeartAndTime();
                DataCenter.Instance.CurrentProfile.CurrentHeart--;
                if (DataCenter.Instance.CurrentProfile.CurrentHeart < 0)
                {
                    DataCenter.Instance.CurrentProfile.CurrentHeart = 0;
                }
                DataCenter.Instance.CurrentProfile.SaveCurrentHeart();
            }
        }
    }

    public void HideCallback()
    {
        // The heart-reduced tip is given the level-scene loader as its callback, so the scene
        // change waits until the tip is dismissed.
        TipsUIManagerEndgame.CreateHeartReducedTips(SceneLoader.Instance.LoadLevelScene);
    }

    public void PassLevel()
    {   
        SceneLoader.Instance.LoadLevelScene();
    }

    /// <summary>
    /// Pre-game items are placed before the main loop is unpaused, so they are on the board when
    /// play begins.
    /// </summary>
    public void StartToPlay()
    {   
        List<UserDaoju> startDaojuList = LevelInfoWrapper.Instance.GetStartDaojuList();
        if (startDaojuList.Count > 0)
        {
            GameRoot.Instance.PutStartGameBomb(startDaojuList);
        }

        GameRoot.Instance.PauseMainLoop = false;
    }
}

/*
 * Sets up the level-selection scene through Init. It applies the level background, points the play
 * button at the unlocked level when it falls within this level set, and wires the shop, stage,
 * play, achievement, message and profile buttons. On a new profile it chains the fish-choosing
 * tutorial; otherwise it opens the TipsUIManagerQiandao dialog. The first time Init runs in a
 * session, Preloading builds the common dialogs hidden and dismisses them behind a loading mask
 * before fading in. PlayGame is the entry into a level: it checks the level is unlocked and spends
 * the fish walk and start dialog only when a heart is available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LevelSceneUIManager : MonoBehaviour
{
    public static LevelSceneUIManager Instance;

    public Transform playButtonTransform;
    /// <summary>
    /// Static, so it stays true across scene reloads and preloading happens once per run of the
    /// game.
    /// </summary>
    public static bool alreadyPreload;
    /// <summary>
    /// World position of the coin icon, cached by Init; use CoinPosition only after Init has run.
    /// </summary>
    Vector3 coinPosition;
    public GameObject loadingMask;

    public Image background;

    public Button shopButton;
    public Button stageButton;
    public Button playButton;
    public Button chengjiuButton;
    public Button messageButton;
    public Button profileButton;

    public Text playButtonText;
    public GameObject PlayButtonObject;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopStageMusic();
        }

        Utility.ReleaseUI(transform);

        Instance = null;
    }

    public Vector3 CoinPosition
    {
        get { return coinPosition; }
    }

    public void Init()
    {
        background.sprite = LevelInfoWrapper.Instance.levelSceneBg;

        FacebookManager.Instance.LoadAllMessage();
        GameObject playButtonNumberObject = transform.Find("play/number").gameObject;

        int unlockLevelNumber = DataCenter.Instance.CurrentProfile.currentLevelNumber;
        // The unlocked level is only used if it lies within this level set's start and end
        // numbers. Otherwise the play button is hidden, and CurrentLevelNumber is left as it was.
        if (unlockLevelNumber >= LevelInfoWrapper.Instance.startLevelNumber && unlockLevelNumber <= LevelInfoWrapper.Instance.endLevelNumber)
        {
            DataCenter.Instance.CurrentLevelNumber = unlockLevelNumber;
            playButtonText.text = unlockLevelNumber + "";
        }
        else
        {
            PlayButtonObject.SetActive(false);
        }

        Utility.SetPlayButtonLevelTextSize(playButtonNumberObject.GetComponent<RectTransform>(), playButtonText);

        coinPosition = transform.Find("coin/Image").position;

        if (FacebookManager.Instance.IsFBLogin())
        {
            StartCoroutine(UpdateUserProfile());
        }
         
        // New-player tutorial: the ChooseFish notice leads to the fish picker. On level 1 it then
        // shows the portal notice, then the play-button notice, whose callback counts collectibles
        // for the current level and loads the game scene directly. On other levels the chain ends
        // after the picker.
        if (DataCenter.Instance.CurrentProfile.fish == 0 && LevelInfoWrapper.Instance.currentStage == 0)
        {
            FishNoticeUIManager.CreateLevelSceneGuid(FishNoticeType.ChooseFish,
                () =>
                {
                    TipsUIManagerChooseFish.CreateChooseFish(() =>
                            {
                                if (unlockLevelNumber == 1)
                                {
                                    FishNoticeUIManager.CreateLevelSceneGuid(FishNoticeType.FirstLevelPortal, ()=>
                                    {
                                        FishNoticeUIManager.CreateLevelSceneGuid(FishNoticeType.PlayGameButton, null, () =>
                                        {
                                            LevelInfoWrapper.Instance.CaculateCollectionCount(DataCenter.Instance.CurrentLevelNumber);
                                            SceneLoader.Instance.LoadGameMainScene();
                                        });
                                    } );
                                }
                            });
                });
            
        }
        else
        {
            TipsUIManagerQiandao.CreateQiandao();    
        }

        // Both conditions only hold when the unlocked level is 14 and the range check above has
        // set it as the current level.
        if (unlockLevelNumber == 14 && unlockLevelNumber == DataCenter.Instance.CurrentLevelNumber)
        {
            FishNoticeUIManager.CreateMainGameNotice(FishNoticeType.Artwork);
        }

        shopButton.onClick.AddListener(
            () =>
            {
                TipsUIManagerShop.CreatShopDiamond(null, true);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });
        
        stageButton.onClick.AddListener(
            () =>
            {
                // Listeners are removed before loading, so further taps during the scene change do
                // nothing.
                stageButton.onClick.RemoveAllListeners();
                SceneLoader.Instance.LoadStageScene();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        playButton.onClick.AddListener(
            () =>
            {
                // Parses the button label. This works because Init and RefreshPlayButtonText only
                // ever write a level number into it.
                PlayGame(int.Parse(playButtonText.text));
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        chengjiuButton.onClick.AddListener(
            () =>
            {
                TipsUIManagerAchievements.CreateAchievements(true);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        messageButton.onClick.AddListener(
            () =>
            {
                TipsUIManagerMessageBox.CreateMessageBox(true);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        profileButton.onClick.AddListener(
            () =>
            {
                TipsUIManagerProfile.CreateProfile(DataCenter.Instance.CurrentProfile, null, true);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        // The else path still destroys the mask and fades in, so both paths end with the scene
        // visible.
        if (!alreadyPreload)
        {
            alreadyPreload = true;

            StartCoroutine(Preloading());
        }
        else
        {
            Destroy(loadingMask);
            FadeScreenManager.CreateFadeIn(null);
        }

        AudioManager.Instance.PlayStageMusic();
    }

    /// <summary>
    /// Each dialog is created without showing it. Waiting for the end of the frame lets them finish
    /// building. OnOutStage then dismisses each one, after which the mask is removed and the screen
    /// fades in.
    /// </summary>
    IEnumerator Preloading()
    {
        TipsUIManagerAchievements achievementsTips = TipsUIManagerAchievements.CreateAchievements(false);
        TipsUIManagerAskFriendHelp askFriendHelpTips = TipsUIManagerAskFriendHelp.CreateAskFriendsForHelp(false);
        TipsUIManagerProfile profileTips = TipsUIManagerProfile.CreateProfile(null, null, false);
        TipsUIManagerShop shopTips = TipsUIManagerShop.CreatShopDiamond(null, false);
        TipsUIManagerMessageBox messageBoxTips = TipsUIManagerMessageBox.CreateMessageBox(false);

        yield return new WaitForEndOfFrame();
        
        achievementsTips.OnOutStage();
        askFriendHelpTips.OnOutStage();
        profileTips.OnOutStage();
        shopTips.OnOutStage();
        messageBoxTips.OnOutStage();

        Destroy(loadingMask);

        FadeScreenManager.CreateFadeIn(null);
    }

    public void PlayGame(int levelNumber)
    {
        // Levels above the unlocked one are ignored silently.
        if (levelNumber > DataCenter.Instance.CurrentProfile.currentLevelNumber)
        {
            return;
        }


        // The current level is set before the camera moves, so MoveToCurrentLevel targets the
        // level just chosen.
        DataCenter.Instance.CurrentLevelNumber = levelNumber;
        MoveCamera.Instance.MoveToCurrentLevel();

        // Collectibles are counted and the start dialog opens only after the fish reaches the
        // portal. With no hearts, the no-heart tip is shown, and its callback opens the heart
        // shop.
        if (DataCenter.Instance.CurrentProfile.CurrentHeart > 0)
        {
            FishHome.Instance.MainFishToLevelPortal(
                MapRootManager.Instance.GetLevelPortalPosition(levelNumber),
                () =>
                {
                    LevelInfoWrapper.Instance.CaculateCollectionCount(levelNumber);
                    TipsUIManagerStartGame.CreatStartGameUI(SceneLoader.Instance.LoadGameMainScene, true);
                });
        }
        else
        {   
            TipsUIManagerNoHeart.CreatNoHeartTips(
                () =>
                {
                    TipsUIManagerShop.CreatShopHeart(null);
                });
        }
    }

    public Vector3 GetCoinTargetPosition()
    {
        // Unlike CoinPosition, this looks the icon up again on each call and returns its local
        // position.
        return transform.Find("coin/Image").localPosition;
    }

    public Transform GetCoinRootTransform()
    {
        return transform.Find("coin");
    }

    public void Refresh()
    {
        DiamondUIManager.Instance.Refresh();
        CoinUIManager.Instance.Refresh();
    }

    public static void RefreshDiamondAndCoin()
    {
        // Safe to call from any scene: it does nothing unless the level scene is active and this
        // manager exists.
        if (SceneManager.GetActiveScene().name == Utility.LevelSceneName && Instance != null)
        {
            Instance.Refresh();
        }
    }

    IEnumerator UpdateUserProfile()
    {
        ProfileModel pm = DataCenter.Instance.GenerateProfileModel();
        // Waits on the profile upload to the server.
        yield return ServerWrapper.Instance.UpdateProfile(pm);
    }

    public void RefreshPlayButtonText()
    {
        playButtonText.text = DataCenter.Instance.CurrentProfile.currentLevelNumber + "";
    }
}

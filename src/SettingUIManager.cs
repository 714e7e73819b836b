/*
 * Drives a collapsible settings menu. A toggle button plays show or hide clips chosen by the
 * active scene, and a panel of six buttons toggles music and sound, opens tip dialogs, or ends the
 * match or leaves for the level scene. Start records the scene name, positions the root and wires
 * every listener. OnSettingClick flips the shared settingSelected flag and plays the matching
 * clip, and Update closes an open menu when a click lands outside the "Setting" layer. Mute
 * overlays mirror AudioManager's flags through UpdateSoundAndMusicStatus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine.SceneManagement;

using System.Collections.Generic;

public class SettingUIManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no menu exists; Update calls
	/// OnSettingClick through it.
	/// </summary>
	public static SettingUIManager Instance;
	/// <summary>
	/// True while the panel is shown; only OnSettingClick changes it, and Update reads it to decide
	/// whether an outside click should close the panel.
	/// </summary>
	private bool settingSelected = false;

	public bool SettingSelected {
		get {
			return settingSelected;
		}
	}

	Animator animator;
    /// <summary>
    /// Captured once in Start. OnSettingClick compares it with the level and game scene names, and
    /// in any other scene no clip is played.
    /// </summary>
    string sceneName;
    GameObject musicMuteGameObject;
    GameObject soundMuteGameObject;
    public Button settingButton;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
	void Start () {
        Scene currentScene = SceneManager.GetActiveScene();
        sceneName = currentScene.name;
		RectTransform rectTransform = GetComponent<RectTransform> ();
		animator = GetComponent<Animator> ();

		// Level scene: anchored at the bottom-left corner and placed 60 units right and up. Game
		// scene: anchored top-right and placed 60 units down. In any other scene the prefab's own
		// layout is kept.
		if (sceneName == Utility.LevelSceneName) {
			rectTransform.anchorMax = rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchoredPosition3D = new Vector3 (60f,60f,0);
			animator.Play ("setting_default_map");
		} else if (sceneName == Utility.GameSceneName) {
			rectTransform.anchorMax = rectTransform.anchorMin = Vector2.one;
			rectTransform.anchoredPosition3D = new Vector3 (0,-60f,0);
			animator.Play ("setting_default_game");
		}

        // Must run before UpdateSoundAndMusicStatus, which dereferences both overlays; if the
        // prefab lacks either child, Find returns null and .gameObject throws.
        musicMuteGameObject = transform.Find("setting_panel/button1/mute").gameObject;
        soundMuteGameObject = transform.Find("setting_panel/button2/mute").gameObject;

        UpdateSoundAndMusicStatus();

		Transform settingPanel = transform.Find ("setting_panel");
		settingPanel.Find ("button1").GetComponent<Button>().onClick.AddListener(
			()=>
		{
			// Flip the flag, persist it under "music" as 1 or 0, then refresh the overlay so the
			// mute mark matches the new state.
			AudioManager.Instance.MusicStatus = !AudioManager.Instance.MusicStatus;

			PlayerPrefs.SetInt("music", AudioManager.Instance.MusicStatus ? 1 : 0);

            UpdateSoundAndMusicStatus();
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
		});

		settingPanel.Find ("button2").GetComponent<Button>().onClick.AddListener(
			()=>
            {
				AudioManager.Instance.SoundStatus = !AudioManager.Instance.SoundStatus;

                PlayerPrefs.SetInt("sound", AudioManager.Instance.SoundStatus ? 1 : 0);

                UpdateSoundAndMusicStatus();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
		});

		// Buttons 3 to 5 each open a dialog and then toggle the menu, which closes it when it was
		// open.
		settingPanel.Find ("button3").GetComponent<Button> ().onClick.AddListener (
			() => {
				TipsUIManagerInviteFriend.CreateInviteFriendWithLoading();
				OnSettingClick ();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);

            });

		settingPanel.Find ("button4").GetComponent<Button> ().onClick.AddListener (
			() => {
				TipsUIManagerHelpFriend.CreateHelpFriend();
				OnSettingClick ();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);

            });

		settingPanel.Find ("button5").GetComponent<Button> ().onClick.AddListener (
			() => {
				TipsUIManagerSetting.CreateTipsSetting ();
				OnSettingClick ();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

		Button endButton = settingPanel.Find ("button6").GetComponent<Button> ();
		endButton.onClick.AddListener (
			() => {
			// During a match the player is asked to confirm ending. Otherwise this button's
			// listeners are removed first, so a second click cannot start another load of the
			// level scene.
			if (GameRoot.Instance.MatchStart) {
				TipsUIManagerEndOrContinue.CreateEndOrContinueTips ();
			} else {
					endButton.onClick.RemoveAllListeners();
				SceneLoader.Instance.LoadLevelScene ();
			}

			OnSettingClick ();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);

            });

        settingButton.onClick.AddListener(() => 
        {
            OnSettingClick();
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
        });
	}


	/// <summary>
	/// Each call inverts the state and plays the clip for the current scene; for example, false to
	/// true in the game scene plays setting_show_game.
	/// </summary>
	void OnSettingClick()
	{
		settingSelected = !settingSelected;

		if (settingSelected) {

			if (sceneName == Utility.LevelSceneName) {
				animator.Play ("setting_show_map");
			} else if (sceneName == Utility.GameSceneName) {
				animator.Play ("setting_show_game");
			}

		} else {

			if (sceneName == Utility.LevelSceneName) {
				animator.Play ("setting_hide_map");
			} else if (sceneName == Utility.GameSceneName) {
				animator.Play ("setting_hide_game");
			}
		}
	}

    /// <summary>
    /// Each overlay is hidden when its status is on and shown when it is off.
    /// </summary>
    public void UpdateSoundAndMusicStatus()
    {
        if (AudioManager.Instance.SoundStatus)
        {
            soundMuteGameObject.SetActive(false);
        }
        else
        {
            soundMuteGameObject.SetActive(true);
        }

        if (AudioManager.Instance.MusicStatus)
        {
            musicMuteGameObject.SetActive(false);
        }
        else
        {
            musicMuteGameObject.SetActive(true);
        }
    }

    void Update()
    {
        // Only the topmost UI hit is tested. A click on nothing, or on an object whose layer is
        // not "Setting", closes the open menu.
        if (settingSelected && Input.GetMouseButtonDown(0))
        {
            PointerEventData pData = new PointerEventData(EventSystem.current);
            pData.position = Input.mousePosition;
            List<RaycastResult> resultList = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pData, resultList);
            if (resultList.Count <= 0 || resultList[0].gameObject.layer != LayerMask.NameToLayer("Setting"))
            {
                Instance.OnSettingClick();
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Loads the setting prefab from Resources, instantiates it and parents it under parent.
    /// SetParent keeps world scale by default, so local scale is reset to 1 afterwards.
    /// </summary>
    public static void CreateSettingButton(Transform parent)
    {
        Object res = Resources.Load("Prefab/UI/setting");
        GameObject settingObject = GameObject.Instantiate(res) as GameObject;
        SettingUIManager settingUIManager = settingObject.GetComponent<SettingUIManager>();
        settingUIManager.transform.SetParent(parent);
        settingUIManager.transform.localScale = Vector3.one;
    }
}

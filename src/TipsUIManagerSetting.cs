/*
 * A settings panel that wires buttons for Facebook login or logout, store rating, feedback email
 * and an auto-download switch. The Facebook labels reflect the login state when the panel starts.
 * The switch flips a static flag, persists it and redraws itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class TipsUIManagerSetting : TipsUIManager {
	public Text fbText1;
	public Text fbText2;
	public Text fbText3;
	public Image updateButtonImage;
	public Sprite updateSwitchOnSprite;
	public Sprite updateSwitchOffSprite;
	public Text updateSwitchOnText;
	public Text updateSwitchOffText;
    public Button fbLoginButton;
    public Button rateButton;
    public Button emailButton;
    public Button autoUpdateButton;
    private string logoutText = "logout";
    private string logoutFacebookText = "logout facebook";
    private string loginText = "login";
    private string loginFacebookText = "login facebook";

    protected override void Start()
    {
        // The three labels are chosen once, at Start, and are not refreshed if the login state
        // changes while the panel is open.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            fbText1.text = logoutText;
            fbText2.text = logoutFacebookText;
            fbText3.text = logoutText;
        }
        else
        {
            fbText1.text = loginText;
            fbText2.text = loginFacebookText;
            fbText3.text = loginText;
        }
        RefreshUpdateSwitch();
        fbLoginButton.onClick.AddListener(delegate () {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            // The action is cleared before hiding, so closing through this button triggers no ok
            // or cancel behaviour.
            actionType = ActionType.None;
            if (animator != null)
            {
                animator.Play("UIBasicHide");
            }

            if (Facebook.Unity.FB.IsLoggedIn)
            {
                FacebookManager.Instance.LogoutFB();
            }
            else
            {
                // A blocking mask covers the panel during login. On success the start scene is
                // reloaded. On failure the mask is removed so the panel is usable again.
                GameObject loadingObject = MaskUIManager.CreatMask(transform, false, true);
                FacebookManager.Instance.LoginFB(delegate () {
                    if (Facebook.Unity.FB.IsLoggedIn)
                    {
                        SceneLoader.Instance.LoadStartGameScene();
                    }
                    else
                    {
                        Destroy(loadingObject);
                    }
                });
            }
        });

        rateButton.onClick.AddListener(delegate () {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        });

        emailButton.onClick.AddListener(delegate () {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            SendEmail();
        });

        autoUpdateButton.onClick.AddListener(delegate ()
        {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            // The flag is stored as 1 or 0 under its PlayerPrefs key, and the switch graphic is
            // then redrawn to match.
            LevelInfoWrapper.AutoDownloadStage = !LevelInfoWrapper.AutoDownloadStage;
            int save = LevelInfoWrapper.AutoDownloadStage ? 1 : 0;
            PlayerPrefs.SetInt(LevelInfoWrapper.AutoDownloadStageKey, save);
            RefreshUpdateSwitch();
        });
        // The base Start runs after the listeners and labels are set up.
        base.Start();
    }

    private void SendEmail()
    {
        string email = "feedback@studio.example";
        string subject = EscapeForMailto("Suggestion of Deep In Ocean-Match3 ");
        string body = EscapeForMailto("Say something to the developer team!");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    string EscapeForMailto(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Swaps the button sprite and shows exactly one of the on/off labels, following the current
    /// flag.
    /// </summary>
    void RefreshUpdateSwitch()
    {
        if (LevelInfoWrapper.AutoDownloadStage)
        {
            updateButtonImage.sprite = updateSwitchOnSprite;
            updateSwitchOnText.gameObject.SetActive(true);
            updateSwitchOffText.gameObject.SetActive(false);
        }
        else {
            updateButtonImage.sprite = updateSwitchOffSprite;
            updateSwitchOnText.gameObject.SetActive(false);
            updateSwitchOffText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the panel under the tagged UI root at zero scale and centered, like the other tips
    /// panels.
    /// </summary>
    public static void CreateTipsSetting() {
		GameObject prefab=Resources.Load("Prefab/UI/tips_setting") as GameObject;
		GameObject go=GameObject.Instantiate(prefab);
		TipsUIManagerSetting t=go.GetComponent<TipsUIManagerSetting>();
		t.transform.SetParent (GameObject.FindGameObjectWithTag("UIRoot").transform);
		t.transform.localScale=Vector3.zero;
		t.transform.localPosition=Vector3.zero;
	}


}

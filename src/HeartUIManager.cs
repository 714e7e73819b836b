/*
 * Shows the player's heart count and the countdown to the next heart in the level scene, and
 * toggles the heart popup from its button. When hearts are below the maximum, a self-rescheduling
 * TimerTick counts the profile's currentHeartTime down once a second. At zero it grants a heart,
 * saves it and restarts the countdown if hearts are still short. Refresh re-syncs the display
 * after outside changes, starting or cancelling the timer. The static RefreshHeartAndTime routes
 * to it only when the level scene is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class HeartUIManager : MonoBehaviour
{
    public static HeartUIManager Instance;
    public Button heartButton;
    public Text timeText;
    public Text heartText;
    public GameObject heartPopupObject;
    public GameObject fullObject;
    public GameObject countObject;
    public GameObject noLimitObject;
    public GameObject buyButtonObject;
    /// <summary>
    /// Cached in Start; Refresh and TimerTick rely on Start having run first.
    /// </summary>
    Profile currentProfile;

    private void Awake()
    {
        Instance = this;    
    }

    // Use this for initialization
    void Start()
    {
        currentProfile = DataCenter.Instance.CurrentProfile;
        currentProfile.UpdateHeartAndTime();

        // A negative heart count is shown as "0".
        if (currentProfile.CurrentHeart > 0)
        {
            heartText.text = currentProfile.CurrentHeart + "";
        }
        else
        {
            heartText.text = "0";
        }

        if (currentProfile.CurrentHeart >= currentProfile.maxHeart)
        {
            timeText.text = "30:00";
            // When full, the stored countdown is reset to the full interval so it starts from the
            // top once a heart is spent.
            currentProfile.currentHeartTime = Utility.HeartTime;

            fullObject.SetActive(true);
            buyButtonObject.SetActive(false);
            countObject.SetActive(false);
        }
        else
        {
            timeText.text = currentProfile.currentHeartTime + "";
            // A zero delay makes the first tick run on the next frame, so the display steps down
            // by one second right away.
            Invoke("TimerTick", 0f);

            fullObject.SetActive(false);
            buyButtonObject.SetActive(true);
            countObject.SetActive(true);
        }

        // Unlimited hearts hide the full and buy indicators regardless of the branch above, but
        // the countdown keeps running.
        if (DataCenter.Instance.CurrentProfile.GetNoLimitedHeartTimeLeft() > 0)
        {
            fullObject.SetActive(false);
            buyButtonObject.SetActive(false);
            noLimitObject.SetActive(true);
        }

        heartButton.onClick.AddListener(
        () =>
        {
            // The button toggles the popup, so a second press closes it.
            heartPopupObject.SetActive(!heartPopupObject.activeSelf);
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
        });
    }

    void TimerTick()
    {
        // Decrements the profile value in place and formats minutes:seconds. For example, 125
        // becomes 124, which shows as 2:04 (124/60 = 2, 124%60 = 4 with a leading zero).
        int secondsLeft = --currentProfile.currentHeartTime;
        int seconds = secondsLeft%60;
        if (seconds < 10)
        {
            timeText.text = secondsLeft/60+":0"+seconds;
        }
        else
        {
            timeText.text = secondsLeft/60+":"+seconds;
        }

        // Each tick schedules the next one. Only one chain should be pending, otherwise the
        // countdown would move faster than once a second.
        if (secondsLeft > 0)
        {
            Invoke("TimerTick", 1f);
        }
        else 
        {
            // The heart is saved and the stored time cleared before the in-memory countdown is
            // reset to the full interval.
            currentProfile.CurrentHeart++;
            currentProfile.SaveCurrentHeart();
            currentProfile.SaveHeartTime(0);
            currentProfile.currentHeartTime = Utility.HeartTime;

            // Keeps ticking only while hearts remain below the maximum; at the maximum the timer
            // stops and the full state is shown.
            if (currentProfile.CurrentHeart < currentProfile.maxHeart)
            {
                Invoke("TimerTick", 1f);
                fullObject.SetActive(false);
                buyButtonObject.SetActive(true);
                countObject.SetActive(true);
            }
            else
            {
                timeText.text = "30:00";
                fullObject.SetActive(true);
                buyButtonObject.SetActive(false);
                countObject.SetActive(false);
            }

            heartText.text = currentProfile.CurrentHeart + "";
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void Refresh()
    {   
        if (currentProfile.CurrentHeart > 0)
        {
            heartText.text = currentProfile.CurrentHeart + "";
        }
        else
        {
            heartText.text = "0";
        }

        if (currentProfile.CurrentHeart >= currentProfile.maxHeart)
        {
            timeText.text = "30:00";
            currentProfile.currentHeartTime = Utility.HeartTime;

            fullObject.SetActive(true);
            buyButtonObject.SetActive(false);
            countObject.SetActive(false);
            // Stops any pending tick once hearts are full, so a leftover chain cannot grant hearts
            // beyond the maximum.
            CancelInvoke("TimerTick");

        }
        else
        {   
            // Starts a chain only if none is pending, so repeated refreshes never stack a second
            // countdown.
            if (!IsInvoking("TimerTick"))
            {
                Invoke("TimerTick", 0f);    
            }

            fullObject.SetActive(false);
            buyButtonObject.SetActive(true);
            countObject.SetActive(true);
        }

        // Uses NoLimitedHeartOpen here, while Start checks the remaining unlimited time instead.
        if (DataCenter.Instance.CurrentProfile.NoLimitedHeartOpen)
        {
            noLimitObject.SetActive(true);
            fullObject.SetActive(false);
            buyButtonObject.SetActive(false);
        }
        else
        {
            noLimitObject.SetActive(false);
        }
    }

    public static void RefreshHeartAndTime()
    {   
        // Instance is dereferenced without a null check, so this relies on the level scene always
        // containing this component.
        if (SceneManager.GetActiveScene().name == Utility.LevelSceneName)
        {
            Instance.Refresh();
        }
    }
}

using UnityEngine;

/// <summary>
/// 友盟统计
/// </summary>

public class UmengManager : MonoBehaviour
{
    /// <summary>
    /// The pause state that the engine last reported.
    /// </summary>
    bool isPause;

    /// <summary>
    /// The instance kept across scene loads; a reloaded start scene brings another, which removes
    /// itself.
    /// </summary>
    static UmengManager instance;

    // Use this for initialization
    void Start ()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
        // Kept across scene loads so one instance keeps pausing and resuming the session for the
        // whole app.
        DontDestroyOnLoad(transform.gameObject);

        Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        isPause = pauseStatus;
        if (isPause)
            Umeng.Analytics.onPause();
        else
            Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
    }

    void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}

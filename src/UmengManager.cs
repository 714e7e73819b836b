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

    // Use this for initialization
    void Start ()
    {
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

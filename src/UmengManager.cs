using UnityEngine;

/// <summary>
/// 友盟统计
/// </summary>

public class UmengManager : MonoBehaviour
{
    /// <summary>
    /// Starts true because Start has already resumed the session, so the first focus change reports
    /// a pause.
    /// </summary>
    bool isPause = true;

    // Use this for initialization
    void Start ()
    {
        // Kept across scene loads so one instance keeps pausing and resuming the session for the
        // whole app.
        DontDestroyOnLoad(transform.gameObject);

        Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
    }

    void OnApplicationPause()
    {
        if (isPause)
            Umeng.Analytics.onPause();
        else
            Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);

        // Relies on pause and resume callbacks strictly alternating; the method does not read the
        // actual pause state.
        isPause = !isPause;
    }

    void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}

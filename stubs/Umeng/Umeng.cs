// Stand-in for the Umeng analytics plug-in (Umeng.Analytics, Umeng.GA): accepts the calls and logs
// them with Debug.Log; nothing is sent anywhere. AppKey and ChannelId are the values last given to
// StartWithAppKeyAndChannelId (null before).
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static string AppKey { get; private set; }

        public static string ChannelId { get; private set; }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            Debug.Log("[Umeng] StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void SetLogEnabled(bool value)
        {
            Debug.Log("[Umeng] SetLogEnabled " + value);
        }

        public static void onResume(string appKey, string channelId)
        {
            Debug.Log("[Umeng] onResume " + appKey + " " + channelId);
        }

        public static void onPause()
        {
            Debug.Log("[Umeng] onPause");
        }

        public static void onKillProcess()
        {
            Debug.Log("[Umeng] onKillProcess");
        }
    }

    public static class GA
    {
        public static void StartLevel(string level)
        {
            Debug.Log("[Umeng] GA.StartLevel " + level);
        }

        public static void FinishLevel(string level)
        {
            Debug.Log("[Umeng] GA.FinishLevel " + level);
        }
    }
}

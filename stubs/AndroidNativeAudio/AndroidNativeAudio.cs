// Stand-in for the Android Native Audio plug-in (AndroidNativeAudio for sound effects, ANAMusic for
// music). There is no sound device: load hands out ids counting up from 1, and the other calls only
// keep each id's state (file, playing, position, looping, volume, play in background) in a
// dictionary. pauseAll pauses what is playing and resumeAll plays those again; both log the music with Debug.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AndroidNativeAudio
{
    private static readonly Dictionary<int, string> files = new Dictionary<int, string>();
    private static int lastStreamId;

    /// <summary>No sound device, so there is no pool to make.</summary>
    public static void makePool(int maxStreams)
    {
    }

    public static int load(string audioFile)
    {
        int id = files.Count + 1;
        files[id] = audioFile;
        return id;
    }

    /// <summary>Returns a new stream id for a loaded file, -1 for an unknown one.</summary>
    public static int play(int fileID)
    {
        if (!files.ContainsKey(fileID))
        {
            return -1;
        }
        return ++lastStreamId;
    }
}

public static class ANAMusic
{
    private class Music
    {
        public string file;
        public bool playing;
        public bool pausedByPauseAll;
        public int positionMsec;
        public bool looping;
        public float volume = 1f;
        public bool playInBackground = true;
    }

    private static readonly Dictionary<int, Music> musics = new Dictionary<int, Music>();

    /// <summary>A new world has no music loaded (PlayerLoop.Reset).</summary>
    internal static void Reset() { musics.Clear(); }

    public static int load(string audioFile)
    {
        int id = musics.Count + 1;
        musics[id] = new Music { file = audioFile };
        return id;
    }

    public static void play(int musicID) { With(musicID, m => { m.playing = true; m.pausedByPauseAll = false; }); }

    public static void pause(int musicID) { With(musicID, m => { m.playing = false; m.pausedByPauseAll = false; }); }

    public static void seekTo(int musicID, int msec) { With(musicID, m => m.positionMsec = msec); }

    public static void setLooping(int musicID, bool looping) { With(musicID, m => m.looping = looping); }

    public static void setVolume(int musicID, float volume) { With(musicID, m => m.volume = volume); }

    public static void setPlayInBackground(int musicID, bool playInBackground) { With(musicID, m => m.playInBackground = playInBackground); }

    private static void With(int musicID, Action<Music> change)
    {
        Music m;
        if (musics.TryGetValue(musicID, out m)) change(m);
    }

    public static void pauseAll()
    {
        Music[] paused = musics.Values.Where(m => m.playing).ToArray();
        foreach (Music m in paused)
        {
            m.playing = false;
            m.pausedByPauseAll = true;
        }
        Debug.Log("[ANAMusic] pauseAll" + string.Concat(paused.Select(m => " " + m.file)));
    }

    public static void resumeAll()
    {
        Music[] resumed = musics.Values.Where(m => m.pausedByPauseAll).ToArray();
        foreach (Music m in resumed)
        {
            m.playing = true;
            m.pausedByPauseAll = false;
        }
        Debug.Log("[ANAMusic] resumeAll" + string.Concat(resumed.Select(m => " " + m.file)));
    }
}

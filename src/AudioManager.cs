/*
 * Plays the game's music and sound effects through native Android audio calls and handles the back
 * key. Start reads the saved on/off settings and loads one effect per ToneType plus two music
 * tracks. PlayTone only queues an effect, and Update plays the queued effects together every sixth
 * frame. The MusicStatus and SoundStatus setters change the flags and, depending on the active
 * scene, start or stop the matching track and call MapRootManager's UpdateBubbleSoundStatus.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    int toneQueueIndex;
    ToneType[] toneQueue = new ToneType[20];
    /// <summary>
    /// Marks each ToneType with 1 while it waits in the queue and 0 otherwise, so each tone is
    /// queued at most once per flush.
    /// </summary>
    int[] toneFlagArray;
    int[] toneIdArray;

    int stageBgMusicId;
    int match3BgMusicId;

    bool musicStatus;
    bool soundStatus;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
    void Start()
    {
        InitSoundStatus();
        AndroidNativeAudio.makePool(10);

        // ToneType.Max must cover every ToneType value; each file is named after the enum member, e.g.
        // sound/tone/<member>.mp3.
        toneIdArray = new int[(int)ToneType.Max];
        toneFlagArray = new int[(int)ToneType.Max];
        for (int i = 0; i < (int)ToneType.Max; i++)
        {
            toneIdArray[i] = AndroidNativeAudio.load("sound/tone/" +(ToneType)i + ".mp3");
        }
        
        stageBgMusicId = ANAMusic.load("sound/music/Stage.mp3");
        match3BgMusicId = ANAMusic.load("sound/music/Match3.mp3");
        ANAMusic.setPlayInBackground(stageBgMusicId, false);
        ANAMusic.setPlayInBackground(match3BgMusicId, false);

    }

    void Update()
    {
        // Tones requested between flushes play together here every sixth frame. At 60 frames per
        // second that is ten flushes a second, and several requests for one tone within a window
        // play it once.
        if (Time.frameCount % 6 == 0)
        {
            for (int i = 0; i < toneQueueIndex; i++)
            {
                ToneType tone = toneQueue[i];
                AndroidNativeAudio.play(toneIdArray[(int)tone]);
                // Clearing the flag lets the same tone be queued again after this flush.
                toneFlagArray[(int)tone] = 0;
            }
            toneQueueIndex = 0;
        }

        // The back key opens a tip only when no FishNoticeUIManager is open: end-or-continue in
        // the game scene, quit in the level and stage scenes, and nothing elsewhere.
        if (Input.GetKey(KeyCode.Escape) && FishNoticeUIManager.Instance == null)
        {
            string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (scene == Utility.GameSceneName)
            {
                TipsUIManagerEndOrContinue.CreateEndOrContinueTips();
            }else if(scene == Utility.LevelSceneName || scene == Utility.StageSceneName)
            {
                TipsUIManagerQuitgame.CreateQuitGameTips();
            }
        }
    }

    public void PlayStageMusic()
    {
        if (musicStatus == false)
        {
            return;
        }
        // Seeking to 0 makes each call restart the track from the beginning, while the Stop
        // methods only pause it.
        ANAMusic.seekTo(stageBgMusicId, 0);
        ANAMusic.setLooping(stageBgMusicId, true);
        ANAMusic.play(stageBgMusicId);
    }

    public void StopStageMusic()
    {
        ANAMusic.pause(stageBgMusicId);
    }

    public void PlayMatch3Music()
    {
        if (musicStatus == false)
        {
            return;
        }
        ANAMusic.seekTo(match3BgMusicId, 0);
        ANAMusic.setLooping(match3BgMusicId, true);
        ANAMusic.play(match3BgMusicId);
    }

    public void StopMatch3Music()
    {
        ANAMusic.pause(match3BgMusicId);
    }

    public void SetMatch3MusicVolume(float volume)
    {
        ANAMusic.setVolume(match3BgMusicId, volume);
    }

    public void PlayTone(ToneType type)
    {
        if (soundStatus == false)
        {
            return;
        }
        
        if (toneFlagArray[(int)type] == 0)
        {
            toneQueue[toneQueueIndex] = type;
            toneFlagArray[(int)type] = 1;
            toneQueueIndex += 1;
        }
    }

    public bool MusicStatus
    {
        get { return musicStatus; }
        set
        {
            musicStatus = value;
            string sceneName = SceneManager.GetActiveScene().name;
            if (musicStatus == true)
            {
                if(sceneName == Utility.GameSceneName)
                {
                    PlayMatch3Music();
                }else if(sceneName == Utility.LevelSceneName)
                {
                    PlayStageMusic();
                }
            }else
            {
                if (sceneName == Utility.GameSceneName)
                {
                    StopMatch3Music();
                }
                else if(sceneName == Utility.LevelSceneName)
                {
                    StopStageMusic();
                }
            }

            // The map refresh runs whether music was turned on or off, but only in the level
            // scene.
            if (sceneName == Utility.LevelSceneName)
            {
                MapRootManager.Instance.UpdateBubbleSoundStatus();
            }
        }
    }

    public bool SoundStatus
    {
        get { return soundStatus; }
        set
        {
            soundStatus = value;
            string sceneName = SceneManager.GetActiveScene().name;
            if (sceneName == Utility.LevelSceneName)
            {
                MapRootManager.Instance.UpdateBubbleSoundStatus();
            }
        }
    }

    void InitSoundStatus()
    {
        // A missing key is created as 1, so a first run starts with sound on. Later runs treat any
        // nonzero value as on: 0 gives off, and 1 or 2 give on.
        if (!PlayerPrefs.HasKey("sound")) //sound
        {
            PlayerPrefs.SetInt("sound", 1);
            soundStatus = true; 
        }
        else
        {
            soundStatus = PlayerPrefs.GetInt("sound") == 0 ? false : true;
        }

        if (!PlayerPrefs.HasKey("music")) //music
        {
            PlayerPrefs.SetInt("music", 1);
            musicStatus = true;
        }
        else
        {
            musicStatus = PlayerPrefs.GetInt("music") == 0 ? false : true;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background pauses all music. On return, music resumes only if it is
        // enabled, so music that was switched off stays silent.
        if (pauseStatus)
        {
            ANAMusic.pauseAll();
        }
        else if (musicStatus)
        {
            ANAMusic.resumeAll();
        }
    }

}

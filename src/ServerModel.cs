/*
 * Request bodies and response shapes for the game server, which ServerWrapper turns into JSON with
 * JsonUtility. The nested structs are marked Serializable so that JsonUtility includes their
 * arrays.
 */
using System;
using UnityEngine;

public class UserIdModel
{
    public string userid;
}

public class UserIdModeLevel
{
    public string userid;
    public int level;
}

public class ProfileModel
{
    public StatusType status;
    public string userid;
    public int maxHeart;
    public int currentHeart;
    public int goldCount;
    public int diamondCount;
    public int currentLevelNumber;
    public int xp;
    public int stars;
    public int achievements;
    public string name;
    public string picurl;
    public int fish;

    /// <summary>
    /// Error takes the implicit value 0 and None is explicitly 0, so the two are equal.
    /// UpdateServer is 1 and UpdateClient is 2.
    /// </summary>
    public enum StatusType
    {
        Error,
        None = 0,
        UpdateServer,
        UpdateClient
    }
}
    
/// <summary>
/// Holds per-level star records together with a status flag and a maximum level number.
/// </summary>
[Serializable]
public class StarCollection
{
    public bool status;
    public int maxlevel;
    public StarModel[] data;

    [Serializable]
    public struct StarModel
    {
        public string userid;
        public int level;
        public int star;
        public int xp;
    }
}

[Serializable]
public class AchievementCollection{
	public string userid;
	public bool status;
	public Achievement[] data;
	
	[Serializable]  
	public struct Achievement{
		public string userid;
		public int id;
		public int score;
		public int grade;
    }
}

[Serializable]
public class UserIdCollection
{
    public string[] data;
}

[Serializable]
public class FriendCollection
{
    public FriendModel[] data;

    [Serializable]
    public struct FriendModel
    {
        public string userid;
        public string name;
        public string picurl;
        public Texture2D picture;
        public int currentHeart;
        public int maxHeart;
        public int fish;
        public int currentLevelNumber;
        public int stars;
        public int xp;
        public int achievements;
        public int goldCount;
        public int diamondCount;
    }
}

[Serializable]
public class UserScoreCollection
{
    public UserScore[] data;

    [Serializable]
    public struct UserScore
    {
        public string userid;
        public int currentLevelNumber;
        public int stars;
        public int xp;
        public int achievements;
        public string name;
    }
}

public class ServerResult 
{
	public bool status;
}

public class TimestampModel 
{
    public bool status;
    public int time;
}

/// <summary>
/// Request body that carries a user id, a type number and a start and end limit.
/// </summary>
public class LeaderboardModel
{
	public string userid;
    public int type;
	public int limitstart;
	public int limitend;
}

[Serializable]
public class GlobalPlayerCollection
{
	public bool status;
	public GlobalPlayer[] data; 
	[Serializable]
	public class GlobalPlayer{
		public string userid;
		public string name;
		public string picurl;
		/// <summary>
		/// The score arrives as a string, not a number.
		/// </summary>
		public string score;
	}
}

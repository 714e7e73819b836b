/*
 * Central MonoBehaviour singleton that owns the game's SQLite connections, the current player
 * profile and per-level layout data. Awake copies bundled databases into persistent storage and
 * opens the profile and built-in connections. InitUserData then loads the profile, the distance
 * table and achievements. InitCurrentLevel, called per level, finds the camera, builds the cell
 * position grid and computes scaling; AxisToIndexij needs all of these to turn screen touches into
 * cell indices. Stage databases are written with StoreDatabaseFile and opened with
 * LoadStageDatabase, while profile pictures are cached as JPG files with their source URL kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Data;
using Mono.Data.Sqlite;
using System.IO;
using System.Collections.Generic;
using System;

public class DataCenter : MonoBehaviour {

    public static Level TestLevel;
    /// <summary>
    /// Assigned in Awake; other classes reach shared data through it.
    /// </summary>
    public static DataCenter Instance;

    private Camera mainCamera;
    private int currentLevelNumber;
    private Level currentLevel;

    private Profile currentProfile;
    private Texture2D currentProfilePicture;

    private float scaleFactor;
    private Vector3 mapCenterPoint;
    private Vector3[,] chipPositionMatrix;//存储一次关卡中的元素的位置矩阵
    private float stageWidth;

    private string profilePicturePath;

    /// <summary>
    /// Indexed [fromX, fromY, toX, toY] and filled with squared distances by InitDistMatrix.
    /// </summary>
    private int[,,,] distMatrix = new int[Utility.MapWidth, Utility.MapHeight, Utility.MapWidth, Utility.MapHeight];

    private int effectLayerId;

    private DbAccess profileDbAccess, mapdataDbAccess,stageDbAccess;
    private float mainCameraAspect;

    private Dictionary<string, ShopObjectInfo> basicPackDictionary;

    private Achievements achievements;

    public int CurrentLevelNumber {
        get { return currentLevelNumber; }
        set { currentLevelNumber = value; }
    }
    public Level CurrentLevel {
        get { return currentLevel; }
        set { currentLevel = value; }
    }
    //存档访问器
    public Profile CurrentProfile {
        get { return currentProfile; }
    }
    //脚本访问器
    public Texture2D CurrentProfilePicture {
        // Loads lazily on first read from the cached file, or the default picture if none exists;
        // the result stays cached until set.
        get {
            if (currentProfilePicture == null) {
                currentProfilePicture = GetProfilePicture(currentProfile.userid);
            }
            return currentProfilePicture;
        }
        set {
            currentProfilePicture = value;
        }
    }
    public float ScaleFactor {
        get { return scaleFactor; }
    }
    public Vector3 MapCenterPoint {
        get { return mapCenterPoint; }
    }
    public Vector3[,] ChipPositionMatrix {
        get { return chipPositionMatrix; }
    }
    public float StageWidth {
        get { return stageWidth; }
    }
    public int EffectLayerId {
        get { return effectLayerId; }
    }
    public int[,,,] DistMatrix {
        get { return distMatrix; }
    }
    public DbAccess ProfileDbAccess {
        get { return profileDbAccess; }
    }
    public DbAccess MapdataDbAccess {
        get { return mapdataDbAccess; }
    }
    public DbAccess StageDbAccess {
        get { return stageDbAccess; }
    }
    public float MainCameraAspect {
        get { return mainCameraAspect; }
    }
    public Dictionary<string, ShopObjectInfo> BasicPackDictionary {
        get {
            // Built on first access from ShopObjectInfo and reused afterwards.
            if(basicPackDictionary == null) {
                basicPackDictionary = ShopObjectInfo.ReadBasicShopObjectInfo();
            }
            return basicPackDictionary;
        }
    }

    public Achievements Achievements {
        get { return achievements; }
    }

    public void UpdateNameAndPic(string userid,string name,string picurl) {
        profileDbAccess.UpdateInto("profile", new string[] { "name", "picurl" }, new string[] { name, picurl }, "userid='" + userid.Replace("'", "''") + "'");
    }
    /// <summary>
    /// 将数据挑选出一部分来用于网络传输
    /// </summary>
    /// <returns></returns>
    public ProfileModel GenerateProfileModel() {
        ProfileModel ret = new ProfileModel();
        // Copies the profile fields chosen for network transfer into a fresh model; currentProfile
        // must already be loaded by InitUserData.
        currentProfile.CopyToProfileModel(ret);
        return ret;
    }

    public Dictionary<string, Friend> FriendDictionary {
        get { return friendDictionary; }
    }

    private Dictionary<string, Friend> friendDictionary = new Dictionary<string, Friend>();
    private Dictionary<string, InvitableFriend> invitableFriendDictionary = new Dictionary<string, InvitableFriend>();
    private Dictionary<string, FacebookMessage> fbMessageDictionary = new Dictionary<string, FacebookMessage>();

    public Dictionary<string, InvitableFriend> InvitableFriendDictionary {
        get { return invitableFriendDictionary; }
    }

    public Dictionary<string, FacebookMessage> FbMessageDictionary {
        get { return fbMessageDictionary; }
    }

    private void Awake() {
        Application.targetFrameRate = 30;
        Instance = this;
        //buildin.db
        string buildinPath = Application.persistentDataPath + "/" + "buildin.db";
        //profile.db
        string profilePath = Application.persistentDataPath + "/" + "profile.db";
        profilePicturePath = Application.persistentDataPath + "/" + "profilepic";
        //buildin.db 版本号特殊处理
        int appVersionCode = VersionNameToVersionCode(Application.version);
        // buildin.db is rewritten when no version was stored, the stored version is older than the
        // app, or the file is gone. profile.db below is copied only when missing, so saved
        // progress survives updates.
        bool needWriteBuildin = !PlayerPrefs.HasKey(BuildInDatabaseKey) || PlayerPrefs.GetInt(BuildInDatabaseKey) < appVersionCode;
        //从Resources目录，获取静态文件
        if (needWriteBuildin||!File.Exists(buildinPath)) {
            TextAsset buildinAsset = Resources.Load("database/buildin", typeof(TextAsset)) as TextAsset;
            File.WriteAllBytes(buildinPath, buildinAsset.bytes);
            // Recording the version after the copy stops the next launch of the same version from
            // overwriting it again.
            PlayerPrefs.SetInt(BuildInDatabaseKey, appVersionCode);
        }
        if (!File.Exists(profilePath)) {
            TextAsset profileAsset = Resources.Load("database/profile", typeof(TextAsset)) as TextAsset;
            File.WriteAllBytes(profilePath, profileAsset.bytes);
        }
        // Only profile and built-in connections open here; the stage connection waits for
        // LoadStageDatabase.
        profileDbAccess = new DbAccess("Data Source=" + profilePath);
        mapdataDbAccess = new DbAccess("Data Source="+buildinPath);
        // The picture folder is created here so SaveProfilePicture can write into it.
        DirectoryInfo profileDir = new DirectoryInfo(profilePicturePath);
        if (!profileDir.Exists) {
            profileDir.Create();
        }
    }
    public void StoreDatabaseFile(string stageName,byte[] data) {
        string filePath = Application.persistentDataPath + "/" + stageName + ".db";
        File.WriteAllBytes(filePath, data);
    }
    public void LoadStageDatabase(string stageName) {
        string filePath = Application.persistentDataPath + "/" + stageName + ".db";
        if (stageDbAccess != null) {
            // The previous stage connection is closed before replacing it, so only one stage
            // database is open at a time.
            stageDbAccess.CloseSqlConnection();
        }
        stageDbAccess = new DbAccess("Data Source=" + filePath);
    }
    /// <summary>
    /// Achievements is created after the profile because its constructor reads CurrentProfile.
    /// </summary>
    public void InitUserData(string userid) {
        DontDestroyOnLoad(gameObject);
        currentProfile = Profile.CreateUserProfile(userid);
        currentProfile.StartCountHeartTime();
        this.InitDistMatrix();
        achievements = new Achievements();
        effectLayerId = SortingLayer.NameToID("BrokenPieces");


    }
    public void InitCurrentLevel() {
        // CurrentLevelNumber must be set first. The position grid is built before scaling, and
        // both must run before AxisToIndexij, which reads centerX, centerY and scaledChipWidth.
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        currentLevel = LevelInfoWrapper.Instance.GetCompleteLevelInfo(currentLevelNumber);
        //初始化锚点矩阵
        InitElementPositionMatrix();
        //计算缩放
        CalculateScaleFactor();
    }
    public void SetMapDatabase() {

    }

    /// <summary>
    /// 计算游戏中的尺寸，必须在得到LevelInfoWrapper.maxWidth,maxHeight,等参数之后调用。
    /// </summary>
    private void CalculateScaleFactor() {
        mainCameraAspect = mainCamera.aspect;
        //主相机的高度
        float height = mainCamera.orthographicSize * 2;
        stageWidth = height * mainCameraAspect;
        // The side margin is interpolated linearly on aspect: at 1.333 (4:3) it is height/8, and
        // at 1.333 + 0.44444 ≈ 1.778 (16:9) it is height/50. With orthographicSize 5, height is
        // 10, so the margin is 1.25 at 4:3 and 0.2 at 16:9.
        float leftAndRightOffset = (mainCamera.aspect - 1.333f) / 0.44444f * (height / 50 - height / 8) + height / 8;
        // Fits MapHeight chips into the height left after removing both margins; e.g. height 10
        // and margin 1.25 leave 7.5 world units.
        scaleFactor = (height - leftAndRightOffset * 2) / (Utility.ChipWidthInWorldSpace * Utility.MapHeight);
        mapCenterPoint = new Vector3(Utility.ChipWidthInWorldSpace, 0, 0);
        scaledChipWidth = Utility.ChipWidthInWorldSpace * scaleFactor;


    }
    /// <summary>
    /// 初始化偏移矩阵，即chip支持的位置
    /// </summary>
    private void InitElementPositionMatrix() {
        // The grid has MapHeight + 1 rows, so row index MapHeight also has a position.
        chipPositionMatrix = new Vector3[Utility.MapWidth, Utility.MapHeight + 1];
        // Positions are centred on the level's used bounds and left unscaled: with minWidth 0 and
        // maxWidth 8, centerX is 4, so column 4 sits at x 0 and column 5 at one
        // ChipWidthInWorldSpace.
        centerX = (currentLevel.maxWidth + currentLevel.minWidth) / 2.0f;
        centerY = (currentLevel.maxHeight + currentLevel.minHeight) / 2.0f;
        for (int tx = 0; tx < Utility.MapWidth; tx++) {
            for (int ty = 0; ty < Utility.MapHeight + 1; ty++) {
                float tPositionX = (tx - centerX) * Utility.ChipWidthInWorldSpace;
                float tPositionY = (ty - centerY) * Utility.ChipWidthInWorldSpace;
                chipPositionMatrix[tx, ty] = new Vector3(tPositionX, tPositionY, 0);
            }
        }
    }
    private float centerX;
    private float centerY;
    private float scaledChipWidth;
    public Vector2Int AxisToIndexij(Vector3 tAxis) {
        tAxis.z = 10;//if not set mainCamera.ScreenToWorldPoint will never work;

        // The index math inverts the layout: subtracting the map centre and dividing by
        // scaledChipWidth gives a cell offset, and adding centerX or centerY turns it back into an
        // index, so 3.4 becomes 3 and 3.6 becomes 4. The vector holds the column in x and the row
        // in y, returned without clamping.
        Vector3 axisInWorldSpace = mainCamera.ScreenToWorldPoint(tAxis);

        // Adding 0.5 and flooring rounds to the nearest cell, below zero too, so a touch just left of
        // or below cell 0 gives -1, off the board.
        int indexJ = (int)Math.Floor((axisInWorldSpace.x - mapCenterPoint.x) / scaledChipWidth + centerX + 0.5f);
        int indexI = (int)Math.Floor((axisInWorldSpace.y - mapCenterPoint.y) / scaledChipWidth + centerY + 0.5f);

        return new Vector2Int(indexJ, indexI);
    }
    public void InitDistMatrix() {
        for (int tx = 0; tx < Utility.MapWidth; tx++) {
            for (int ty = 0; ty < Utility.MapHeight; ty++) {
                for (int bx = 0; bx < Utility.MapWidth; bx++) {
                    for (int by = 0; by < Utility.MapHeight; by++) {
                        // Squared Euclidean distance, so no square root is taken; e.g. (0,0) to
                        // (3,4) stores 25.
                        distMatrix[tx, ty, bx, by] = (bx - tx) * (bx - tx) + (by - ty) * (by - ty);
                    }
                }
            }

        }
        // Collects, for each value 0 to 198, one entry per cell lying at that squared distance
        // from (0,0); the list stays local to this method.
        List<int> testList = new List<int>();
        for (int i = 0; i < 199; i++) {
            for (int tx = 0; tx < Utility.MapWidth; tx++) {
                for (int ty = 0; ty < Utility.MapHeight; ty++) {
                    if (distMatrix[0, 0, tx, ty] == i) {
                        testList.Add(i);
                    }
                }
            }
        }

    }

    public List<int> ReadAllDaoju(string userid) {
        //从数据库获取道具信息
        List<int> allDaojuFromDb = new List<int>();
        // Returns counts only, ordered by id; a list position is not the item id when some ids
        // have no row.
        using (SqliteDataReader reader = profileDbAccess.ReadFullTable("daoju", "where userid='" + userid.Replace("'", "''") + "' order by id asc")) {
            while (reader.Read()) {
                allDaojuFromDb.Add(reader.GetInt32(reader.GetOrdinal("count")));

            }
        }

        return allDaojuFromDb;
    }

    private void OnDestroy() {
    }

    //好友图片的保存和获取
    public void SaveProfilePicture(string userid,Texture2D tex,string picurl) {
        string filePath = profilePicturePath + "/" + userid + ".jpg";
        byte[] picData = tex.EncodeToJPG();
        File.WriteAllBytes(filePath, picData);
        // The URL is remembered under pic/userid so NeedReDownloadPicture can compare it later.
        PlayerPrefs.SetString("pic/" + userid, picurl);
    }
    public bool NeedReDownloadPicture(string userid,string picurl) {
        string key = "pic/" + userid;
        // Returns false only when a URL was stored for this user and equals picurl; a missing key
        // or a changed URL means a download is needed.
        if (PlayerPrefs.HasKey(key)) {
            string url = PlayerPrefs.GetString(key);
            if (picurl == url) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 返回fb图片，这张图片放在
    /// persisten/profilepic
    /// </summary>
    /// <returns></returns>
    public Texture2D GetProfilePicture(string userid) {
        string filePath = profilePicturePath + "/" + userid + ".jpg";
        if (File.Exists(filePath)) {
            byte[] picData = File.ReadAllBytes(filePath);
            // The 2×2 size is a placeholder; LoadImage resizes the texture to the decoded image.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(picData);
            return tex;
        }
        return FacebookManager.Instance.defaultProfilePicture;
    }

    private int timeStamp;

    public int TimeStamp {
        get {
            // Stored value plus the whole seconds of Time.time, counted from game start; e.g.
            // stored 1000 at Time.time 12.7 reads 1012.
            return timeStamp + (int)Time.time;
        }
        set {
            timeStamp = value;
        }
    }

    private static string BuildInDatabaseKey = "BuildInDatabaseVersion";

    public int VersionNameToVersionCode(string versionName) {
        string[] array = versionName.Split('.');

        // Requires three dot-separated numbers, so 1.2.3 becomes 10203; ordering stays correct
        // only while minor and patch are below 100.
        return int.Parse(array[0]) * 10000 + int.Parse(array[1]) * 100 + int.Parse(array[2]);
    }
}

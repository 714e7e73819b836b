/*
 * Shared game settings and helpers, plus small grid data types. Map size, chip size, reward values
 * and scene names are mutable static fields on Utility. The UI helpers fit count text to its
 * character count, dim and disable a button tree, and tear down child objects. Md5Sum yields the
 * lowercase hex digest that ServerWrapper.PostData uses to sign requests. Vector2Int marks an
 * unset point with -1 and a null point with DATANULL. ConnectionArea describes a straight run of
 * cells and finds where a vertical run and a horizontal run meet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class Utility
{
    #region Tool

    public static int HeartTime = 1800;

    #endregion

    /// <summary>
    /// SetNULL writes this value, while Valid tests only for -1, so a point set to DATANULL still
    /// passes Valid.
    /// </summary>
    public static int DATANULL = -100;

    /// <summary>
    /// The board grid is 12 columns by 9 rows.
    /// </summary>
    public static int MapWidth = 12;
    public static int MapHeight = 9;

    /// <summary>
    /// 128 pixels map to 1.28 world units, which is 100 pixels per world unit.
    /// </summary>
    public static float ChipWidthPixel = 128.0f;

    public static float ChipWidthInWorldSpace = 1.28f;

    public static Vector3 RenewScale1 = new Vector3(0.8f, 1.2f, 1.0f);

    public static Vector3 RenewScale2 = new Vector3(1.2f, 0.8f, 1.0f);

    /// <summary>
    /// SetUIDisable multiplies colours by this value component by component. White becomes (0.6,
    /// 0.6, 0.6) and alpha is left at 1.
    /// </summary>
    public static Color DarkColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);

    public static int NetWorkTimeOut = 15;

    public static string StageSceneName = "StageScene";
    public static string LevelSceneName = "LevelScene";
    public static string GameSceneName = "GameMain";
    public static string StartGameSceneName = "StartGame";

    public static int RewardPerSecond = 10;

    public static int TimeRewardStar1 = 100;

    public static int TimeRewardStar2 = 250;

    public static int RewardPerMove = 15;

    public static int MoveRewardStar1 = 100;

    public static int MoveRewardStar2 = 250;

    public static int RewardBomb1 = 5;

    public static int RewardBomb2 = 10;

    public static int RewardBomb3 = 15;

    public static int RewardBomb4 = 20;

    public static int RewardBomb5 = 25;

    public static int BombRewardStar1 = 60;

    public static int BombRewardStar2 = 160;

    public static int GameFailContinueDiamondCost = 15;

    /// <summary>
    /// Position and scale are picked from the text's character count. For example "12" gives an x
    /// offset of 1.7 and scale 0.8. Lengths other than 1 to 4, including empty text, leave the
    /// transform untouched.
    /// </summary>
    public static void SetPlayButtonLevelTextSize(RectTransform textRt, UnityEngine.UI.Text countText)
    {
        int count = countText.text.Length;
        switch (count)
        {
            case 1:
                textRt.localPosition = Vector3.zero;
                textRt.localScale = Vector3.one;
                break;
            case 2:
                textRt.localPosition = new Vector3(1.7f, 0.0f, 0.0f);
                textRt.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                break;
            case 3:
                textRt.localPosition = new Vector3(3.0f, 0.0f, 0.0f);
                textRt.localScale = new Vector3(0.55f, 0.55f, 1.0f);
                break;
            case 4:
                textRt.localPosition = new Vector3(3.0f, 0.0f, 0.0f);
                textRt.localScale = new Vector3(0.45f, 0.45f, 1.0f);
                break;
        }
    }

    /// <summary>
    /// Works like SetPlayButtonLevelTextSize, but a single character is enlarged to 1.3 and longer
    /// text is moved left. For example "105" gives x -2.6 and scale 0.7. Lengths outside 1 to 4
    /// change nothing.
    /// </summary>
    public static void SetLevelTextSize(RectTransform textRt, UnityEngine.UI.Text countText)
    {
        int count = countText.text.Length;
        switch (count)
        {
            case 1:
                textRt.localPosition = Vector3.zero;
                textRt.localScale = new Vector3(1.3f, 1.3f, 1.0f);
                break;
            case 2:
                textRt.localPosition = Vector3.zero;
                textRt.localScale = Vector3.one;
                break;
            case 3:
                textRt.localPosition = new Vector3(-2.6f, 0.0f, 0.0f);
                textRt.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                break;
            case 4:
                textRt.localPosition = new Vector3(-4.2f, 0.0f, 0.0f);
                textRt.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                break;

        }
    }

    /// <summary>
    /// UTF-8 encodes the string, hashes it with MD5, and writes each of the 16 digest bytes as two
    /// lowercase hex digits. The result is 32 characters, so the final PadLeft adds nothing.
    /// </summary>
    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Convert.ToString in base 16 drops the leading zero, so byte 0x0a comes out as "a"
            // and PadLeft restores "0a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Expects a Dictionary&lt;string, object&gt; whose "data" entry is another dictionary, and
    /// returns that entry's "url" as a string. It returns null when "url" is absent or isn't a
    /// string. The cast throws for any other input type, and a missing "data" key throws as well.
    /// </summary>
    public static string DeserializePictureURLObject(object pictureObj)
    {
        Dictionary<string, object> dict = ((Dictionary<string, object>)pictureObj)["data"] as Dictionary<string, object>;
        object url = null;
        if (dict.TryGetValue("url", out url))
            return url as string;

        return null;
    }

    /// <summary>
    /// Darkens every active SpriteRenderer, Image and Text on the object and its children, then
    /// clears script-added click listeners and disables the Button. Because colours are multiplied,
    /// calling it twice darkens them again, to 0.36.
    /// </summary>
    public static void SetUIDisable(GameObject button)
    {
        SpriteRenderer[] spriteArr = button.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteArr.Length; i++)
        {
            spriteArr[i].color = spriteArr[i].color * DarkColor;
        }
        UnityEngine.UI.Image[] imageArr = button.GetComponentsInChildren<UnityEngine.UI.Image>();
        for (int i = 0; i < imageArr.Length; i++)
        {
            imageArr[i].color = imageArr[i].color * DarkColor;
        }

        UnityEngine.UI.Text[] textArr = button.GetComponentsInChildren<UnityEngine.UI.Text>();
        for (int i = 0; i < textArr.Length; i++)
        {
            textArr[i].color = textArr[i].color * DarkColor;
        }

        UnityEngine.UI.Button btn = button.GetComponent<UnityEngine.UI.Button>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            btn.enabled = false;
        }
        // GetComponentInChildren checks the object itself first, so this can find the same Button
        // that was already handled above.
        UnityEngine.UI.Button btnchild = button.GetComponentInChildren<UnityEngine.UI.Button>();
        if (btnchild != null)
        {
            btnchild.onClick.RemoveAllListeners();
            btnchild.enabled = false;
        }
    }

    /// <summary>
    /// The font shrinks as the count gets longer. For example "1234567" is 7 characters and gives
    /// font size 30 with y 2. Lengths 1 to 5 share size 40. Empty text, or text over 16 characters,
    /// is left as it is.
    /// </summary>
    public static void SetCoinAndDiamondTextSize(RectTransform textRt, UnityEngine.UI.Text countText)
    {
        int count = countText.text.Length;
        switch (count)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                textRt.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
                countText.fontSize = 40;
                break;
            case 6:
                textRt.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
                countText.fontSize = 35;
                break;
            case 7:
                textRt.localPosition = new Vector3(0.0f, 2.0f, 0.0f);
                countText.fontSize = 30;
                break;
            case 8:
                textRt.localPosition = new Vector3(0.0f, 2.0f, 0.0f);
                countText.fontSize = 27;
                break;
            case 9:
                textRt.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
                countText.fontSize = 23;
                break;
            case 10:
            case 11:
                textRt.localPosition = Vector3.zero;
                countText.fontSize = 20;
                break;
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
                textRt.localPosition = Vector3.zero;
                countText.fontSize = 16;
                break;
        }
    }

    /// <summary>
    /// Each child is hidden at once and destroyed 0.3 seconds later. DetachChildren then unparents
    /// them all, so childCount drops to 0 right away while the objects still exist until their
    /// destroy runs.
    /// </summary>
    public static void ReleaseUI(Transform transform)
    {
        int count = transform.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.SetActive(false);
            GameObject.Destroy(go, 0.3f);
        }

        transform.DetachChildren();
    }
}

/// <summary>
/// Mutable integer grid point. (-1, -1) means unset, and Reset and Valid rely on that.
/// </summary>
public struct Vector2Int
{
    public int x;
    public int y;

    public Vector2Int(int tx, int ty)
    {
        x = tx;
        y = ty;
    }

    public void Set(int tx, int ty)
    {
        x = tx;
        y = ty;
    }

    /// <summary>
    /// Both coordinates of tv are saved before tv is overwritten, so the two points fully exchange
    /// values.
    /// </summary>
    public void Swap(ref Vector2Int tv)
    {
        int tx = tv.x;
        int ty = tv.y;
        tv.Set(x, y);
        Set(tx, ty);
    }

    //! 是否是有效点
    public bool Valid()
    {
        // A point counts as invalid if either coordinate is -1.
        return x != -1 && y != -1;
    }

    public void Reset()
    {
        x = -1;
        y = -1;
    }

    public bool IsOrigin()
    {
        return x == 0 && y == 0;
    }

    //! 获取某最近方向的坐标点
    public Vector2Int GetDirectionPoint(MoveDirection pDirection)
    {
        switch (pDirection)
        {
            case MoveDirection.Down:
                return new Vector2Int(x, y - 1);
            case MoveDirection.DownLeft:
                return new Vector2Int(x - 1, y - 1);
            case MoveDirection.DownRight:
                return new Vector2Int(x + 1, y - 1);
        }
        return this;
    }

    //! 是否近邻
    public bool IsNeighbor(ref Vector2Int tv)
    {
        // Only the four orthogonal neighbours count, so a diagonal such as (2,3) and (3,4) is
        // false, while (2,3) and (2,4) is true.
        if (Equals(ref tv))
        {
            return false; //! zero distance
        }
        if (x == tv.x && Math.Abs(y - tv.y) == 1)
        {
            return true;
        }
        else if (y == tv.y && Math.Abs(x - tv.x) == 1)
        {
            return true;
        }
        return false;
    }

    //! 是否相等
    public bool Equals(ref Vector2Int tv)
    {
        return x == tv.x && y == tv.y;
    }

    public void SetNULL()
    {
        x = Utility.DATANULL;
        y = Utility.DATANULL;
    }

    public void Copy(ref Vector2Int tv)
    {
        x = tv.x;
        y = tv.y;
    }
}

public struct Vector3Int
{
    public Vector3Int(int tx, int ty, int tz)
    {
        x = tx;
        y = ty;
        z = tz;
    }

    public int x;
    public int y;
    public int z;
}

/// <summary>
/// Stores a move direction and, through the second constructor, a start and end cell. The first
/// constructor leaves all four coordinates at 0.
/// </summary>
public class ChipAction
{
    public ChipAction(MoveDirection pDirection)
    {
        moveDirection = pDirection;
    }
    public ChipAction(MoveDirection pDirection, int si, int sj, int ei, int ej)
    {
        moveDirection = pDirection;
        starti = si;
        startj = sj;
        endi = ei;
        endj = ej;
    }

    public MoveDirection moveDirection;
    public int starti;
    public int startj;
    public int endi;
    public int endj;
}

/// <summary>
/// A straight run of count cells that begins at startPoint. Extra state marks its centre, its chip
/// type and a run it may cross.
/// </summary>
public class ConnectionArea
{
    public ConnectionArea(int ti, int tj, MoveDirection tDirection, int tCount)
    {
        startPoint.Set(ti, tj);
        direction = tDirection;
        count = tCount;

        // centerPoint starts unset at (-1,-1). available starts true, and isInCross and
        // crossBrother keep their defaults of false and null.
        centerPoint.Reset();
        chipType = ChipType.Random;
    }

    public Vector2Int startPoint;
    public MoveDirection direction;
    public int count;

    public bool available = true;

    //! 中心点
    public Vector2Int centerPoint;

    //! 是否是交叉点内
    public bool isInCross;

    //! 类型
    public ChipType chipType;

    //! 交叉兄弟节点
    public ConnectionArea crossBrother;

    /// <summary>
    /// A Down run is vertical and covers y from startPoint.y up to startPoint.y + count - 1. Any
    /// other direction is treated as horizontal along x. For example a Down run from (2,1) with
    /// count 3 contains (2,3) but not (2,4). A point with x of -1 is always rejected.
    /// </summary>
    public bool IsContain(Vector2Int tPoint)
    {
        if (tPoint.x == -1)
        {
            return false;
        }

        if (direction == MoveDirection.Down)
        {
            return tPoint.x == startPoint.x && tPoint.y - startPoint.y >= 0 && tPoint.y - startPoint.y < count;
        }
        else
        {
            return tPoint.y == startPoint.y && tPoint.x - startPoint.x >= 0 && tPoint.x - startPoint.x < count;
        }
    }

    /// <summary>
    /// Here Up marks the vertical run: the test needs one Up run and one non-Up run, or one Right
    /// run and one non-Right run. The other run's fixed coordinate must fall inside this run's
    /// range, and this run's fixed coordinate inside the other's. For example Up from (3,2) with
    /// count 3 and Right from (1,4) with count 4 cross at (3,4). pCrossPoint is written only when
    /// the method returns true.
    /// </summary>
    public bool IsCross(ref ConnectionArea pConnectArea,ref Vector2Int pCrossPoint)
    {
        if (ReferenceEquals(this,pConnectArea))
        {
            return false;
        }
        if (direction == MoveDirection.Up)
        {
            if (pConnectArea.direction == MoveDirection.Up)
            {
                return false;
            }
            if (pConnectArea.startPoint.y >= startPoint.y && pConnectArea.startPoint.y < startPoint.y + count)
            {
                if (startPoint.x >= pConnectArea.startPoint.x && startPoint.x < pConnectArea.startPoint.x + pConnectArea.count)
                {
                    pCrossPoint.Set(startPoint.x, pConnectArea.startPoint.y);
                    return true;
                }
            }
        }
        else
        {
            if (pConnectArea.direction == MoveDirection.Right)
            {
                return false;
            }
            if (pConnectArea.startPoint.x >= startPoint.x && pConnectArea.startPoint.x< startPoint.x + count)
            {
                if (startPoint.y >= pConnectArea.startPoint.y && startPoint.y < pConnectArea.startPoint.y + pConnectArea.count)
                {
                    pCrossPoint.Set(pConnectArea.startPoint.x, startPoint.y);
                    return true;
                }
            }
        }
        
        return false;
    }
}

public class PotentialArea
{
	public PotentialArea(int tx0, int ty0, int tx1, int ty1, int tx2, int ty2, MoveDirection tDirection)
	{
		movePoint.x = tx0;
		movePoint.y = ty0;
		point1.x = tx1;
		point1.y = ty1;
		point2.x = tx2;
		point2.y = ty2;
		direction = tDirection;
	}
	
	/// <summary>
	/// Stores a cell to move, a direction and two related cells. explode starts false.
	/// </summary>
	public Vector2Int movePoint;
	public MoveDirection direction;
	public Vector2Int point1;
	public Vector2Int point2;
	
	public bool explode;
}

/// <summary>
/// Both points start at (0,0) until they are assigned, because Vector2Int is a struct.
/// </summary>
public class PortalPair
{
    public Vector2Int entry;
    public Vector2Int exit;
}

public class ShuffleAdjustArea
{
    public ShuffleAdjustArea(int tx1, int ty1, int tx2, int ty2, ShuffleAdjustMode tMode, MoveDirection tDirection)
    {
        point1.x = tx1;
        point1.y = ty1;
        point2.x = tx2;
        point2.y = ty2;
        mode = tMode;
        direction = tDirection;
    }

    public Vector2Int point1;
    public Vector2Int point2;
    public ShuffleAdjustMode mode;
    public MoveDirection direction;
}

/// <summary>
/// All six pack counts hold 11 and can be changed at runtime.
/// </summary>
public class DiamondPackInfo
{
    public static int PackCount1 = 11;
    public static int PackCount2 = 11;
    public static int PackCount3 = 11;
    public static int PackCount4 = 11;
    public static int PackCount5 = 11;
    public static int PackCount6 = 11;
}

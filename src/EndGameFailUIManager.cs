/*
 * Runs the popup shown when a level is lost by running out of moves or time, or when jellyfish
 * escape. CreatEndGameFailUI picks the prefab for the loss type, and Init stores the type and
 * result callback. Start counts this loss in failTime, shows one to four booster icons, and
 * records the matching booster types. A continue click spends diamonds, extends moves or time or
 * catches the jellyfish, places the boosters and marks the result. OnOutStage passes that result
 * and the type to the callback.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class EndGameFailUIManager : TipsUIManager {
    
	public static EndGameFailUIManager Instance;

    public Button continueButton;
    public Text diamondCostText;

    /// <summary>
    /// These are the children image1 to image4, looked up in Start.
    /// </summary>
    GameObject daoju0;
    GameObject daoju1;
    GameObject daoju2;
    GameObject daoju3;
    /// <summary>
    /// Filled in Start and handed to GameRoot.PutDaoju when the player continues.
    /// </summary>
    List<DaojuTypeNew> daojuList = new List<DaojuTypeNew>();

    public enum EndGameFailType
    {
        NoMove,
        NoTime,
        ShuimuRun
    }

    EndGameFailType type;
    System.Action<bool, EndGameFailType> resultCallback;
    bool canContinue = false;
    public static int failTime = 0;
    
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    protected override void Start()
    {
        diamondCostText.text = "x" + Utility.GameFailContinueDiamondCost;
        continueButton.onClick.AddListener(OnContinueClick);

        daoju0 = transform.Find("image1").gameObject;
        daoju1 = transform.Find("image2").gameObject;
        daoju2 = transform.Find("image3").gameObject;
        daoju3 = transform.Find("image4").gameObject;

        // failTime is static and carries between screens within one play; GameSceneUIManager sets
        // it back to 0 when a play starts.
        failTime++;
        // The first loss shows BombCombination1 alone, the second adds BombCombination2, and the
        // third adds Lightning. The fourth and every later loss show all four, adding AtomBomb.
        // The x positions spread whichever icons are shown across the row.
        switch (failTime)
        {
            case 0:
            case 1:
                daoju0.SetActive(true);
                daojuList.Add(DaojuTypeNew.BombCombination1);
                RectTransform rtN0 = daoju0.GetComponent<RectTransform>();
                rtN0.localPosition = new Vector3(11, rtN0.localPosition.y, 0);
                break;
            case 2:
                daoju0.SetActive(true);
                daoju1.SetActive(true);
                RectTransform rtN10 = daoju0.GetComponent<RectTransform>();
                RectTransform rtN11 = daoju1.GetComponent<RectTransform>();
                rtN10.localPosition = new Vector3(-56, rtN10.localPosition.y, 0);
                rtN11.localPosition = new Vector3(59, rtN11.localPosition.y, 0);
                daojuList.Add(DaojuTypeNew.BombCombination1);
                daojuList.Add(DaojuTypeNew.BombCombination2);
                break;
            case 3:
                daoju0.SetActive(true);
                daoju1.SetActive(true);
                daoju2.SetActive(true);
                RectTransform rtN20 = daoju0.GetComponent<RectTransform>();
                RectTransform rtN21 = daoju1.GetComponent<RectTransform>();
                RectTransform rtN22 = daoju2.GetComponent<RectTransform>();
                rtN20.localPosition = new Vector3(-86, rtN20.localPosition.y, 0);
                rtN21.localPosition = new Vector3(11, rtN21.localPosition.y, 0);
                rtN22.localPosition = new Vector3(99, rtN22.localPosition.y, 0);
                daojuList.Add(DaojuTypeNew.BombCombination1);
                daojuList.Add(DaojuTypeNew.BombCombination2);
                daojuList.Add(DaojuTypeNew.Lightning);
                break;
            default:
                daoju0.SetActive(true);
                daoju1.SetActive(true);
                daoju2.SetActive(true);
                daoju3.SetActive(true);
                RectTransform rtN30 = daoju0.GetComponent<RectTransform>();
                RectTransform rtN31 = daoju1.GetComponent<RectTransform>();
                RectTransform rtN32 = daoju2.GetComponent<RectTransform>();
                RectTransform rtN33 = daoju3.GetComponent<RectTransform>();
                rtN30.localPosition = new Vector3(-107, rtN30.localPosition.y, 0);
                rtN31.localPosition = new Vector3(-26, rtN31.localPosition.y, 0);
                rtN32.localPosition = new Vector3(49, rtN32.localPosition.y, 0);
                rtN33.localPosition = new Vector3(116, rtN33.localPosition.y, 0);
                daojuList.Add(DaojuTypeNew.BombCombination1);
                daojuList.Add(DaojuTypeNew.BombCombination2);
                daojuList.Add(DaojuTypeNew.Lightning);
                daojuList.Add(DaojuTypeNew.AtomBomb);
                break;
        }

        base.Start();
    }
    
    /// <summary>
    /// CreatEndGameFailUI calls this right after instantiating, so the type and callback are set
    /// before Start or any click.
    /// </summary>
    public void Init(EndGameFailType pType, System.Action<bool, EndGameFailType> callback)
    {
        this.resultCallback = callback;
        this.type = pType;
    }

	public void OnContinueClick()
	{
        Profile profile = DataCenter.Instance.CurrentProfile;
		// Without enough diamonds, the shop prefab opens under GameSceneUIManager and the diamond
		// count is not touched. Nothing is hidden on this path, so the player can try again after
		// buying.
		if ( profile.diamondCount >= Utility.GameFailContinueDiamondCost)
		{
            // 不会销毁界面，所以需要清除响应函数
            continueButton.onClick.RemoveAllListeners();
            profile.SaveDiamondCount(profile.diamondCount - Utility.GameFailContinueDiamondCost);
            animator.Play("UIBasicHide");

            // The extension multiplier is 1 for the first three losses and failTime - 3 after
            // that. For example, at failTime 5 it is 2, which gives 10 more moves or 60 more
            // seconds.
            int baseValue = 1;
            if (failTime > 3)
            {
                baseValue = failTime - 3;
            }

            // 添加步数
            switch (type)
            {
                case EndGameFailType.NoMove:
                    DataCenter.Instance.CurrentLevel.currentMovesLimit += 5 * baseValue;
                    MainGameUIManager.Instance.RestartMoveCounter();
                    break;
                case EndGameFailType.NoTime:
                    DataCenter.Instance.CurrentLevel.currentTimeLimit += 30 * baseValue;
                    MainGameUIManager.Instance.RestartTimer();
                    break;
                case EndGameFailType.ShuimuRun:
                    // 删除水母
                    GameRoot.Instance.CatchAllShuimu();
                    break;
            }
            GameRoot.Instance.PutDaoju(daojuList);
            // This flag is read by OnOutStage.
            canContinue = true;
        }
        else
        {
            GameObject shopPrefab = Resources.Load("Prefab/UI/shop") as GameObject;
            GameObject go = Instantiate<GameObject>(shopPrefab);
            go.transform.SetParent(GameSceneUIManager.Instance.transform);
		}

        AudioManager.Instance.PlayTone(ToneType.ButtonClick);

    }

    public override void OnOutStage()
    {
        // resultCallback has to be set through Init before this runs.
        resultCallback.Invoke(canContinue, type);
        base.OnOutStage();
    }

    public override void OnCloseClick()
    {
        // Closing always reports that the player did not continue.
        canContinue = false;
        base.OnCloseClick();
    }

    /// <summary>
    /// Unknown types fall back to the no-moves prefab. The popup starts at zero scale at the
    /// parent's centre, and with onMaskTouchClose off, tapping the mask does not dismiss it.
    /// </summary>
    public static void CreatEndGameFailUI(Transform parent, EndGameFailType type, System.Action<bool, EndGameFailType> callback)
    {
        GameObject prefab;
        switch (type)
        {
            case EndGameFailType.NoMove:
                prefab = Resources.Load("Prefab/UI/endgamefail_nomove") as GameObject;
                break;
            case EndGameFailType.NoTime:
                prefab = Resources.Load("Prefab/UI/endgamefail_notime") as GameObject;
                break;
            case EndGameFailType.ShuimuRun:
                prefab = Resources.Load("Prefab/UI/endgamefail_jellyfish") as GameObject;
                break;
            default:
                prefab = Resources.Load("Prefab/UI/endgamefail_nomove") as GameObject;
                break;
        }

        GameObject go = Instantiate<GameObject>(prefab);
        EndGameFailUIManager failUI = go.GetComponent<EndGameFailUIManager>();
        failUI.transform.SetParent(parent);
        failUI.transform.localScale = Vector3.zero;
        failUI.transform.localPosition = Vector3.zero;
        failUI.Init(type, callback);
        failUI.onMaskTouchClose = false;
    }
}

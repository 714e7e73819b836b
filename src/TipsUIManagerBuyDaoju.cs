/*
 * Offers an item pack for diamonds or coins. CreateBuyDaojuTips calls Init right after
 * instantiating, which stores the item, its prices and the callback before Start fills in the cost
 * and count texts. A paid purchase deducts currency, adds daojuInfo.count to the user's item,
 * saves it, reports true, then closes. Closing reports false.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TipsUIManagerBuyDaoju : TipsUIManager
{
    public Button dimondButton;
    public Button coinButton;
    public Text dimondCostText;
    public Text coinCostText;
    public Text nameText;
    public Image imgPic;
    public Text countText;


    private int dimondCostCount;
    private int coinCostCount;

    private Action<bool> callback;

    private UserDaoju userDaoju;
    private DaojuInfo daojuInfo;

    protected override void Start()
    {
        // Reads daojuInfo, so Init must have run before Start.
        dimondCostText.text = "x" + daojuInfo.diamondCost;
        coinCostText.text = "x" + daojuInfo.coinCost;
        countText.text = "x" + daojuInfo.count;

        dimondButton.onClick.AddListener(OnDiamondOkClick);
        coinButton.onClick.AddListener(OnCoinOkClick);
        base.Start();
    }

    public void Init(UserDaoju ud, DaojuInfo di, Action<bool> cb)
    {
        dimondCostCount = di.diamondCost;
        coinCostCount = di.coinCost;
        this.callback = cb;
        nameText.text = di.name;
        userDaoju = ud;
        daojuInfo = di;
        imgPic.sprite = di.daojuSprite;
        imgPic.SetNativeSize();
    }

    public void OnCoinOkClick()
    {
        Profile curPro = DataCenter.Instance.CurrentProfile;
        // Buys only if the coins cover the whole price. The same pattern is used for diamonds
        // below.
        if (curPro.goldCount >= coinCostCount)
        {
            curPro.SaveCoinCount(curPro.goldCount - coinCostCount);

            if (CoinUIManager.Instance != null)
            {
                CoinUIManager.Instance.Refresh();
            }

            userDaoju.count += daojuInfo.count;
            userDaoju.SaveToDatabase();

            if (callback != null)
            {
                callback(true);
            }

            // Removing the listeners stops a second press during the hide animation from buying
            // again.
            dimondButton.onClick.RemoveAllListeners();
            coinButton.onClick.RemoveAllListeners();

            OnCloseClick();
        }
        else
        {
            // When coins are short, the diamond shop opens and this panel stays open. The diamond
            // path below does the same.
            TipsUIManagerShop.CreatShopDiamond(null, true);
        }
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    public void OnDiamondOkClick()
    {
        Profile curPro = DataCenter.Instance.CurrentProfile;
        if (curPro.diamondCount >= dimondCostCount)
        {
            curPro.SaveDiamondCount(curPro.diamondCount - dimondCostCount);

            if (DiamondUIManager.Instance != null)
            {
                DiamondUIManager.Instance.Refresh();
            }

            userDaoju.count += daojuInfo.count;
            userDaoju.SaveToDatabase();
            if (callback != null)
            {
                callback(true);
            }

            dimondButton.onClick.RemoveAllListeners();
            coinButton.onClick.RemoveAllListeners();

            OnCloseClick();
        }
        else
        {
            TipsUIManagerShop.CreatShopDiamond(null, true);
        }
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    public override void OnCloseClick()
    {
        base.OnCloseClick();
        // Called without a null check. After a purchase, the callback receives true and then false
        // from here.
        callback(false);
        
    }

    public static void CreateBuyDaojuTips(UserDaoju ud, DaojuInfo di, Action<bool> callback)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_buydaoju") as GameObject;
        GameObject go = Instantiate<GameObject>(prefab);
        go.transform.SetParent(GameObject.FindWithTag("UIRoot").transform);
        TipsUIManagerBuyDaoju tips = go.GetComponent<TipsUIManagerBuyDaoju>();
        tips.transform.localScale = Vector3.zero;
        tips.transform.localPosition = Vector3.zero;
        tips.Init(ud, di, callback);
    }
}

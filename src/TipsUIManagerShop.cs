/*
 * Builds and runs the shop dialog. A static factory loads the shop prefab under the object tagged
 * UIRoot and sets the starting tab, then Start instantiates the diamond, heart and coin panels
 * under the scroll rect and shows the one matching Type. Each panel fills its pack buttons from
 * DataCenter.Instance.BasicPackDictionary, keyed by child object name, computes a discount badge
 * against diamondpack1 or coinpack1, and wires each button to OnPurchaseButtonClick. Real-money
 * packs go to LevelInfoWrapper; other packs pass a balance check and a confirmation dialog, then
 * OnPurchaseOkCallback grants the goods, deducts the price, refreshes the currency displays and
 * closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class TipsUIManagerShop : TipsUIManager
{
	/// <summary>
	/// Starting tab. AllAvailable is the enum's zero value, so a shop whose Type is never set opens
	/// as AllAvailable, which Start treats the same as Diamond.
	/// </summary>
	public enum ShopType
	{
		AllAvailable,
		Diamond,
		Heart,
		Coin,
	}

 	private ShopType type;

 	public ShopType Type {
 		get{
 			return type;
 		}
 		set{
 			type = value;
 		}
 	}

 	/// <summary>
 	/// Navigation markers, one per tab; Start and every tab handler leave exactly one of the three
 	/// active.
 	/// </summary>
 	private GameObject naviDiamond;
 	private GameObject naviHeart;
 	private GameObject naviCoin;
	private GameObject scrollRectObject;
	private ScrollRect scrollRect;

	/// <summary>
	/// Panel instances built by the Load*Panel methods in Start; they are null until Start has run.
	/// </summary>
	private GameObject diamondPanel;
	private GameObject heartPanel;
	private GameObject coinPanel;
	
	/// <summary>
	/// Discount badge backgrounds picked by GetCutoffSprite: 1 to 4 for the bands 10–19% up to
	/// 40–49%, and 5 for 50–99%.
	/// </summary>
	public Sprite cutoffback1;
	public Sprite cutoffback2;
	public Sprite cutoffback3;
	public Sprite cutoffback4;
	public Sprite cutoffback5;

	protected override void Start ()
	{
		// The root starts at zero scale and is inset 60 units at top and bottom before base.Start
		// runs.
		RectTransform rt = GetComponent<RectTransform>();
		rt.localScale = Vector3.zero;
		rt.localPosition = new Vector3(-40,0,0);
		rt.offsetMax = new Vector2(rt.offsetMax.x, -60);
		rt.offsetMin = new Vector2(rt.offsetMin.x,  60);

		base.Start();

		// These are fixed child paths in the shop prefab; if one is missing, transform.Find
		// returns null and the .gameObject access throws.
		naviDiamond = transform.Find("navi_root/navi_diamond").gameObject;
		naviHeart = transform.Find("navi_root/navi_heart").gameObject;
		naviCoin = transform.Find("navi_root/navi_coin").gameObject;
		scrollRectObject = transform.Find("scrollrect").gameObject;
		scrollRect = scrollRectObject.GetComponent<ScrollRect>();
		
		// All three panels are built up front even though only one is shown; the tab handlers only
		// toggle them.
		diamondPanel = LoadDiamondPanel();
		heartPanel = LoadHeartPanel();
		coinPanel = LoadCoinPanel();
		
		switch (type){
			// AllAvailable and Diamond both open on the diamond tab.
			case ShopType.AllAvailable:
			{
				naviDiamond.SetActive(true);
				naviHeart.SetActive(false);
				naviCoin.SetActive(false);

				diamondPanel.SetActive(true);
				heartPanel.SetActive(false);
				coinPanel.SetActive(false);
				scrollRect.content = diamondPanel.GetComponent<RectTransform>();
				break;
			}

			case ShopType.Diamond:
			{				
				naviDiamond.SetActive(true);
				naviHeart.SetActive(false);
				naviCoin.SetActive(false);

	 			diamondPanel.SetActive(true);
	 			heartPanel.SetActive(false);
	 			coinPanel.SetActive(false);
				scrollRect.content = diamondPanel.GetComponent<RectTransform>();
				break;
			}

			case ShopType.Heart:
			{
				naviDiamond.SetActive(false);
				naviHeart.SetActive(true);
				naviCoin.SetActive(false);
				
				diamondPanel.SetActive(false);
	 			heartPanel.SetActive(true);
	 			coinPanel.SetActive(false);
				scrollRect.content = heartPanel.GetComponent<RectTransform>();
				break;
			}

			case ShopType.Coin:
			{
				naviDiamond.SetActive(false);
				naviHeart.SetActive(false);
				naviCoin.SetActive(true);
				
				diamondPanel.SetActive(false);
	 			heartPanel.SetActive(false);
	 			coinPanel.SetActive(true);
				scrollRect.content = coinPanel.GetComponent<RectTransform>();
				break;
			}
		}
	}

	
	
	////////////////////////////////////////////////////////////
	static TipsUIManagerShop CreatShop(ShopType type, System.Action closeCallback=null, bool showUIAnimation=true)
	{
		// Type is set after Instantiate but still takes effect, because Unity calls Start later,
		// before the object's first frame update.
		GameObject prefab = Resources.Load("Prefab/UI/shop") as GameObject;
		GameObject go = Instantiate(prefab);
		TipsUIManagerShop script = go.GetComponent<TipsUIManagerShop>();
		script.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
		script.Type = type;
		script.showUIAnimation = showUIAnimation;
		
		// A null callback leaves the prefab's existing closeCallback in place.
		if(closeCallback!=null){
			script.closeCallback = closeCallback;
		}
		
		return script;
	}
	
	
	public static TipsUIManagerShop CreatShopDiamond(System.Action closeCallback=null, bool showUIAnimation=true)
	{
		return CreatShop(ShopType.Diamond, closeCallback, showUIAnimation);
	}
	
	public static void CreatShopHeart(System.Action closeCallback=null)
	{
		CreatShop(ShopType.Heart, closeCallback, true);
	}
		
	public static void CreatShopCoin(System.Action closeCallback=null)
	{
		CreatShop(ShopType.Coin, closeCallback, true);
	}

	public static void CreatShopHeartWithButtonClick(string name)
	{
		TipsUIManagerShop tips = CreatShop(ShopType.Heart, null, true);
		// heartPanel is assigned only in Start, so this lookup has to run after Start has loaded
		// the panels. name is a heart pack's child object name, such as heart5.
		tips.onStartCallback = delegate(){
			tips.OnPurchaseButtonClick(tips.heartPanel.transform.Find(name));
		};
	}
	


 	/// <summary>
 	/// Tab button handlers; each also plays the click tone. OnDiamondClick and OnCoinClick are also
 	/// handed to the insufficient-funds tips in OnPurchaseButtonClick.
 	/// </summary>
 	public void OnDiamondClick()
 	{
		naviDiamond.SetActive(true);
		naviHeart.SetActive(false);
		naviCoin.SetActive(false);
		
		diamondPanel.SetActive(true);
		heartPanel.SetActive(false);
		coinPanel.SetActive(false);
		scrollRect.content = diamondPanel.GetComponent<RectTransform>();
		
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);
 	}
 	
 	public void OnHeartClick()
 	{
 	 	naviDiamond.SetActive(false);
		naviHeart.SetActive(true);
		naviCoin.SetActive(false);
		
		diamondPanel.SetActive(false);
		heartPanel.SetActive(true);
		coinPanel.SetActive(false);
		scrollRect.content = heartPanel.GetComponent<RectTransform>();
		
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);
 	}

 	public void OnCoinClick()
 	{
 		naviDiamond.SetActive(false);
		naviHeart.SetActive(false);
		naviCoin.SetActive(true);
		
		diamondPanel.SetActive(false);
		heartPanel.SetActive(false);
		coinPanel.SetActive(true);
		scrollRect.content = coinPanel.GetComponent<RectTransform>();
		
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);
 	}
 	
	public GameObject LoadDiamondPanel()
	{
		 // Zeroing both offsets stretches the panel to fill the scroll rect.
		 GameObject prefab = Resources.Load("Prefab/UI/shop_diamond") as GameObject;
		 GameObject go = Instantiate(prefab);
		 RectTransform rt = go.GetComponent<RectTransform>();
		 rt.SetParent(scrollRect.transform);
		 rt.localScale = Vector3.one;
		 rt.localPosition = Vector3.zero;
		 rt.offsetMax = Vector2.zero;
		 rt.offsetMin = Vector2.zero;
		 
		// dollar - cost /count 的基数
		Dictionary<string,ShopObjectInfo> dic = DataCenter.Instance.BasicPackDictionary;
		// dollarPer is the unit price of diamondpack1 and stays 0 if that key is absent.
		float dollarPer = 0;
		if(dic.ContainsKey("diamondpack1")){
			ShopObjectInfo info = dic["diamondpack1"];
			dollarPer = (float)info.cost/info.count;
		}

		 // Only children whose name is a key in the pack dictionary are filled and wired; other
		 // children keep their prefab state.
		 for(int index=0; index<go.transform.childCount; index++){
			Transform tf = go.transform.GetChild(index);
			
			if(dic.ContainsKey(tf.name)){
				
				ShopObjectInfo objInfo = dic[tf.name];

				GameObject countobj = tf.Find("count/text").gameObject;
				GameObject costobj = tf.Find("cost/text").gameObject;
				string countstr = "*" + objInfo.count;
				countobj.GetComponent<Text>().text = countstr;
				// Shows the iabCostString text when it is non-empty, otherwise "$" followed by the
				// configured cost.
				if(string.IsNullOrEmpty(objInfo.iabCostString)){
					costobj.GetComponent<Text>().text = "$" + objInfo.cost;
				}else{
					costobj.GetComponent<Text>().text = objInfo.iabCostString;
				}

				// cutoff 折扣
				int per = (int)System.Math.Round((1-objInfo.cost/(objInfo.count*dollarPer))*100);
				Sprite cutoffSprite = GetCutoffSprite(per);
				if(cutoffSprite != null){
					tf.Find("zhekou/Text").GetComponent<Text>().text = per+"%\noff";
					tf.Find("zhekou").GetComponent<Image>().sprite = cutoffSprite;
				}else{
					tf.Find("zhekou").gameObject.SetActive(false);
				}

				////////////////////////////////////////////////
				SetCountUILayout(tf.Find("count").gameObject.GetComponent<RectTransform>(), countobj.GetComponent<RectTransform>(), countstr.Length);
				// tf is declared inside the loop body, so each listener captures its own button.
				tf.gameObject.GetComponent<Button>().onClick.AddListener(delegate() {
					OnPurchaseButtonClick(tf);
					AudioManager.Instance.PlayTone(ToneType.ButtonClick);
				});
			}
		 }
		 
		 return go;
	}
	
	public GameObject LoadHeartPanel()
	{
		 GameObject prefab = Resources.Load("Prefab/UI/shop_heart") as GameObject;
		 GameObject go = Instantiate(prefab);
		 RectTransform rt = go.GetComponent<RectTransform>();
		 rt.SetParent(scrollRect.transform);
		 rt.localScale = Vector3.one;
		 // Unlike the other two panels, the offsets are left as in the prefab and the panel is
		 // shifted 210 units right.
		 rt.localPosition = new Vector3(210,0,0);
		 Dictionary<string,ShopObjectInfo> dic = DataCenter.Instance.BasicPackDictionary;
		 for(int index=0; index<go.transform.childCount; index++){
			Transform tf = go.transform.GetChild(index);
			
			if(dic.ContainsKey(tf.name)){
				
				ShopObjectInfo objInfo = dic[tf.name];
				
				GameObject costobj = tf.Find("cost/count").gameObject;
				// Heart packs show their price, not a count, next to the cost icon.
				string str = "*" + objInfo.cost;
				costobj.GetComponent<Text>().text = str;

				SetCostUILayout(tf.Find("cost/Image").gameObject.GetComponent<RectTransform>(), costobj.GetComponent<RectTransform>(), str.Length);
				tf.gameObject.GetComponent<Button>().onClick.AddListener(delegate() {
					OnPurchaseButtonClick(tf);
					AudioManager.Instance.PlayTone(ToneType.ButtonClick);
				});
			}
		 }

		// These mirror the guards in OnPurchaseOkCallback: heart1 to heart4 do nothing when hearts
		// are already at maxHeart, and heart5 does nothing once maxHeart has reached topHeart.
		if(DataCenter.Instance.CurrentProfile.CurrentHeart >= DataCenter.Instance.CurrentProfile.maxHeart){
			Utility.SetUIDisable(go.transform.Find("heart1").gameObject);
			Utility.SetUIDisable(go.transform.Find("heart2").gameObject);
			Utility.SetUIDisable(go.transform.Find("heart3").gameObject);
			Utility.SetUIDisable(go.transform.Find("heart4").gameObject);
		}

		if(DataCenter.Instance.CurrentProfile.maxHeart >= DataCenter.Instance.CurrentProfile.topHeart){
			Utility.SetUIDisable(go.transform.Find("heart5").gameObject);
		}

		return go;
	}
	
	public GameObject LoadCoinPanel()
	{
		 GameObject prefab = Resources.Load("Prefab/UI/shop_coin") as GameObject;
		 GameObject go = Instantiate(prefab);
		 RectTransform rt = go.GetComponent<RectTransform>();
		 rt.SetParent(scrollRect.transform);
		 rt.localScale = Vector3.one;
		 rt.localPosition = Vector3.zero;
		 rt.offsetMax = Vector2.zero;
		 rt.offsetMin = Vector2.zero;
		 
		// dollar - cost /count 的基数
		Dictionary<string,ShopObjectInfo> dic = DataCenter.Instance.BasicPackDictionary;
		float dollarPer = 0;
		// Coin discounts use coinpack1's unit price as the base, the same way the diamond panel
		// uses diamondpack1.
		if(dic.ContainsKey("coinpack1")){
			ShopObjectInfo info = dic["coinpack1"];
			dollarPer = (float)info.cost/info.count;
		}

		 for(int index=0; index<go.transform.childCount; index++){
			Transform tf = go.transform.GetChild(index);
			
			if(dic.ContainsKey(tf.name)){
				
				ShopObjectInfo objInfo = dic[tf.name];
				
				GameObject countobj = tf.Find("count/text").gameObject;
				GameObject costobj = tf.Find("cost/count").gameObject;
				string countstr = "*" + objInfo.count;
				string coststr = "*" + objInfo.cost;
				countobj.GetComponent<Text>().text = countstr;
				costobj.GetComponent<Text>().text = coststr;
			
				// cutoff 折扣
				int per = (int)System.Math.Round((1-objInfo.cost/(objInfo.count*dollarPer))*100);
				Sprite cutoffSprite = GetCutoffSprite(per);
				if(cutoffSprite != null){
					tf.Find("zhekou/Text").GetComponent<Text>().text = per+"%\noff";
					tf.Find("zhekou").GetComponent<Image>().sprite = cutoffSprite;
				}else{
					tf.Find("zhekou").gameObject.SetActive(false);
				}

				/////////////////////////////////////////////////
				SetCountUILayout(tf.Find("count").gameObject.GetComponent<RectTransform>(), countobj.GetComponent<RectTransform>(), countstr.Length);
				// Coin packs lay out both the count row and the cost row.
				SetCostUILayout(tf.Find("cost/Image").gameObject.GetComponent<RectTransform>(), costobj.GetComponent<RectTransform>(), coststr.Length);
				tf.gameObject.GetComponent<Button>().onClick.AddListener(delegate() {
					OnPurchaseButtonClick(tf);
					AudioManager.Instance.PlayTone(ToneType.ButtonClick);
				});
			}
		 }
		 return go;
	}

	// 根据折扣返回背景
	private Sprite GetCutoffSprite(int per)
	{
		// Integer division truncates toward zero: 17 maps to 1, 49 to 4, and 50–99 to cutoffback5.
		// Values under 10, including negatives, and values of 100 or more return null, which hides
		// the badge.
		int key = per/10;
		switch(key){
			case 1:return cutoffback1;
			case 2:return cutoffback2;
			case 3:return cutoffback3;
			case 4:return cutoffback4;
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				return cutoffback5;
			default:return null;
		}
	}

	/// <summary>
	/// Places the icon and its text for text lengths 2 to 7 and shrinks longer text; any other
	/// length leaves the prefab layout unchanged. Scale is set only for lengths 5 to 7, so lengths
	/// 2 to 4 keep the text's existing scale.
	/// </summary>
	private void SetCountUILayout(RectTransform countRt, RectTransform textRt, int textLength)
	{
		//根据text内容的长度 重新调整UI的大小
		//使图标和text的相对位置显示正确
		switch(textLength){
			case 2:
				countRt.localPosition = new Vector3(-25,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(41,-15,0);
				break;
			case 3:
				countRt.localPosition = new Vector3(-31,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(51,-15,0);
				break;
			case 4:
				countRt.localPosition = new Vector3(-41,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(63,-15,0);
				break;
			case 5:
				countRt.localPosition = new Vector3(-43,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(66,-14,0);
				textRt.localScale = new Vector3(0.8f,0.8f,1);
				break;
			case 6:
				countRt.localPosition = new Vector3(-48,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(67.5f,-11,0);
				textRt.localScale = new Vector3(0.7f,0.7f,1);
				break;
			case 7:
				countRt.localPosition = new Vector3(-48,countRt.localPosition.y,0);
				textRt.localPosition = new Vector3(67.5f,-9.5f,0);
				textRt.localScale = new Vector3(0.6f,0.6f,1);
				break;
		}
	}

	/// <summary>
	/// Same approach for the cost row, covering lengths 2 to 6. Every case also sets the text
	/// scale, from 0.9 at length 2 down to 0.5 at length 6.
	/// </summary>
	private void SetCostUILayout(RectTransform imageRt, RectTransform textRt, int textLength)
	{
		switch(textLength){
			case 2:
				imageRt.localPosition = new Vector3(-31,imageRt.localPosition.y,0);
				textRt.localPosition = new Vector3(17,-17,0);
				textRt.localScale = new Vector3(0.9f,0.9f,1);
				break;
			case 3:
				imageRt.localPosition = new Vector3(-38,imageRt.localPosition.y,0);
				textRt.localPosition = new Vector3(18.5f,-15,0);
				textRt.localScale = new Vector3(0.8f,0.8f,1);
				break;
			case 4:
				imageRt.localPosition = new Vector3(-40,imageRt.localPosition.y,0);
				textRt.localPosition = new Vector3(20,-13,0);
				textRt.localScale = new Vector3(0.7f,0.7f,1);
				break;
			case 5:
				imageRt.localPosition = new Vector3(-43,imageRt.localPosition.y,0);
				textRt.localPosition = new Vector3(21,-11,0);
				textRt.localScale = new Vector3(0.6f,0.6f,1);
				break;
			case 6:
				imageRt.localPosition = new Vector3(-45,imageRt.localPosition.y,0);
				textRt.localPosition = new Vector3(21,-10,0);
				textRt.localScale = new Vector3(0.5f,0.5f,1);
				break;
		}
	}
 	
	/// <summary>
	/// Ignored while the dialog is already running an action (actionType is not None), so a second
	/// tap does nothing.
	/// </summary>
	public void OnPurchaseButtonClick(Transform button)
	{
		if(actionType != ActionType.None){
			return;
		}

		// button.name is the pack key; a button with no entry is ignored.
		Dictionary<string,ShopObjectInfo> dic = DataCenter.Instance.BasicPackDictionary;
		if(!dic.ContainsKey(button.name)){
			return;
		}
		
		
		ShopObjectInfo tObjInfo = dic[button.name];
		CashType cashType = tObjInfo.cashType;
		int cost = tObjInfo.cost;
		
		// 兑换物品
		switch(cashType){
			// Real-money packs go straight to LevelInfoWrapper.BuyProduct with the pack name; no
			// confirm dialog is shown and OnPurchaseOkCallback is not called here.
			case CashType.Dollar:
			{
				LevelInfoWrapper.Instance.BuyProduct(tObjInfo.name);
				return;
			}
			case CashType.Coin:
			{
				// The balance is only checked here; the deduction happens after confirmation, in
				// OnPurchaseOkCallback.
				if(DataCenter.Instance.CurrentProfile.goldCount < cost){
					TipsUIManagerNoDiamondAndGold.CreateNoCoinTips(OnCoinClick);
					return;
				}
				break;
			}
			
			case CashType.Diamond:
			{
				if(DataCenter.Instance.CurrentProfile.diamondCount < cost){
					TipsUIManagerNoDiamondAndGold.CreateNoDiamondTips(OnDiamondClick);
					return;
				}
				break;
			}
		}
		
		
		// Coin and diamond purchases with enough balance, and any cash type not listed above,
		// reach the confirmation dialog, whose OK callback applies the purchase.
		TipsUIManagerPurchaseConfirm.CreatPurchaseConfirm(button.gameObject, tObjInfo.type, delegate(){
				OnPurchaseOkCallback(tObjInfo);
		});
	}

	/// <summary>
	/// Grants the goods first, then deducts the price, then refreshes the displays and closes. A
	/// heart pack that returns early (hearts full, maxHeart at topHeart, or an unknown name) is not
	/// charged and does not close the dialog.
	/// </summary>
	public void OnPurchaseOkCallback(ShopObjectInfo tObjInfo)
	{
		switch(tObjInfo.type){
			// 换心
			case ShopObjectType.HeartPack:
				// Brings CurrentHeart up to date before the full-hearts comparisons below.
				DataCenter.Instance.CurrentProfile.UpdateHeartAndTime();//实时的心数量
				// heart1 and heart3 add one heart, heart2 and heart4 fill up to maxHeart, and
				// heart5 raises maxHeart by one until it reaches topHeart.
				if(tObjInfo.name == "heart1" || tObjInfo.name=="heart3"){
					if(DataCenter.Instance.CurrentProfile.CurrentHeart >= DataCenter.Instance.CurrentProfile.maxHeart){
						return;
					}
					DataCenter.Instance.CurrentProfile.CurrentHeart +=1;
					DataCenter.Instance.CurrentProfile.SaveCurrentHeart();
					HeartUIManager.RefreshHeartAndTime();
				}else if(tObjInfo.name == "heart2" || tObjInfo.name=="heart4"){
					if(DataCenter.Instance.CurrentProfile.CurrentHeart >= DataCenter.Instance.CurrentProfile.maxHeart){
						return;
					}
					DataCenter.Instance.CurrentProfile.CurrentHeart = DataCenter.Instance.CurrentProfile.maxHeart;
					DataCenter.Instance.CurrentProfile.SaveCurrentHeart();
					HeartUIManager.RefreshHeartAndTime();
				}else if(tObjInfo.name == "heart5"){
					if(DataCenter.Instance.CurrentProfile.maxHeart >= DataCenter.Instance.CurrentProfile.topHeart){
						return;
					}
					DataCenter.Instance.CurrentProfile.maxHeart +=1;
					DataCenter.Instance.CurrentProfile.SaveMaxHeart();
					HeartUIManager.RefreshHeartAndTime();
				}else if(tObjInfo.name == "heart6"){
					// heart6 to heart8 pass 1, 3 and 7 to SetNoLimitedHeart and have no capacity
					// check.
					DataCenter.Instance.CurrentProfile.SetNoLimitedHeart(1);
					HeartUIManager.RefreshHeartAndTime();
				}else if(tObjInfo.name == "heart7"){
					DataCenter.Instance.CurrentProfile.SetNoLimitedHeart(3);
					HeartUIManager.RefreshHeartAndTime();
				}else if(tObjInfo.name == "heart8"){
					DataCenter.Instance.CurrentProfile.SetNoLimitedHeart(7);
					HeartUIManager.RefreshHeartAndTime();
				}else{
					return;
				}
				break;
			// 换money
			case ShopObjectType.CoinPack:
				// Coin packs add count to the gold balance; any other pack type grants nothing in
				// this switch.
				DataCenter.Instance.CurrentProfile.SaveCoinCount(DataCenter.Instance.CurrentProfile.goldCount + tObjInfo.count);
				break;
		}
		
		// 花费money
		switch(tObjInfo.cashType){
			case CashType.Coin:
				DataCenter.Instance.CurrentProfile.SaveCoinCount(DataCenter.Instance.CurrentProfile.goldCount - tObjInfo.cost);
				break;
			
			case CashType.Diamond:
				DataCenter.Instance.CurrentProfile.SaveDiamondCount(DataCenter.Instance.CurrentProfile.diamondCount - tObjInfo.cost);
				break;
		}

		LevelSceneUIManager.RefreshDiamondAndCoin();
		if(ShopInfoUIManager.Instance != null){
			ShopInfoUIManager.Instance.Refresh();
		}
		
		OnCloseClick();
	}
	
}

/*
 * Shows a purchase confirmation around a copy of a shop item. CreatPurchaseConfirm clones the item
 * under the prefab's content child at 1.5 scale and stores the type and the OK action. Start,
 * which Unity runs after the factory returns, resizes the copy by type, turns off its Image and
 * Button so it only displays, hides its zhekou child and wires the OK button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TipsUIManagerPurchaseConfirm : TipsUIManager {

    private ShopObjectType type;
    private GameObject content;
    public Button okButton;
    protected override void Start()
    {
        RectTransform contentTransform = content.GetComponent<RectTransform>();
        contentTransform.localPosition = Vector3.zero;
    // CoinPack becomes 240x230 at scale 1 and HeartPack 200x200 at 0.9; any other type keeps the
    // 1.5 scale set at creation.
    switch (type)
        {
            case ShopObjectType.CoinPack:
                contentTransform.sizeDelta = new Vector2(240, 230);
                contentTransform.localScale = Vector3.one;
                break;
            case ShopObjectType.HeartPack:
                contentTransform.sizeDelta = new Vector2(200, 200);
            contentTransform.localScale = Vector3.one *0.9f;
                break;
        }

        contentTransform.gameObject.GetComponent<Image>().enabled = false;
        contentTransform.gameObject.GetComponent<Button>().enabled = false;

        Transform zhekouTransform = contentTransform.Find("zhekou");
        if (zhekouTransform != null)
        {
            zhekouTransform.gameObject.SetActive(false);
        }
        okButton.onClick.AddListener(OnOkClick);
        base.Start();
    }

    public override void OnOkClick()
    {
        // Listeners are removed before the base handling, so further presses do nothing more.
        okButton.onClick.RemoveAllListeners();
        base.OnOkClick();
    }

    public static void CreatPurchaseConfirm(GameObject content,ShopObjectType type,Action okAction)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_purchaseconfirm") as GameObject;
        GameObject clone = Instantiate(prefab);
        TipsUIManagerPurchaseConfirm confirm = clone.GetComponent<TipsUIManagerPurchaseConfirm>();
        confirm.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        confirm.transform.localScale = Vector3.zero;
        confirm.transform.localPosition = Vector3.zero;
        confirm.content = Instantiate(content);
        confirm.content.transform.SetParent(confirm.transform.Find("content"));
        confirm.content.transform.localScale = Vector3.one*1.5f;
        confirm.type = type;
        confirm.okCallback = okAction;
    }
}

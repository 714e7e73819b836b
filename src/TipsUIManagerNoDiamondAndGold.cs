/*
 * Shows either the out-of-diamonds or the out-of-gold notice, each from its own prefab, placed
 * under UIRoot at zero scale with the given action stored as the OK callback. Both factories fetch
 * the component as the base TipsUIManager, yet the subclass Start and OnOkClick still run; the OK
 * button is unhooked on its first press before the base handling.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TipsUIManagerNoDiamondAndGold : TipsUIManager {

    public Button okButton;

    protected override void Start()
    {
        okButton.onClick.AddListener(OnOkClick);
        base.Start();
    }

    public override void OnOkClick()
    {
        okButton.onClick.RemoveAllListeners();
        base.OnOkClick();
    }

    public static void CreateNoDiamondTips(Action okAction)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_nodiamond") as GameObject;
        GameObject clone = Instantiate(prefab);
        TipsUIManager tips = clone.GetComponent<TipsUIManager>();
        tips.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        tips.transform.localScale = Vector3.zero;
        tips.transform.localPosition = Vector3.zero;
        tips.OkCallback = okAction;
    }

    public static void CreateNoCoinTips(Action okAction)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_nogold") as GameObject;
        GameObject clone = Instantiate(prefab);
        TipsUIManager tips = clone.GetComponent<TipsUIManager>();
        tips.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        tips.transform.localScale = Vector3.zero;
        tips.transform.localPosition = Vector3.zero;
        tips.OkCallback = okAction;
    }
}

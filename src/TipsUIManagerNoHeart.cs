/*
 * Shows the out-of-hearts notice from its prefab under UIRoot at zero scale and stores okAction as
 * the OK callback. Start wires the OK button, and OnOkClick removes its listeners before the base
 * handling, so later presses no longer reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TipsUIManagerNoHeart : TipsUIManager {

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

    public static void CreatNoHeartTips(Action okAction)
    {
        GameObject noHeartObject = Resources.Load("Prefab/UI/tips_noheart") as GameObject;
        GameObject noHeartClone = Instantiate(noHeartObject);
        TipsUIManager noHeart = noHeartClone.GetComponent<TipsUIManager>();
        noHeart.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        noHeart.transform.localScale = Vector3.zero;
        noHeart.transform.localPosition = Vector3.zero;
        noHeart.OkCallback = okAction;
    }
}

using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Out-of-currency notices; both factories differ only in the prefab they load.
/// </summary>
public class TipsUIManagerNoDiamondAndGold : TipsUIManager {

    public Button okButton;

    protected override void Start()
    {
        okButton.onClick.AddListener(OnOkClick);
        base.Start();
    }

    public override void OnOkClick()
    {
        // Clearing listeners first stops a second tap from firing the callback again.
        okButton.onClick.RemoveAllListeners();
        base.OnOkClick();
    }

    /// <summary>
    /// The created dialog is not returned; callers interact only through okAction.
    /// </summary>
    public static void CreateNoDiamondTips(Action okAction)
    {
        GameObject noHeartObject = Resources.Load("Prefab/UI/tips_nodiamond") as GameObject;
        GameObject noHeartClone = Instantiate(noHeartObject);
        TipsUIManager noHeart = noHeartClone.GetComponent<TipsUIManager>();
        noHeart.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        noHeart.transform.localScale = Vector3.zero;
        noHeart.transform.localPosition = Vector3.zero;
        noHeart.OkCallback = okAction;
    }

    public static void CreateNoCoinTips(Action okAction)
    {
        GameObject noHeartObject = Resources.Load("Prefab/UI/tips_nogold") as GameObject;
        GameObject noHeartClone = Instantiate(noHeartObject);
        TipsUIManager noHeart = noHeartClone.GetComponent<TipsUIManager>();
        noHeart.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        noHeart.transform.localScale = Vector3.zero;
        noHeart.transform.localPosition = Vector3.zero;
        noHeart.OkCallback = okAction;
    }
}

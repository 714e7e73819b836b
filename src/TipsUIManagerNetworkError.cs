/*
 * Shows a single-button network-error notice loaded from a prefab. CreateNetworkErrorNotice
 * parents the clone under UIRoot at zero scale and hands the callback to the base class. Start
 * wires the OK button, and OnOkClick strips its listeners before the base OK handling, so later
 * presses no longer reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Single-button notice; the same callback is stored in both okCallback and closeCallback.
/// </summary>
public class TipsUIManagerNetworkError : TipsUIManager {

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

    public static void CreateNetworkErrorNotice(Action callback)
    {
        GameObject networkErrorObject = Resources.Load("Prefab/UI/tips_networkerror") as GameObject;
        GameObject networkErrorClone = Instantiate(networkErrorObject);
        TipsUIManagerNetworkError networkError = networkErrorClone.GetComponent<TipsUIManagerNetworkError>();
        networkError.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        networkError.transform.localScale = Vector3.zero;
        networkError.transform.localPosition = Vector3.zero;
        networkError.okCallback = callback;
        networkError.closeCallback = callback;
    }
    
}

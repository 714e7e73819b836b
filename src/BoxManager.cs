/*
 * Stores an item record, its info and its sprite through AsignValue; a click then plays the box
 * sound and opens a tips panel built from those three values.
 */
using UnityEngine.UI;
using UnityEngine;

public class BoxManager : MonoBehaviour {
    private UserDaoju userDaoju;
    private DaojuInfo daojuInfo;
    private Sprite sprite;

    public void AsignValue(UserDaoju ud, DaojuInfo di, Sprite sp) {
        userDaoju = ud;
        daojuInfo = di;
        sprite = sp;
    }

    public void OnClick() {
        AudioManager.Instance.PlayTone(ToneType.box_click);
        TipsUIManagerGetDaoju.CreateTips(userDaoju, daojuInfo, sprite);
    }
}

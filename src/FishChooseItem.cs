/*
 * Wires a fish choice button: a click opens the confirmation dialog for this fish's id, name and
 * swim prefab, passes along the owning chooser, and plays the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FishChooseItem : MonoBehaviour
{
    public Button selectButton;
    public Image fishImage;
    public int fishId;
    public string fishName;
    public SimpleAi swimFishPrefab;
    public TipsUIManagerChooseFish owner;
    void Start()
    {
        selectButton.onClick.AddListener(() => {
            TipsUIManagerChooseFishConfirm.CreateChooseFishConfirm(fishId, fishName, swimFishPrefab, owner); 
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
        });
    }
}

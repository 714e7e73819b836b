/*
 * Lists every fish from LevelInfoWrapper as a FishChooseItem row. Each row gets its 1-based id,
 * sprite, name, swimming prefab and this panel as its owner. Touching the mask does not close this
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsUIManagerChooseFish : TipsUIManager
{
    public FishChooseItem fishChooseItem;
    private Transform scrollviewTransform;

    protected override void Start()
    {
        // Set before base.Start, because the mask is created there with this value.
        onMaskTouchClose = false;
        base.Start();

        scrollviewTransform = transform.Find("scrollrect/list");

        Sprite[] fishSprArray = LevelInfoWrapper.Instance.fishSpriteArray;
        string[] fishNameArray = LevelInfoWrapper.Instance.fishName;

        for (int i = 0; i < fishSprArray.Length; i++)
        {
            FishChooseItem item = Instantiate<FishChooseItem>(fishChooseItem);
            item.transform.SetParent(scrollviewTransform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            // The ids are 1-based. fishName and fishPrefabs are read at index i, so each needs at
            // least as many entries as the sprite array.
            item.fishId = i + 1;
            item.fishImage.sprite = fishSprArray[i];
            item.fishImage.SetNativeSize();
            item.fishName = fishNameArray[i];
            item.swimFishPrefab = FishHome.Instance.fishPrefabs[i];
            item.owner = GetComponent<TipsUIManagerChooseFish>();
        }
    }

    public static void CreateChooseFish(System.Action closeCallback)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_choosefish") as GameObject;
        GameObject go = Instantiate<GameObject>(prefab);
        TipsUIManagerChooseFish t = go.GetComponent<TipsUIManagerChooseFish>();
        t.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        t.transform.localScale = Vector3.zero;
        t.transform.localPosition = Vector3.zero;
        // The derived class sets the protected field directly. It runs from OnOutStage once this
        // panel closes.
        t.closeCallback = closeCallback;

    }
}

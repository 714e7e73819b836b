/*
 * Confirmation panel that previews one fish. Start places a still copy of swimFishPrefab inside
 * the panel. OK closes the owning chooser, saves the fish id to the profile, reinitializes
 * FishHome, and then closes this panel with the base hide and tone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsUIManagerChooseFishConfirm : TipsUIManager
{
    public int fishId;
    public Text txtName;
    public Button buttonOk;

    [HideInInspector]
    public SimpleAi swimFishPrefab;

    public TipsUIManagerChooseFish owner;

    protected override void Start()
    {
        base.Start();
        // Requires swimFishPrefab to have been set by CreateChooseFishConfirm before Start.
        SimpleAi swimFish = Instantiate<SimpleAi>(swimFishPrefab);
        swimFish.transform.SetParent(this.transform);
        swimFish.transform.Find("root").localRotation = Quaternion.Euler(Vector3.zero);
        swimFish.transform.localPosition = new Vector3(0, 22, 0);
        swimFish.transform.localScale = Vector3.one * 150f;
        // Disables the copy's SimpleAi component, so its script does not run in the preview.
        swimFish.enabled = false;
        SpriteRenderer spriteRenderer = swimFish.transform.Find("root").GetComponent<SpriteRenderer>();
        // Puts the sprite on the FrontUI sorting layer at order 1, so it sorts above order 0 on
        // that layer.
        spriteRenderer.sortingLayerName = "FrontUI";
        spriteRenderer.sortingOrder = 1;

        buttonOk.onClick.AddListener(OnOkClick);
    }

    public override void OnOkClick()
    {
        // The chooser is closed first. Its hide runs alongside this panel's own hide.
        owner.OnCloseClick();
        DataCenter.Instance.CurrentProfile.fish = fishId;
        DataCenter.Instance.CurrentProfile.SaveFish();
        FishHome.Instance.Init();
        base.OnOkClick();
    }

    /// <summary>
    /// The fields are set right after Instantiate, so they are in place before Start reads
    /// swimFishPrefab.
    /// </summary>
    public static void CreateChooseFishConfirm(int id, string name, SimpleAi fishPrefab, TipsUIManagerChooseFish owner)
    {

        GameObject prefab = Resources.Load("Prefab/UI/tips_choosefish_confirm") as GameObject;
        GameObject go = Instantiate<GameObject>(prefab);
        TipsUIManagerChooseFishConfirm t = go.GetComponent<TipsUIManagerChooseFishConfirm>();
        t.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        t.transform.localScale = Vector3.zero;
        t.transform.localPosition = Vector3.zero;
        t.fishId = id;
        t.txtName.text = name;
        t.swimFishPrefab = fishPrefab;
        t.owner = owner;
    }
}

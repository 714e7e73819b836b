/*
 * Shows a guide popup: a dialog whose text is chosen by the notice type, a dimming mask, an
 * optional arrow, and a control and a target button. For board steps it moves chosen chips and gem
 * blocks onto the "PopUI" sorting layer so they draw above the mask. The static Create methods
 * instantiate the "Prefab/UI/fishnotice" resource, parent it and call Init. A button click runs
 * its stored callback and then Clear, which restores the sorting layers and destroys the arrow.
 * Clear then either destroys the object or, when nextFishNoticeType is set, waits one second and
 * runs Init again with that type.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 控制界面提示
/// </summary>
public class FishNoticeUIManager : MonoBehaviour
{
    /// <summary>
    /// Awake points this at the newest notice, and Clear sets it to null when a chain ends, so only
    /// the latest object is reachable and creating a second notice overwrites it.
    /// </summary>
    public static FishNoticeUIManager Instance;
    /// <summary>
    /// Init reads this with (int)type, so the entry order must follow the FishNoticeType values.
    /// Any value past the last entry throws IndexOutOfRangeException. Entry 0 is an empty string.
    /// </summary>
    public static string[] noticeTextArray = new string[] {
        string.Empty,
        "Welcome to the underwater world!Choose your fish and travel through all the adventure!",
        "Help your fish open the shell and release the pearl！",
        "Click the button to start this level!",
        "Clear this level within given time,you will rescue the imprisoned sprite.",
        "Login facebook.Play with your friends and have more fun!",
        "Match 3 same-color creatures to eliminate.The shell under the match position will be collected.",
        "Collect all items in the panel to clear this stage.",
        "Match 4 or more same-color creatures to generate one bomb.",
        "Double Click or swipe the bomb to eliminate more creatures. Bomb explosion can also charge the lightning device.",
        "When the lightning device charged enough, you can get one lightning ball,try to swipe it.",
        "Match creatures around the ground, you can collect the diamond in it.",
        "Use the Firwork to clean one single creature or obstacle. Chose the Firework then click the target.",
        "Broken the lock on creatures by match 3 of them.",
        "Broken the ice on creatures by match 3 of them.",
        "Clear box by match creatures around them.",
        "Use bomb to clear the rock.",
        "Clear the drift bottle by match 3 creatures.",
        "Clear the Ink by match 3 creatures.",
        "Release the starfish by match creatures around it.",
        "Catch the jellyfish by match it with the same color creatures befor they run away.",
        "The Super Ink with octopus in it can not be cleaned, match creatures around can prevent it from spreading."
    };

    /// <summary>
    /// Init centres this rect and sets offsets of (-5,-5) and (5,5), so it stretches 5 units past
    /// its anchors on every side.
    /// </summary>
    public RectTransform fishNoticeRt;
    public RectTransform rootRT;
    public RectTransform dialogRt;
    public Text dialogText;
    /// <summary>
    /// Some steps hide this button and leave the target button as the only way on. Others set its
    /// label to "ok", "next", "login" or "skip".
    /// </summary>
    public Button controlButton;
    /// <summary>
    /// Some steps place this button over another control, such as the play button or the firework
    /// root, so the click there reaches this notice.
    /// </summary>
    public Button targetButton;
    public Text controlButtonText;
    public Animator fishAniamtor;
    public RectTransform controlButtonRt;
    public Image maskImage;
    public GameObject fishNoticeArrowPrefab;

    /// <summary>
    /// Init first stores the caller's action here. The BombGenerate, LockBroken and IceBroken cases
    /// then replace it with their own lambda, which overwrites whatever the caller passed.
    /// </summary>
    private Action controlButtonCallback;
    /// <summary>
    /// The Firework case replaces this with a call to MainGameUIManager.FireworkClick. Every other
    /// case keeps the caller's value, which is null in a chained step.
    /// </summary>
    private Action targetButtonCallback;
    /// <summary>
    /// The current step. OnControlButtonClick uses it to keep the FacebookLogin notice open, and
    /// Clear uses it to undo the firework raise.
    /// </summary>
    private FishNoticeType fishNoticeType;
    /// <summary>
    /// Each step that shows an arrow instantiates one and stores it here. Clear destroys it.
    /// Chip-based steps parent it to a chip, so it moves with that chip.
    /// </summary>
    private GameObject fishNoticeArrow;

    /// <summary>
    /// ChipsMatrix中的坐标
    /// </summary>
    private Vector2Int selectedIndex;
    /// <summary>
    /// ChipsMatrix中的坐标
    /// </summary>
    private Vector2Int nextIndex;

    /// <summary>
    /// Clear reads this to decide between chaining and destroying the object. Only some cases
    /// assign it, and the others leave whatever value it already had.
    /// </summary>
    private FishNoticeType nextFishNoticeType;
    /// <summary>
    /// The same list is used twice: Init lifts these chips to PopUI and Clear drops them to "Chip".
    /// It keeps its contents until a later case replaces it.
    /// </summary>
    private List<Chip> guidChipList;
    /// <summary>
    /// Handled like guidChipList, with the "GemBlock" layer as the restore target.
    /// </summary>
    private List<GemBlock> guidGemBlockList;
    /// <summary>
    /// The ShellCollect case adds this Canvas to the collection panel, and Clear destroys it so the
    /// panel goes back to its parent canvas's sorting.
    /// </summary>
    private Canvas collectItemCanvas;
    /// <summary>
    /// SetFireworkSortingLayer uses this as a toggle: it adds the canvas when the field is null and
    /// destroys it otherwise.
    /// </summary>
    private Canvas fireworkCanvas;
    //UI层id
    private int popUIId;
    private int frontUIId;

    private void Awake()
    {
        // This is set on every Awake, so the last notice to wake up is the one other code reaches
        // through Instance.
        Instance = this;
    }

    /// <summary>
    /// Sets up one step of the notice. ReCreateGuid calls this again on the same object for the
    /// next step in a chain, so the callbacks passed there are null. controlButtonClick runs on the
    /// control button and targetButtonClick on the target button. panelPosition is used only by
    /// FacebookLogin as the panel position.
    /// </summary>
    public void Init(FishNoticeType type, Action controlButtonClick, Action targetButtonClick,Vector3 panelPosition)
    {
        // These are looked up on every Init, including chained ones, before any case uses popUIId.
        popUIId = SortingLayer.NameToID("PopUI");
        frontUIId = SortingLayer.NameToID("FrontUI");

        controlButtonCallback = controlButtonClick;
        targetButtonCallback = targetButtonClick;
        // A step that ended by an outside Clear still has its listeners, so they are removed first
        // and a chained Init adds exactly one listener per button again.
        controlButton.onClick.RemoveAllListeners();
        targetButton.onClick.RemoveAllListeners();
        controlButton.onClick.AddListener(OnControlButtonClick);
        targetButton.onClick.AddListener(OnTargetButtonClick);

        // The text is chosen by the enum's integer value. For example, PlayGameButton shows the
        // entry at its index, and its length then sets the dialog size.
        dialogText.text = noticeTextArray[(int)type];
        AdjustDialogSize(dialogText.text.Length,dialogText);
        fishNoticeType = type;
        // Every step resets the panel frame, because a chained step reuses the same object and
        // would otherwise inherit the previous layout.
        fishNoticeRt.localPosition = Vector3.zero;
        fishNoticeRt.offsetMax = new Vector2(5, 5);
        fishNoticeRt.offsetMin = new Vector2(-5, -5);
        // The default scale follows DataCenter.Instance.ScaleFactor. ChooseFish, FirstLevelPortal,
        // PlayGameButton, Artwork and FacebookLogin reset it to one.
        rootRT.localScale = Vector3.one * DataCenter.Instance.ScaleFactor;

        switch (type)
        {
            case FishNoticeType.ChooseFish:
                controlButtonText.text = "ok";
                rootRT.localPosition = new Vector3(-134, 0, 0);
                // A mask alpha of 0.5 dims everything that stays on lower sorting layers.
                maskImage.color = new Color(0, 0, 0, 0.5f);
                rootRT.localScale = Vector3.one;
                break;
            case FishNoticeType.FirstLevelPortal:
                controlButtonText.text = "next";
                rootRT.localPosition = new Vector3(-40, 214, 0);
                rootRT.localScale = Vector3.one;
                maskImage.color = new Color(0, 0, 0, 0.5f);
                // Every Renderer under the current level portal is moved to "PopUI", so the portal
                // stays visible above the half-transparent mask.
                Renderer[] portalRenderers = MapRootManager.Instance.CurrentActiveLevelPortal.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < portalRenderers.Length; i++)
                {
                    portalRenderers[i].sortingLayerName = "PopUI";
                }
                break;
            case FishNoticeType.PlayGameButton:
                // The control button is hidden, so this step can only end through the target
                // button placed over the play button.
                controlButton.gameObject.SetActive(false);
                rootRT.localPosition = new Vector3(-40, 214, 0);
                rootRT.localScale = Vector3.one;
                maskImage.color = new Color(0, 0, 0, 0.5f);

                Transform playButton = LevelSceneUIManager.Instance.playButtonTransform;
                targetButton.transform.position = playButton.position;
                // The play button becomes the last sibling so it draws above its siblings. Its
                // Image then stops taking raycasts, so the pointer is not caught by that image.
                playButton.SetAsLastSibling();
                playButton.Find("Image").GetComponent<Image>().raycastTarget = false;

                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                // The arrow is parented without keeping its world transform. Its world position is
                // then set 0.2 units above the play button, and its local scale becomes 100.
                fishNoticeArrow.transform.SetParent(transform, false);
                fishNoticeArrow.transform.position = playButton.position + new Vector3(0, 0.2f, 0);
                fishNoticeArrow.transform.localScale = new Vector3(100, 100, 0);
                break;

            case FishNoticeType.Artwork:
                controlButton.gameObject.SetActive(true);
                rootRT.localPosition = new Vector3(-40, 214, 0);
                rootRT.localScale = Vector3.one;
                maskImage.color = new Color(0, 0, 0, 0.5f);
                break;
            case FishNoticeType.FacebookLogin:
                controlButton.gameObject.SetActive(true);
                // This is the only case that uses panelPosition. The mask colour has zero alpha,
                // so nothing is dimmed, and the fish animator is turned off.
                rootRT.localPosition = panelPosition;
                rootRT.localScale = Vector3.one;
                maskImage.color = new Color(0, 0, 0, 0);
                controlButtonText.text = "login";
                fishAniamtor.enabled = false;
                break;
            #region BasicMatch

            // Cell (5,5) is to be moved onto (5,4). The chips at (4,4) and (6,4) are also lifted,
            // so all four cells of the match show above the mask.
            case FishNoticeType.BasicMatch:
                rootRT.localPosition = new Vector3(-217, 187, 0);
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(246, -352);

                // These are ChipsMatrixForShow coordinates, not screen positions. Each entry must
                // hold a Chip, because AdjustChipSortingLayer reads chip.category without a null
                // check.
                guidChipList = new List<Chip>()
                {
                    
                    GameRoot.Instance.ChipsMatrixForShow[5, 5],
                    GameRoot.Instance.ChipsMatrixForShow[4, 4],
                    GameRoot.Instance.ChipsMatrixForShow[6, 4],
                    GameRoot.Instance.ChipsMatrixForShow[5, 4]
                };
                guidGemBlockList = new List<GemBlock>()
                {
                  
                    GameRoot.Instance.GemBlockMatrix[5, 5],
                    GameRoot.Instance.GemBlockMatrix[4, 4],
                    GameRoot.Instance.GemBlockMatrix[6, 4],
                    GameRoot.Instance.GemBlockMatrix[5, 4]
                };
                AdjustChipSortingLayer(popUIId);
                AdjustGemstoneSortingLayer(popUIId);

                // IsSelectedChipRight and IsNextChipRight compare against these two cells. For
                // example, (5,5) then (5,4) matches, while (5,5) then (4,4) fails the second
                // check.
                selectedIndex = new Vector2Int(5, 5);
                nextIndex = new Vector2Int(5, 4);
                targetButton.gameObject.SetActive(false);
                // When this step ends, Clear waits one second and ReCreateGuid runs ShellCollect
                // on the same object.
                nextFishNoticeType = FishNoticeType.ShellCollect;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 5].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion


            #region ShellCollect

            case FishNoticeType.ShellCollect:
                controlButtonText.text = "skip";
                rootRT.localPosition = new Vector3(2,111,0);
                controlButtonRt.localPosition = new Vector3(87, -267);
                targetButton.gameObject.SetActive(false);
                nextFishNoticeType = FishNoticeType.None;

                // The collection panel is found by a fixed hierarchy path under MainGameUIManager.
                // If any name in "LeftPanel/CollectionMianban/collect_item_root" changes, Find
                // returns null and the next line throws.
                Transform collect = MainGameUIManager.Instance.transform.Find("LeftPanel/CollectionMianban/collect_item_root");

                // A Canvas with overrideSorting lets this UI subtree use the "PopUI" layer on its
                // own, without changing the rest of the main game UI.
                collectItemCanvas = collect.gameObject.AddComponent<Canvas>();

                collectItemCanvas.overrideSorting = true;
                collectItemCanvas.sortingLayerID = popUIId;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(transform, false);
                // The arrow's world position is 3 units above the collection root, so it sits over
                // the panel.
                fishNoticeArrow.transform.position = collect.position + new Vector3(0, 3, 0);
                fishNoticeArrow.transform.localScale = new Vector3(100, 100, 0);
                break;
            #endregion


            #region Generate Bomb

            // The chip at (4,6) is moved onto (4,5). The cells (2,5), (3,5) and (5,5) are lifted
            // with them and complete a line of four or more in row 5.
            case FishNoticeType.BombGenerate:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(246, -378);
                rootRT.localPosition = new Vector3(-250,200,0);
                //ChipsMatrixForShow中
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[4,6],
                    GameRoot.Instance.ChipsMatrixForShow[4,5],
                    GameRoot.Instance.ChipsMatrixForShow[3,5],
                    GameRoot.Instance.ChipsMatrixForShow[5,5],
                    GameRoot.Instance.ChipsMatrixForShow[2,5]
                };
                guidGemBlockList = new List<GemBlock>()
                {
                    GameRoot.Instance.GemBlockMatrix[3, 5],
                    GameRoot.Instance.GemBlockMatrix[4, 5],
                    GameRoot.Instance.GemBlockMatrix[5, 5]
                };

                AdjustChipSortingLayer(popUIId);
                AdjustGemstoneSortingLayer(popUIId);

                selectedIndex = new Vector2Int(4, 6);
                nextIndex = new Vector2Int(4, 5);
                targetButton.gameObject.SetActive(false);
                nextFishNoticeType = FishNoticeType.ChargeLightning;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[4, 6].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;

                // This replaces the caller's callback. OnControlButtonClick invokes it before
                // Clear, so pressing skip sets the next type to None and ends the chain instead of
                // opening ChargeLightning.
                controlButtonCallback = () => { nextFishNoticeType = FishNoticeType.None; };
                break;
            #endregion

            #region Charge Lightning

            // This step has only a selected cell. It does not assign nextIndex, so IsNextChipRight
            // compares against whatever value remains from an earlier step.
            case FishNoticeType.ChargeLightning:
                controlButtonText.text = "skip";
                rootRT.localPosition = new Vector3(-137, 187, 0);
                controlButtonRt.localPosition = new Vector3(246, -378);
                //ChipsMatrixForShow中
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[4, 5]
                };
                AdjustChipSortingLayer(popUIId);

                selectedIndex = new Vector2Int(4, 5);
                targetButton.gameObject.SetActive(false);
                nextFishNoticeType = FishNoticeType.None;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[4,5].transform, false);
                // The arrow is raised by Utility.ChipWidthInWorldSpace in the chip's local space,
                // so it sits about one chip above the cell.
                fishNoticeArrow.transform.localPosition = Vector3.zero + new Vector3(0,     Utility.ChipWidthInWorldSpace, 0);
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion

            #region Use Lightning Ability

            case FishNoticeType.UseLightning:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(246, -299, 0);
                rootRT.localPosition = new Vector3(-177, 143, 0);
                //ChipsMatrixForShow中
                selectedIndex = new Vector2Int(5, 4);
                nextIndex = new Vector2Int(6, 4);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[5, 4],
                    GameRoot.Instance.ChipsMatrixForShow[6, 4]
                };
                guidGemBlockList = new List<GemBlock>() {
                    GameRoot.Instance.GemBlockMatrix[5,4],
                    GameRoot.Instance.GemBlockMatrix[6,4]
                };
                AdjustChipSortingLayer(popUIId);
                AdjustGemstoneSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 4].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                // A 90 degree turn points the arrow along the swipe direction from (5,4) toward
                // (6,4).
                fishNoticeArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            #endregion

            #region Ground Broken

            case FishNoticeType.GroundBroken:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(246, -299, 0);
                rootRT.localPosition = new Vector3(-149, 155, 0);
                //ChipsMatrixForShow中
                selectedIndex = new Vector2Int(6, 5);
                nextIndex = new Vector2Int(6, 4);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[6, 5],
                    GameRoot.Instance.ChipsMatrixForShow[6, 4],
                    GameRoot.Instance.ChipsMatrixForShow[5, 4],
                    GameRoot.Instance.ChipsMatrixForShow[7, 4]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[6, 5].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion

            #region Firework

            case FishNoticeType.Firework:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(154,-224,0);
                rootRT.localPosition = new Vector3(167,-52,0);

                // This replaces any caller callback. A click on the target button, placed over
                // fireworkRoot, calls FireworkClick and then Clear.
                targetButtonCallback = ()=> { MainGameUIManager.Instance.FireworkClick(); };

                // Here the toggle adds a Canvas on the firework root. Clear makes the matching
                // second call, which destroys it.
                SetFireworkSortingLayer(popUIId);
                targetButton.transform.position = MainGameUIManager.Instance.fireworkRoot.transform.position;
                break;
            #endregion

            #region LockBroken
            case FishNoticeType.LockBroken:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(194, -267, 0);
                rootRT.localPosition = new Vector3(-151, 109, 0);
                selectedIndex = new Vector2Int(7, 5);
                nextIndex = new Vector2Int(8, 5);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[7, 5],
                    GameRoot.Instance.ChipsMatrixForShow[8, 5],
                    GameRoot.Instance.ChipsMatrixForShow[8, 4],
                    GameRoot.Instance.ChipsMatrixForShow[8, 6]
                };
                AdjustChipSortingLayer(popUIId);

                // The lock sprites at (8,4) are lifted under "root/layer1" so the lock shows above
                // the mask. The array is captured by the lambda below.
                SpriteRenderer[] lockSprites = GameRoot.Instance.ChipsMatrixForShow[8, 4].chipLock.transform.Find("root/layer1").GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < lockSprites.Length; i++)
                {
                    lockSprites[i].sortingLayerID = popUIId;
                }
                // Clear does not touch these lock sprites. This skip callback returns them to the
                // "Lock" layer; the target button is hidden in this step.
                controlButtonCallback = () => {
                    for (int i = 0; i < lockSprites.Length; i++)
                    {
                        lockSprites[i].sortingLayerName = "Lock";
                    }
                };

                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[7, 5].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                fishNoticeArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            #endregion

            #region IceBroken
            case FishNoticeType.IceBroken:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(202, -287, 0);
                rootRT.localPosition = new Vector3(-167, 188, 0);
                selectedIndex = new Vector2Int(8, 5);
                nextIndex = new Vector2Int(7, 5);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[7, 5],
                    GameRoot.Instance.ChipsMatrixForShow[8, 5],
                    GameRoot.Instance.ChipsMatrixForShow[6, 5],
                    GameRoot.Instance.ChipsMatrixForShow[5, 5]
                };
                AdjustChipSortingLayer(popUIId);

                SpriteRenderer iceSprite1 = GameRoot.Instance.ChipsMatrixForShow[6, 5].chipIce.transform.Find("root/sprite1").GetComponent<SpriteRenderer>();
                iceSprite1.sortingLayerID = popUIId;
                // Sorting order 3 keeps the ice above the lifted chip sprites on the same "PopUI"
                // layer. The skip callback puts back "Ice" with order 2.
                iceSprite1.sortingOrder = 3;

                SpriteRenderer iceSprite2 = GameRoot.Instance.ChipsMatrixForShow[5, 5].chipIce.transform.Find("root/sprite1").GetComponent<SpriteRenderer>();
                iceSprite2.sortingLayerID = popUIId;
                iceSprite2.sortingOrder = 3;

                controlButtonCallback = () => {
                    iceSprite1.sortingLayerName = "Ice";
                    iceSprite1.sortingOrder = 2;

                    iceSprite2.sortingLayerName = "Ice";
                    iceSprite2.sortingOrder = 2;
                };

                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[8, 5].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                // A -90 degree turn points the arrow from (8,5) toward (7,5), the opposite of the
                // LockBroken arrow.
                fishNoticeArrow.transform.localRotation = Quaternion.Euler(0, 0, -90);
                break;
            #endregion

            #region BoxBroken
            case FishNoticeType.BoxBroken:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(256, -179, 0);
                rootRT.localPosition = new Vector3(-146, -25, 0);
                selectedIndex = new Vector2Int(5, 8);
                nextIndex = new Vector2Int(5, 7);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[5, 8],
                    GameRoot.Instance.ChipsMatrixForShow[5, 7],
                    GameRoot.Instance.ChipsMatrixForShow[4, 7],
                    GameRoot.Instance.ChipsMatrixForShow[6, 7]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 8].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion
            #region Granite Broken
            case FishNoticeType.GraniteBroken:
                controlButtonText.text = "skip";
                rootRT.localPosition = new Vector3(-255, 187, 0);
                controlButtonRt.localPosition = new Vector3(127,-317);
                selectedIndex = new Vector2Int(4, 5);
                targetButton.gameObject.SetActive(false);
                //ChipsMatrixForShow中
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[4, 5]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[4, 5].transform, false);
                // The arrow is placed as in ChargeLightning, one chip width above (4,5), because
                // this step has no second cell to point toward.
                fishNoticeArrow.transform.localPosition = Vector3.zero + new Vector3(0, Utility.ChipWidthInWorldSpace, 0);
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion
            #region TrashBroken
            case FishNoticeType.TrashBroken:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(103, -167, 0);
                rootRT.localPosition = new Vector3(188, -57, 0);
                selectedIndex = new Vector2Int(4, 6);
                nextIndex = new Vector2Int(3, 6);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[3, 6],
                    GameRoot.Instance.ChipsMatrixForShow[4, 6],
                    GameRoot.Instance.ChipsMatrixForShow[3, 5],
                    GameRoot.Instance.ChipsMatrixForShow[3, 4]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[4, 6].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                fishNoticeArrow.transform.localRotation = Quaternion.Euler(0, 0, -90);
                break;
            #endregion
            #region Coral1

            case FishNoticeType.Coral1:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(134, -352, 0);
                rootRT.localPosition = new Vector3(-158, 203, 0);
                //ChipsMatrixForShow中
                selectedIndex = new Vector2Int(5, 5);
                nextIndex = new Vector2Int(5, 4);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>() {
                    GameRoot.Instance.ChipsMatrixForShow[5, 4],
                    GameRoot.Instance.ChipsMatrixForShow[5, 5],
                    GameRoot.Instance.ChipsMatrixForShow[4, 4],
                    GameRoot.Instance.ChipsMatrixForShow[6, 4]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 5].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion

            #region Haixing

            case FishNoticeType.Haixing:
                controlButtonText.text = "skip";
                controlButtonRt.localPosition = new Vector3(134, -190, 0);
                rootRT.localPosition = new Vector3(-112, -41, 0);
                //ChipsMatrixForShow中
                selectedIndex = new Vector2Int(6, 7);
                nextIndex = new Vector2Int(7, 7);
                targetButton.gameObject.SetActive(false);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[6, 7],
                    GameRoot.Instance.ChipsMatrixForShow[7, 7],
                    GameRoot.Instance.ChipsMatrixForShow[7, 6],
                    GameRoot.Instance.ChipsMatrixForShow[7, 8]
                };
                AdjustChipSortingLayer(popUIId);
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[6, 7].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero;
                fishNoticeArrow.transform.localScale = Vector3.one;
                fishNoticeArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            #endregion


            #region Shuimu

            case FishNoticeType.Shuimu:
                controlButtonText.text = "skip";
                rootRT.localPosition = new Vector3(-130,14,0);
                controlButtonRt.localPosition = new Vector3(450, -153);
                // Row index 0 is used here. The arrow sits one chip width above (5,0), and
                // nextIndex keeps its previous value.
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[5,0]
                };
                AdjustChipSortingLayer(popUIId);

                targetButton.gameObject.SetActive(false);
                nextFishNoticeType = FishNoticeType.None;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 0].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero + new Vector3(0, Utility.ChipWidthInWorldSpace, 0);
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
            #endregion


            #region Coral2

            // This case matches Shuimu in cell, positions and arrow, and only the dialog text
            // differs.
            case FishNoticeType.Coral2:
                controlButtonText.text = "skip";
                rootRT.localPosition = new Vector3(-130, 14, 0);
                controlButtonRt.localPosition = new Vector3(450, -153);
                guidChipList = new List<Chip>()
                {
                    GameRoot.Instance.ChipsMatrixForShow[5,0]
                };
                AdjustChipSortingLayer(popUIId);

                targetButton.gameObject.SetActive(false);
                nextFishNoticeType = FishNoticeType.None;
                fishNoticeArrow = Instantiate(fishNoticeArrowPrefab);
                fishNoticeArrow.transform.SetParent(GameRoot.Instance.ChipsMatrixForShow[5, 0].transform, false);
                fishNoticeArrow.transform.localPosition = Vector3.zero + new Vector3(0, Utility.ChipWidthInWorldSpace, 0);
                fishNoticeArrow.transform.localScale = Vector3.one;
                break;
                #endregion
        }
    }

    /// <summary>
    /// 根据字数调整文本框大小
    /// </summary>
    /// <param name="textLength"></param>
    /// <param name="dialogText"></param>
    private void AdjustDialogSize(int textLength, Text dialogText)
    {
        // The first threshold that the text length fits picks the size. "Click the button to start
        // this level!" has 37 characters, fails the first test at 30, and gets 334 by 180. Over
        // 140 characters no branch runs, so the dialog keeps its previous sizeDelta.
        if (textLength <= 30)
        {
            dialogRt.sizeDelta = new Vector2(320f, 160f);
        }
        else if (textLength <= 60)
        {
            dialogRt.sizeDelta = new Vector2(334f, 180f);
        }
        else if (textLength <= 80)
        {
            dialogRt.sizeDelta = new Vector2(343f, 200f);
        }
        else if (textLength <= 100)
        {
            dialogRt.sizeDelta = new Vector2(420f, 210f);
        }
        else if (textLength <= 120)
        {
            dialogRt.sizeDelta = new Vector2(460f, 235f);
        }
        else if (textLength <= 140)
        {
            dialogRt.sizeDelta = new Vector2(460f, 252f);
        }

    }

    private void OnControlButtonClick()
    {
        // Listeners are removed first so a second click cannot run the callback or Clear again.
        // Init adds them back when a chained step starts.
        controlButton.onClick.RemoveAllListeners();
        controlButtonCallback?.Invoke();
        // For FacebookLogin the notice stays open while the login callback runs. Its button is
        // inert after one click, because its listener is gone.
        if (fishNoticeType != FishNoticeType.FacebookLogin)
        {
            Clear();
        }
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    private void OnTargetButtonClick()
    {
        // Unlike the control button, this always calls Clear after the callback, whatever the
        // notice type.
        targetButton.onClick.RemoveAllListeners();
        targetButtonCallback?.Invoke();
        Clear();
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    /// <summary>
    /// 调整棋子层级
    /// </summary>
    /// <param name="layerId"></param>
    private void AdjustChipSortingLayer(int layerId)
    {
        // Steps without chips leave this null, so Init and Clear can call the method for any type.
        if (guidChipList == null)
        {
            return;
        }
        for (int i = 0; i < guidChipList.Count; i++)
        {
            Chip chip = guidChipList[i];
            // Basic and bomb chips have a single "root/sprite". Expand chips have "root/sprite1"
            // and "root/sprite2". Other categories are left on their current layer.
            switch (chip.category)
            {
                case ChipCategory.ChipBasic:
                case ChipCategory.ChipBomb:
                    SpriteRenderer sp = chip.transform.Find("root/sprite").GetComponent<SpriteRenderer>();
                    sp.sortingLayerID = layerId;
                    break;
                case ChipCategory.ChipExpand:
                    sp = chip.transform.Find("root/sprite1").GetComponent<SpriteRenderer>();
                    sp.sortingLayerID = layerId;
                    sp = chip.transform.Find("root/sprite2").GetComponent<SpriteRenderer>();
                    sp.sortingLayerID = layerId;
                    break;
            }
            
        }
    }

    /// <summary>
    /// 调整宝石盒层级
    /// </summary>
    /// <param name="layerId"></param>
    private void AdjustGemstoneSortingLayer(int layerId)
    {
        if (guidGemBlockList == null)
        {
            return;
        }
        for (int i = 0; i < guidGemBlockList.Count; i++)
        {
            GemBlock gemBlock = guidGemBlockList[i];
            // Each GemBlock is expected to have a "root/sprite1" child with a SpriteRenderer. Only
            // that renderer is moved.
            SpriteRenderer sp = gemBlock.transform.Find("root/sprite1").GetComponent<SpriteRenderer>();
            sp.sortingLayerID = layerId;
        }
    }

    public bool IsSelectedChipRight(Vector2Int index)
    {
        // Vector2Int equality compares both components, so (5,4) and (4,5) are different cells.
        return selectedIndex.Equals(index);
    }
    public bool IsNextChipRight(Vector2Int index)
    {
        return nextIndex.Equals(index);
    }

    /// <summary>
    /// 清理引导界面
    /// </summary>
    public void Clear()
    {
        switch (fishNoticeType)
        {
            case FishNoticeType.Firework:
                // fireworkCanvas was created in Init, so this second toggle destroys it and puts
                // the firework sprites on "FrontUI".
                SetFireworkSortingLayer(frontUIId);
                break;
            case FishNoticeType.Artwork:
                break;
        }
        int chipLayerID = SortingLayer.NameToID("Chip");
        // Every step puts its chips back on "Chip", and its gem blocks on "GemBlock", whichever
        // layer they used before the guide.
        AdjustChipSortingLayer(chipLayerID);

        int gemBlockLayerID = SortingLayer.NameToID("GemBlock");
        AdjustGemstoneSortingLayer(gemBlockLayerID);

        if (collectItemCanvas != null)
        {
            Destroy(collectItemCanvas);
        }
        if (fishNoticeArrow != null)
        {
            Destroy(fishNoticeArrow);
        }

        // While a chain continues, the same object and Instance stay alive. The panel and mask are
        // hidden so the board can be used during the wait.
        if (nextFishNoticeType != FishNoticeType.None)
        {
            rootRT.gameObject.SetActive(false);
            maskImage.enabled = false;
            // Invoke looks the method up by name and waits in scaled game time. Renaming
            // ReCreateGuid silently breaks the chain.
            Invoke("ReCreateGuid", 1f);
        }
        else
        {
            // Instance is cleared before the object is destroyed, so later lookups see null rather
            // than a destroyed object.
            Instance = null;
            Destroy(gameObject);
        }
    }

    private void ReCreateGuid()
    {
        // The panel and mask that Clear hid are turned back on before Init sets them up for the
        // next type.
        rootRT.gameObject.SetActive(true);
        maskImage.enabled = true;
        Init(nextFishNoticeType,null, null,Vector3.zero);
    }

    /// <summary>
    /// 焰火按钮提升层级
    /// </summary>
    private void SetFireworkSortingLayer(int layerId)
    {
        Transform fireWorkButtonTransform = MainGameUIManager.Instance.fireworkRoot;

        // The canvas is always raised to popUIId, whatever layerId is, so the calls must
        // alternate: raise first, then restore. After Destroy, Unity's null check on the field
        // becomes true again, so a later raise adds a new canvas.
        if (fireworkCanvas == null)
        {
            fireworkCanvas = fireWorkButtonTransform.gameObject.AddComponent<Canvas>();
            fireworkCanvas.overrideSorting = true;
            fireworkCanvas.sortingLayerID = popUIId;
        }
        else
        {
            Destroy(fireworkCanvas);
        }

        // The firework sprites go to the given layer: PopUI when raised, FrontUI when Clear puts
        // them back.
        MainGameUIManager.Instance.FireworkGameobject.transform.Find("root/sprite").GetComponent<SpriteRenderer>().sortingLayerID = layerId;
        MainGameUIManager.Instance.FireworkGameobject.transform.Find("root/yinxian").GetComponent<SpriteRenderer>().sortingLayerID = layerId;
    }


    public static void CreateLevelSceneGuid(FishNoticeType type, Action controlButtonClick,Action targetButtonClick = null)
    {
        GameObject prefab = Resources.Load("Prefab/UI/fishnotice") as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        FishNoticeUIManager notice = go.GetComponent<FishNoticeUIManager>();
        // SetParent keeps the world transform by default, so scale and local position are reset
        // right after it.
        notice.transform.SetParent(GameObject.FindWithTag("UIRoot").transform);
        notice.transform.localScale = Vector3.one;
        notice.transform.localPosition = Vector3.zero;
        notice.Init(type, controlButtonClick, targetButtonClick,Vector3.zero);
    }

    /// <summary>
    /// The notice is built under the given parent. position reaches Init as panelPosition, which
    /// only the FacebookLogin case uses.
    /// </summary>
    public static void CreateNotice(Transform parent,FishNoticeType type,Action failCallback, Vector3 position)
    {
        GameObject prefab = Resources.Load("Prefab/UI/fishnotice") as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        FishNoticeUIManager notice = go.GetComponent<FishNoticeUIManager>();
        notice.transform.SetParent(parent);
        notice.transform.localScale = Vector3.one;
        notice.transform.localPosition = Vector3.zero;
        // The control callback first shows a loading mask through MaskUIManager and then asks
        // FacebookManager to log in. The notice stays open because the type is FacebookLogin.
        notice.Init(type, () => {
            GameObject loadingObject = MaskUIManager.CreatMask(parent, false, true);
            FacebookManager.Instance.LoginFB(() => {
                // A successful login loads the start scene. Otherwise the loading mask is
                // destroyed and failCallback runs, so a null failCallback throws here.
                if (FB.IsLoggedIn)
                {
                    SceneLoader.Instance.LoadStartGameScene();
                }
                else
                {
                    Destroy(loadingObject);
                    failCallback();
                }
            });
        } ,null,position);
    }

    public static void CreateMainGameNotice(FishNoticeType type)
    {
        GameObject prefab = Resources.Load("Prefab/UI/fishnotice") as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        FishNoticeUIManager notice = go.GetComponent<FishNoticeUIManager>();
        notice.transform.SetParent(GameObject.FindWithTag("UIRoot").transform);
        notice.transform.localScale = Vector3.one;
        notice.transform.localPosition = Vector3.zero;
        // There is no caller callback, so a button only ends or chains the step unless the chosen
        // case sets its own lambda.
        notice.Init(type, null,null, Vector3.zero);
    }
}

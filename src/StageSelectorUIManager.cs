/*
 * Runs the stage select screen: a horizontally dragged carousel of StageItemUIManager cards, a
 * level, star and XP summary for the focused card, and a Facebook friend list or login prompt.
 * Start builds the cards from LevelInfoWrapper and measures the grid to derive the snap positions.
 * Update routes mouse input: a press records its start and the card under it, and a drag scrolls
 * the list and shifts each card's front image. A release either snaps to a neighbouring card or,
 * after a short drag, snaps back and clicks the pressed card.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StageSelectorUIManager : MonoBehaviour
{
    public static StageSelectorUIManager Instance;
    public RectTransform stageSelectorRt;
    public Transform stageListTransform;
    public GridLayoutGroup stageListGridLayout;
    public StageItemUIManager stageItemPrefab;

    public Text levelRangeText;
    public Text starText;
    public Text xpText;

    public RectTransform friendListRt;
    public StageFriendListItem friendItemPrefab;
    public Button leaderBoardButton;

    public Button facebookButton;
    public Button inviteButton;
    public GameObject fbNologinObject;
    public GameObject fbInviteFriendObject;

    public Transform touchEffectTransform;
    private Vector3 startPosition;
    private Vector3 lastPosition;
    public ParticleSystem touchEffectPartice;

    private int currentStageIndex;
    private int listMoveStepSize;
    private int stageCount;

    private bool canMove = true;

    private static float SpeedFractor = 0.6f;
    private static float StageMoveTime = 0.2f;

    private float startX;
    private float endX;
    private float moveMinGap;
    private float listYAxis;

    private List<StageItemUIManager> stageItemUIList;
    private int selectStageNumber = -1;
    private int stageItemLayerId;
    private int stageFriendLayerId;
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // Sets the application-wide frame rate target to 30.
        Application.targetFrameRate = 30;
        stageItemLayerId = LayerMask.NameToLayer("StageItem");
        stageFriendLayerId = LayerMask.NameToLayer("StageFriend");
        SetStageText(false);
        // The cards must exist before stageCount is read from the child count below.
        InitStageItemList();
        stageSelectorRt.offsetMax = new Vector2(1, 1);
        stageSelectorRt.offsetMin = new Vector2(-1, -1);
        stageCount = stageListTransform.childCount;
        // The snap position for index i is startX − i × step. A cell width of 400 and spacing of
        // 50 give a step of 450, placing index 2 at −200 − 900 = −1100.
        startX = -stageListGridLayout.cellSize.x / 2;
        listMoveStepSize = (int)(stageListGridLayout.cellSize.x + stageListGridLayout.spacing.x);
        endX = -startX - (stageCount - 1) * listMoveStepSize;
        // A drag must exceed a tenth of the screen width to change cards, such as 108 pixels on a
        // 1080-wide screen.
        moveMinGap = Screen.width / 10;
        listYAxis = stageListTransform.localPosition.y;

        leaderBoardButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            TipsUIManagerLeaderboard.CreateLeaderboard();
        });
        // Logged-in players see friends ranked by level. Others get a login button that shows a
        // loading mask, reloads the start game scene on success and removes the mask on failure.
        if (FB.IsLoggedIn)
        {
            InitFriendItemList();
            fbNologinObject.SetActive(false);
        }
        else
        {
            fbNologinObject.SetActive(true);
            facebookButton.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                GameObject loadingObject = MaskUIManager.CreatMask(transform, false, true);
                FacebookManager.Instance.LoginFB(() =>
                {
                    if (FB.IsLoggedIn)
                    {
                        SceneLoader.Instance.LoadStartGameScene();
                    }
                    else
                    {
                        Destroy(loadingObject);
                    }
                });
            });
        }
    }

    private void InitStageItemList()
    {
        stageItemUIList = new List<StageItemUIManager>();
        List<StageItem> siList = LevelInfoWrapper.Instance.StageItemList;
        for (int i = 0; i < siList.Count; i++)
        {
            // One card is created per StageItem, added in list order, so stageItemUIList follows
            // StageItemList order.
            StageItemUIManager siUI = Instantiate(stageItemPrefab);
            siUI.transform.SetParent(stageListTransform);
            siUI.transform.localScale = Vector3.one;
            siUI.transform.localPosition = Vector3.zero;
            stageItemUIList.Add(siUI);
            siUI.AsignValue(siList[i]);
        }
    }

    void Update()
    {
        // Input is ignored while the leaderboard pop-up exists.
        if (TipsUIManagerLeaderboard.Instance != null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            MouseDown();
        }
        else if (canMove && Input.GetMouseButton(0))
        {
            MouseMove();
        }
        else if (canMove && Input.GetMouseButtonUp(0))
        {
            MouseUp();
        }
    }

    private void MouseDown()
    {
        touchEffectTransform.gameObject.SetActive(true);
        Vector3 mousePosition = Input.mousePosition;
        // A depth of 16 places the touch effect that far in front of the main camera.
        mousePosition.z = 16;
        touchEffectTransform.position = Camera.main.ScreenToWorldPoint(mousePosition);
        touchEffectPartice.Play();
        AudioManager.Instance.PlayTone(ToneType.stage_touch);
        startPosition = Input.mousePosition;
        lastPosition = Input.mousePosition;
        canMove = true;
        PointerEventData pe = new PointerEventData(EventSystem.current);
        pe.position = Input.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pe, raycastResults);
        // Only the topmost hit counts, and the card component sits on the hit object's parent.
        if (raycastResults.Count > 0)
        {
            GameObject target = raycastResults[0].gameObject;
            int layer = target.layer;
            if (layer == stageItemLayerId)
            {
                var stageItemUIManager = raycastResults[0].gameObject.transform.parent.GetComponent<StageItemUIManager>();
                // A pressed card shrinks to 90% until the release resets every card's scale.
                stageItemUIManager.transform.localScale = Vector3.one * 0.9f;
                selectStageNumber = stageItemUIManager.StageNumber;
                AudioManager.Instance.PlayTone(ToneType.stage_item_click);
            }
            else if (layer == stageFriendLayerId)
            {
                canMove = false;
            }
        }
    }

    private void MouseMove()
    {
        float dx = Input.mousePosition.x - lastPosition.x;
        // The list moves at 0.6 of the pointer's travel, while each card's front image gets the
        // raw delta.
        stageListTransform.localPosition += new Vector3(dx, 0f, 0f) * SpeedFractor;
        lastPosition = Input.mousePosition;
        for (int i = 0; i < stageItemUIList.Count; i++)
        {
            stageItemUIList[i].FrontMove(dx);
        }
    }

    private void MouseUp()
    {
        // The total drag since the press decides the outcome, not the last frame's step.
        float dx = lastPosition.x - startPosition.x;
        for (int i = 0; i < stageItemUIList.Count; i++)
        {
            stageItemUIList[i].transform.localScale = Vector3.one;
        }
        if (Math.Abs(dx) <= moveMinGap)
        {
            StageListMoveTo(currentStageIndex);
        }
        else
        {
            // A rightward drag goes back one card and a leftward one goes forward, clamped to 0
            // and stageCount − 1. The method then returns without treating the release as a tap.
            if (dx > 0)//right
            {
                currentStageIndex--;
                currentStageIndex = currentStageIndex >= 0 ? currentStageIndex : 0;
            }
            else//left
            {
                currentStageIndex++;
                currentStageIndex = currentStageIndex >= stageCount ? stageCount - 1 : currentStageIndex;
            }
            StageListMoveTo(currentStageIndex, true);
            return;
        }
        // A short drag snaps back, and it counts as a tap only if the release lands on the same
        // card as the press.
        PointerEventData pe = new PointerEventData(EventSystem.current);
        pe.position = Input.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pe, raycastResults);
        if (raycastResults.Count > 0)
        {
            GameObject target = raycastResults[0].gameObject;
            int layer = target.layer;
            if (layer == stageItemLayerId)
            {
                var stageItemUIManager = raycastResults[0].gameObject.transform.parent.GetComponent<StageItemUIManager>();
                int currentStageNumber = stageItemUIManager.StageNumber;
                if (selectStageNumber == currentStageNumber)
                {
                    stageItemUIManager.OnClick();
                }
                else
                {
                    // Releasing on a different card than the one pressed cancels the selection.
                    selectStageNumber = -1;
                }
            }
        }
    }

    private void StageListMoveTo(int index, bool needUpdate = false)
    {
        if (needUpdate)
        {
            AudioManager.Instance.PlayTone(ToneType.PopUpSlide);
        }
        // Only a move that comes from a drag plays sounds and refocuses cards after the tween. The
        // card at index gets focus and refreshes the summary texts.
        stageListTransform.DOLocalMove(new Vector3(startX - index * listMoveStepSize, listYAxis, 0), StageMoveTime).OnComplete(() =>
        {
            if (needUpdate)
            {
                AudioManager.Instance.PlayTone(ToneType.stage_item_stop);
                for (int i = 0; i < stageItemUIList.Count; i++)
                {
                    stageItemUIList[i].BackToPosition(index == i);
                }
            }
        });
    }

    public void SetStageText(bool available, string level = null, string star = null, string xp = null)
    {
        if (available)
        {
            levelRangeText.text = level;
            starText.text = star;
            xpText.text = xp;
        }
        else
        {
            // Placeholders are shown while no focused card has loaded data.
            string defaultText = "...";
            levelRangeText.text = defaultText;
            starText.text = defaultText;
            xpText.text = defaultText;
        }
    }

    private void InitFriendItemList()
    {
        List<Friend> sortList = SortFriend(DataCenter.Instance.FriendDictionary);
        // With one friend or none, the invite panel replaces the list.
        if (sortList.Count <= 1)
        {
            fbInviteFriendObject.SetActive(true);
            inviteButton.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                TipsUIManagerInviteFriend.CreateInviteFriendWithLoading();
            });

            return;
        }
        for (int i = 0; i < sortList.Count; i++)
        {
            StageFriendListItem item = Instantiate(friendItemPrefab);
            item.AsignValue(sortList[i]);
            item.transform.SetParent(friendListRt);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
        }
    }

    private List<Friend> SortFriend(Dictionary<string, Friend> dic)
    {
        // Friends are ordered by highest currentLevelNumber first. List.Sort is unstable, so
        // friends on the same level may come in any order.
        List<Friend> list = new List<Friend>(dic.Values);
        if (dic.Count > 0)
        {
            list.Sort((Friend x, Friend y) =>
            {
                return y.currentLevelNumber.CompareTo(x.currentLevelNumber);
            });
        }
        return list;
    }
}

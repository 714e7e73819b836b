/*
 * Shows one row for each achievement, with progress toward the next grade, stars, level, reward
 * and a claim button. The rows are built once and kept in a static list. OnOutStage moves them
 * under ChengjiuButtonUIManager's transform and hides them before the panel is destroyed, and the
 * next Start reparents and shows them without building them again. Claiming upgrades the
 * achievement, adds diamonds, updates the notice count and the profile, then redraws that row
 * through InitItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class TipsUIManagerAchievements : TipsUIManager
{

    private Achievements achievements;
    private Achievements.AchievementCell[] cellArray;
    private Achievements.AchievementOfUser[] userAchievements;

    public GameObject achievementItemPrefab;

    public Sprite[] achievementSpriteList;

    /// <summary>
    /// Static, so the rows outlive each panel instance. The reuse branch of Start does not call
    /// InitItem, so rows keep whatever state they had when they were last drawn.
    /// </summary>
    private static List<GameObject> achievementsList = new List<GameObject>();

    public static List<GameObject> AchievementsList
    {
        get
        {
            return achievementsList;
        }
    }

    protected override void Start()
    {
        // An empty list means this is the first opening. The rows are built, and InitItem counts
        // the achievements that can be claimed.
        if (achievementsList.Count <= 0)
        {
            achievements = DataCenter.Instance.Achievements;
            // Reloaded before the arrays are read, so the rows reflect the current scores.
            achievements.ReloadUserAchievement();

            cellArray = achievements.AchievementCellArray;
            userAchievements = achievements.UserAchievements;

            Transform rootTransform = transform.Find("scrollrect/list");

            // One row for each id from 0 up to AchievementId.Max minus one, in enum order.
            for (int i = 0; i < (int)Achievements.AchievementId.Max; i++)
            {
                GameObject go = Instantiate<GameObject>(achievementItemPrefab);
                go.transform.SetParent(rootTransform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                InitItem(go.transform, (Achievements.AchievementId)i);
                achievementsList.Add(go);
            }
        }
        else
        {
            Transform rootTransform = transform.Find("scrollrect/list");
            foreach (var go in achievementsList)
            {
                go.SetActive(true);
                go.transform.SetParent(rootTransform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
            }
        }
        // Runs after the rows are in place. It creates the mask and plays the show animation.
        base.Start();
    }

    private void InitItem(Transform itemRoot, Achievements.AchievementId achievementId)
    {
        int userValue = 0;
        int userGrade = 0;
        int nextLimit = 0;
        int reward = 0;
        bool isAchieved = false;

        //get limit and whether archieved
        float progress = 0f;
        // userAchievements is indexed by achievement id, so it needs one entry for each id.
        userValue = userAchievements[(int)achievementId].score;
        userGrade = (int)userAchievements[(int)achievementId].grade;
        if (userGrade < (int)Achievements.AchievementGrade.Max)
        {
            // cellArray is flat, with one block of AchievementGrade.Max cells per achievement. For
            // example, with five grades, achievement 2 at grade 1 reads cell 2*5+1 = 11.
            int pos = (int)achievementId * (int)Achievements.AchievementGrade.Max + userGrade;
            nextLimit = cellArray[pos].limit;
            reward = cellArray[pos].reward;

            if (userValue >= nextLimit)
            {
                // Each time a claimable row is drawn, the notice count goes up by one. The claim
                // handler takes one away.
                isAchieved = true;

                ChengjiuButtonUIManager.Instance.newAchievementCount++;
                ChengjiuButtonUIManager.Instance.RefreshNoticeText();
            }
        }
        else
        {
            // At the top grade the row shows the last cell's limit and reward. isAchieved stays
            // false, so the button is disabled.
            int pos = (int)achievementId * (int)Achievements.AchievementGrade.Max + (int)Achievements.AchievementGrade.Max - 1;
            nextLimit = cellArray[pos].limit;
            reward = cellArray[pos].reward;
        }

        // For example, a score of 30 against a limit of 50 gives a fill of 0.6. A score above the
        // limit gives more than 1.
        progress = (float)userValue / (float)nextLimit;

        //update star 
        Transform starParent = itemRoot.Find("icon/star");

        // Integer division: grades 0 to 2 give case 0, 3 to 5 give case 1, 6 to 8 give case 2, and
        // 9 or more go to default.
        int star = userGrade/3;
        switch (star)
        {
            case 0:
                starParent.gameObject.SetActive(false);
                break;
            case 1:
                starParent.gameObject.SetActive(true);
                starParent.Find("star1").gameObject.SetActive(true);
                starParent.Find("star2").gameObject.SetActive(false);
                starParent.Find("star3").gameObject.SetActive(false);
                break;
            case 2:
                starParent.Find("star1").gameObject.SetActive(true);
                starParent.Find("star2").gameObject.SetActive(true);
                starParent.Find("star3").gameObject.SetActive(false);
                break;
            default:
                starParent.Find("star1").gameObject.SetActive(true);
                starParent.Find("star2").gameObject.SetActive(true);
                starParent.Find("star3").gameObject.SetActive(true);
                break;
        }

        //update text
        Text shuoming1Text = itemRoot.Find("shuoming1").GetComponent<Text>();
        Text shuoming2Text = itemRoot.Find("shuoming2").GetComponent<Text>();
        SetText(achievementId, shuoming1Text, shuoming2Text, nextLimit);


        itemRoot.Find("progressbar/Image").GetComponent<Image>().fillAmount = progress;
        itemRoot.Find("progressbar/Text").GetComponent<Text>().text = userValue + "/" + nextLimit;
        itemRoot.Find("diamond/Text").GetComponent<Text>().text = reward + string.Empty;

        Image iconImage = itemRoot.Find("icon").GetComponent<Image>();

        // The level label is hidden at grade 0.
        if (userGrade > 0)
        {
            itemRoot.Find("icon/Text").gameObject.SetActive(true);
            itemRoot.Find("icon/Text").GetComponent<Text>().text = "lv" + userGrade;
        }
        else
        {
            itemRoot.Find("icon/Text").gameObject.SetActive(false);
        }

        // achievementSpriteList is indexed by achievement id as well.
        iconImage.sprite = achievementSpriteList[(int)achievementId];

        iconImage.SetNativeSize();


        if (isAchieved == false)
        {
            Utility.SetUIDisable(itemRoot.Find("Button").gameObject);
        }
        else
        {
            Button button = itemRoot.Find("Button").GetComponent<Button>();

            // Clearing before adding matters because InitItem redraws the same row after each
            // claim. Without it, listeners from earlier draws would stack up on the button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // Cleared on the press, so the same listener cannot claim again. The InitItem call
                // below adds a new listener only if the next grade is already reached.
                button.onClick.RemoveAllListeners();
                Achievements.UpgradeAchievements(achievementId);
                achievements.ReloadUserAchievement();
                // reward is the value captured for the grade being claimed, not for the next
                // grade.
                DataCenter.Instance.CurrentProfile.SaveDiamondCount(DataCenter.Instance.CurrentProfile.diamondCount + reward);
                DiamondUIManager.Instance.StartIncreaseDiamondCount();

                ChengjiuButtonUIManager.Instance.newAchievementCount--;
                ChengjiuButtonUIManager.Instance.RefreshNoticeText();

                Profile profile = DataCenter.Instance.CurrentProfile;
                profile.achievements++;
                profile.SaveAchievements();

                // Redraws the row with the upgraded grade. This refreshes the limit, progress,
                // stars and button.
                InitItem(itemRoot, achievementId);

                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        }


    }

    /// <summary>
    /// Instantiates the prefab under the object tagged UIRoot at zero scale. showUIAnimation is set
    /// right after Instantiate, which is before Unity calls Start.
    /// </summary>
    public static TipsUIManagerAchievements CreateAchievements(bool showUIAnimation = true)
    {
        GameObject prefab = Resources.Load("Prefab/UI/achievements") as GameObject;
        GameObject go = Instantiate<GameObject>(prefab);
        TipsUIManagerAchievements tipsUIManagerAchievements = go.GetComponent<TipsUIManagerAchievements>();
        tipsUIManagerAchievements.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        tipsUIManagerAchievements.transform.localScale = Vector3.zero;
        tipsUIManagerAchievements.transform.localPosition = Vector3.zero;

        tipsUIManagerAchievements.showUIAnimation = showUIAnimation;

        return tipsUIManagerAchievements;

    }

    /// <summary>
    /// An id with no case here leaves both texts unchanged.
    /// </summary>
    void SetText(Achievements.AchievementId id, Text titleText, Text descriptionText, int limit)
    {
        switch (id)
        {
            case Achievements.AchievementId.ShellCollector:

                descriptionText.text = "collect " + limit + " shells";
                titleText.text = "Shell Collector";
                break;
            case Achievements.AchievementId.DiamondMinner:
                descriptionText.text = "collect " + limit + " diamonds";
                titleText.text = "Diamond Minner";
                break;

            case Achievements.AchievementId.GoldenMinner:
                descriptionText.text = "collect " + limit + " golden coins";
                titleText.text = "Golden Minner";
                break;

            case Achievements.AchievementId.BigWinner:
                descriptionText.text = "pass " + limit + " levels";
                titleText.text = "Big Winner";
                break;

            case Achievements.AchievementId.SuperBomberman:
                descriptionText.text = "explode " + limit + " bombs";
                titleText.text = "Super Bomberman";
                break;

            case Achievements.AchievementId.TheArtist:
                descriptionText.text = "unlock " + limit + " art items";
                titleText.text = "The Artist";
                break;

            case Achievements.AchievementId.OceanAdventurer:
                descriptionText.text = "get through " + limit + " diffrent scenes";
                titleText.text = "Ocean Adventurer";
                break;

            case Achievements.AchievementId.SocialExpert:
                descriptionText.text = "invite " + limit + " friends to the game";
                titleText.text = "Social Expert";
                break;

            case Achievements.AchievementId.Philanthropist:
                descriptionText.text = "send " + limit + " hearts to your friend";
                titleText.text = "Philanthropist";
                break;

            case Achievements.AchievementId.TopPlayer:
                descriptionText.text = "beat your " + limit + " friends";
                titleText.text = "Top Player";
                break;

            case Achievements.AchievementId.SignInEveryDay:
                descriptionText.text = "sign in " + limit + " days";
                titleText.text = "Sign In Every Day";
                break;
        }

    }

    public override void OnOutStage()
    {
        // The rows must be reparented before base.OnOutStage destroys the panel. Otherwise they
        // would be destroyed with it, and the static list would hold destroyed objects.
        foreach (var go in achievementsList)
        {
            go.transform.SetParent(ChengjiuButtonUIManager.Instance.transform);
            go.SetActive(false);
        }
        base.OnOutStage();
    }
}

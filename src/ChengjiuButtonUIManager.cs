/*
 * Shows a count badge for new achievements. The badge is hidden when newAchievementCount is zero
 * or below; otherwise it displays the number. Start first empties the shared
 * TipsUIManagerAchievements.AchievementsList, then does the first refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChengjiuButtonUIManager : MonoBehaviour
{
    public static ChengjiuButtonUIManager Instance;

    public int newAchievementCount = 0;
    public GameObject notice;
    public Text noticeText;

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
        TipsUIManagerAchievements.AchievementsList.Clear();

        RefreshNoticeText();
    }

    public void RefreshNoticeText()
    {
        if (newAchievementCount <= 0)
        {
            notice.SetActive(false);
        }
        else
        {
            notice.SetActive(true);
            noticeText.text = newAchievementCount + string.Empty;
        }
    }
}

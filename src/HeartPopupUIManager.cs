/*
 * Drives the heart popup. Each time it is shown it looks up its buttons, greys out purchase
 * options that cannot apply, paints one heart slot per child of "heartslot" as full, empty or
 * locked, and shows the unlimited-heart countdown when one is running. Three buttons open the
 * heart shop with different item keys and the fourth opens the ask-friends dialog; each closes the
 * popup afterwards. A click or tap anywhere whose top UI hit is not on the "Heart" layer also
 * closes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class HeartPopupUIManager : MonoBehaviour
{
    public Sprite heartFull;
    public Sprite heartVoid;
    public Sprite heartLock;
    /// <summary>
    /// Assigned in OnEnable, which Unity runs before Start, so the listeners in Start find them
    /// set.
    /// </summary>
    GameObject button1;
    GameObject button2;
    GameObject button3;
    GameObject button4;
    /// <summary>
    /// Guards the button-disable check so it runs only on the first OnEnable; later openings keep
    /// whatever was disabled then, even if hearts have changed.
    /// </summary>
    bool buttonDisableSet = false;
    // Use this for initialization
    void Start()
    {
        // Buttons 1 to 3 go through OnButtonClick; button 4 opens the ask-friends dialog directly
        // instead.
        button1.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                OnButtonClick(1);
                gameObject.SetActive(false);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        button2.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                OnButtonClick(2);
                gameObject.SetActive(false);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        button3.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                OnButtonClick(3);
                gameObject.SetActive(false);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

        button4.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                TipsUIManagerAskFriendHelp.CreateAskFriendsForHelp(true);
                gameObject.SetActive(false);
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });
    }

    private void OnEnable()
    {
        button1 = transform.Find("button1").gameObject;
        button2 = transform.Find("button2").gameObject;
        button3 = transform.Find("button3").gameObject;
        button4 = transform.Find("button4").gameObject;

        int currentHeart = DataCenter.Instance.CurrentProfile.CurrentHeart;
        int maxHeart = DataCenter.Instance.CurrentProfile.maxHeart;
        int topHeart = DataCenter.Instance.CurrentProfile.topHeart;

        if (!buttonDisableSet) 
        {
            buttonDisableSet = true;
            // When hearts are full, the two heart purchases and the ask-friends button are
            // disabled. When the heart cap has reached its top value, the cap-raising button 3 is
            // disabled.
            if (currentHeart >= maxHeart)
            {
                Utility.SetUIDisable(button1);
                Utility.SetUIDisable(button2);
                Utility.SetUIDisable(button4);
            }

            if (maxHeart >= topHeart)
            {
                Utility.SetUIDisable(button3);
            }
        }



        Transform heartslot = transform.Find("heartslot");
        // Each slot index falls in exactly one band. For example, with currentHeart 3, maxHeart 5
        // and eight slots, slots 0–2 show full hearts, 3–4 show empty unlocked hearts, and 5–7
        // show empty hearts with the lock overlay.
        for (int i = 0; i < heartslot.childCount; i++)
        {
            GameObject slot = heartslot.GetChild(i).gameObject;
            GameObject slotLock = slot.transform.Find("lock").gameObject;
            if (i < currentHeart)
            {
                Image img = slot.GetComponent<Image>();
                img.sprite = heartFull;
                img.SetNativeSize();

                slotLock.SetActive(false);
            }

            // Slots 0–2 above hide their lock, and locked slots 5–7 show it, so reused slot
            // objects never keep a stale overlay.
            if (i >= currentHeart && i < maxHeart)
            {
                Image img = slot.GetComponent<Image>();
                img.sprite = heartVoid;
                img.SetNativeSize();

                slotLock.SetActive(false);
            }

            if (i >= maxHeart)
            {
                Image img = slot.GetComponent<Image>();
                img.sprite = heartVoid;
                img.SetNativeSize();

                slotLock.SetActive(true);

                Image lockImg = slotLock.GetComponent<Image>();
                lockImg.sprite = heartLock;
                lockImg.SetNativeSize();
            }
        }

        int timeLeft = DataCenter.Instance.CurrentProfile.GetNoLimitedHeartTimeLeft();
        // The panel is made taller to fit the extra text. Hours come from integer division, so
        // 5400 seconds shows as 1 hour and anything under 3600 shows as 0.
        if (timeLeft > 0)
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 200);

            GameObject txtObject = transform.Find("Text").gameObject;
            txtObject.SetActive(true);
            txtObject.GetComponent<Text>().text = "UNLIMITED HEART WILL EXPIRE IN " + timeLeft/3600 + " hours";
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        { 
            // Raycasts the pointer against all UI. The popup closes when nothing is hit or the
            // closest hit is not on the "Heart" layer, so clicks inside the popup keep it open.
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, hits);
            if (hits.Count == 0 || hits[0].gameObject.layer != LayerMask.NameToLayer("Heart"))
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maps button 1 to "heart1", 2 to "heart2" and 3 to "heart5". Any other id does nothing.
    /// </summary>
    public void OnButtonClick(int buttonId)
    {
        switch (buttonId)
        {
            case 1:
                TipsUIManagerShop.CreatShopHeartWithButtonClick("heart1");
                break;

            case 2:
                TipsUIManagerShop.CreatShopHeartWithButtonClick("heart2");
                break;

            case 3:
                TipsUIManagerShop.CreatShopHeartWithButtonClick("heart5");
                break;
        }
    }
}

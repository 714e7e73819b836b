/*
 * Shows the current profile's heart, diamond and coin counts in three Text fields. It fills them
 * in Start and again whenever Refresh is called through the static Instance, which Awake sets and
 * OnDestroy clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopInfoUIManager : MonoBehaviour
{
    public static ShopInfoUIManager Instance;

    public Text heartCountText;
    public Text diamondCountText;
    public Text coinCountText;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        heartCountText.text = DataCenter.Instance.CurrentProfile.CurrentHeart + "";
        diamondCountText.text = DataCenter.Instance.CurrentProfile.diamondCount + "";
        coinCountText.text = DataCenter.Instance.CurrentProfile.goldCount + "";
    }

    public void Refresh()
    {
        heartCountText.text = DataCenter.Instance.CurrentProfile.CurrentHeart + "";
        diamondCountText.text = DataCenter.Instance.CurrentProfile.diamondCount + "";
        coinCountText.text = DataCenter.Instance.CurrentProfile.goldCount + "";

        // A count longer than ten characters, such as 12345678901, switches that label to font
        // size 20.
        if (diamondCountText.text.Length > 10)
        {
            diamondCountText.fontSize = 20;
        }
        if (coinCountText.text.Length > 10)
        {
            coinCountText.fontSize = 20;
        }
    }

}

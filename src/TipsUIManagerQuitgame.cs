/*
 * Keeps at most one quit-game prompt open through a static instance that Awake sets and OnDestroy
 * clears. Confirming the prompt quits the application.
 */
using UnityEngine;

public class TipsUIManagerQuitgame : TipsUIManager
{
    public static TipsUIManagerQuitgame Instance;



    private void Awake()
    {
        Instance = this;
    }



    private void OnDestroy()
    {
        Instance = null;
    }


    public static void CreateQuitGameTips()
    {
        // A prompt is already showing, so no second one is created.
        if (Instance != null)
            return;
        GameObject prefab = Resources.Load("Prefab/UI/tips_quitgame") as GameObject;
        GameObject go = GameObject.Instantiate(prefab);
        TipsUIManagerQuitgame tips = go.GetComponent<TipsUIManagerQuitgame>();
        tips.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        tips.transform.localScale = Vector3.zero;
        tips.transform.localPosition = Vector3.zero;
        tips.okCallback = delegate ()
        {
            Application.Quit();
        };
    }
}

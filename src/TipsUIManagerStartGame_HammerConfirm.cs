/*
 * Loads the hammer confirmation prefab, parents it under the object tagged UIRoot at zero scale
 * and origin, and stores okcallback for the base dialog without returning the instance.
 */
using UnityEngine;

public class TipsUIManagerStartGame_HammerConfirm : TipsUIManager
{
 	public static void CreateTips(System.Action okcallback)
 	{
		GameObject prefab = Resources.Load("Prefab/UI/tips_hammerconfirm") as GameObject;
		GameObject go = Instantiate(prefab);
		TipsUIManagerStartGame_HammerConfirm script = go.GetComponent<TipsUIManagerStartGame_HammerConfirm>();
		script.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
		script.transform.localScale = Vector3.zero;
		script.transform.localPosition = Vector3.zero;
		script.okCallback = okcallback;
 	}
}

/*
 * Shows a timed pop-up describing an artwork, with its XP and coin values. CreateDialog loads the
 * prefab from Resources, then parents and places it. AsignValue then fills the texts, sizes the
 * panel and schedules ClearDialog, which destroys the pop-up six seconds later. Instance is set to
 * each dialog as it wakes, so CreateDialog can skip a request for the id that the newest dialog is
 * already showing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ArtworkDialogUIManager : MonoBehaviour
{
	public static ArtworkDialogUIManager Instance;
	public RectTransform dialogRt;
	public Text artworkDescriptionText;
	public Text xpCountText;
	public Text coinCountText;
	[HideInInspector]
	public int id;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// A newer dialog may have taken Instance meanwhile; it stays tracked.
		if (Instance == this)
		{
			Instance = null;
		}
	}


	public void AsignValue(int pid, string desp, int xpcount, int coincount)
	{
		artworkDescriptionText.text = desp;
		// Panel height grows in steps with text length: 100 characters or fewer gives 150, 120
		// characters gives 180, and 131 or more gives 200.
		if (desp.Length > 130)
		{
			dialogRt.sizeDelta = new Vector2(dialogRt.sizeDelta.x, 200);
		}
		else if (desp.Length > 100)
		{
			dialogRt.sizeDelta = new Vector2(dialogRt.sizeDelta.x, 180);
		}
		else
		{
			dialogRt.sizeDelta = new Vector2(dialogRt.sizeDelta.x, 150);
		}
		xpCountText.text = xpcount + string.Empty;
		coinCountText.text = coincount + string.Empty;
		id = pid;
		Invoke("ClearDialog", 6f);
	}

	private void ClearDialog()
	{
		Destroy(gameObject);
	}

	public static void CreateDialog(int id, Transform parent, Vector3 position, string desp, int xp, int coin)
	{
		if (Instance != null && Instance.id == id)
		{
			return;
		}
		GameObject prefab = Resources.Load("Prefab/UI/tips_artworkdetails") as GameObject;
		GameObject dialog = Instantiate(prefab);
		ArtworkDialogUIManager dialogUiManager = dialog.GetComponent<ArtworkDialogUIManager>();
		dialogUiManager.transform.SetParent(parent);
		dialogUiManager.transform.position = position;
		dialogUiManager.transform.localScale = Vector3.one;
		dialogUiManager.AsignValue(id, desp, xp, coin);
	}
}

/*
 * Tracks progress toward one collection goal and shows it as an image with a counter. AsignValue
 * sets the sprite and the target, and DoCollect raises the count until it reaches that target. The
 * two Show methods switch the counter between a large total-only label and a smaller
 * "current/total" label, each at its own offset.
 */
using UnityEngine;
using UnityEngine.UI;


public class CollectItem : MonoBehaviour
{

	[HideInInspector]
	public int totalCollectCount;
	[HideInInspector]
	public int currentCollectCount;

	private Animator animator;

	public Image imgPic;
	public Text count;
	public bool ChargeFlying = false;

	public RectTransform countRt;

	void Start()
	{
		animator = GetComponent<Animator> ();

	}

	public void AsignValue(Sprite sprite, int total)
	{
		imgPic.sprite = sprite;
		totalCollectCount = total;
		count.text = currentCollectCount + "/" + totalCollectCount;
	}

	/// <summary>
	/// Returns true only on the call that reaches the total. For a total of 3, the calls return
	/// false, false, true, and every later call returns false with the count left at 3. The
	/// animator may be null if Start has not run yet or there is no Animator component.
	/// </summary>
	public bool DoCollect()
	{
		if (currentCollectCount < totalCollectCount) {
			currentCollectCount++;
		} else {
			return false;
		}
		count.text = currentCollectCount + "/" + totalCollectCount;
		ChargeFlying = false;

		if (currentCollectCount >= totalCollectCount) {
			if ( animator != null) {
				animator.Play ("success");
			}
			return true;
		}

		return false;
	}

	public void ShowInStartGameUI() {

		count.fontSize = 35;
		count.text = totalCollectCount + "";
		countRt.localPosition = new Vector3 (0, -47, 0);

	}


	public void ShowInMainGameUI() {

		count.fontSize = 30;
		count.text = currentCollectCount + "/" + totalCollectCount;
		countRt.localPosition = new Vector3 (0, -38, 0);

	}

}

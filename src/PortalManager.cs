/*
 * Starts a portal's entry or exit loop animation at a random normalized time, so portals do not
 * pulse in sync.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PortalManager : MonoBehaviour {

	public void Init (bool IsEntry) {
		Animator animator = this.GetComponent<Animator> ();
		if (IsEntry) {
			animator.Play ("PortalEntryRun", -1, Random.Range(0, 1.0f));
		} else {
			animator.Play ("PortalExistRun", -1, Random.Range(0, 1.0f));
		}
	}
}

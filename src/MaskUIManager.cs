/*
 * Provides a full-screen dimming mask, created from a prefab and placed directly behind an owner
 * panel. Optionally, a press that lands on the mask itself rather than on the panel calls the
 * owner's OnCloseClick. Instance points at the latest mask created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MaskUIManager : MonoBehaviour {

	public static MaskUIManager Instance;
	private bool touchClose = false;
	private TipsUIManager owner = null;

	public Image maskImage;

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		Instance = null;
	}

	public bool TouchClose {
		get { return touchClose; }
		set { touchClose = value; }
	}

	public TipsUIManager Owner {
		get { return owner; }
		set { owner = value; }
	}

	void Update () {
		// Raycasts every UI object under the press; the first result is the front-most, so only
		// presses that hit the mask and not the panel above it close the owner.
		if (touchClose && Input.GetMouseButtonDown (0)) {
			PointerEventData mousePointerEventData = new PointerEventData (EventSystem.current);
			mousePointerEventData.position = Input.mousePosition;

			List<RaycastResult> raycastResultsList = new List<RaycastResult> ();

			EventSystem.current.RaycastAll (mousePointerEventData, raycastResultsList);

			if (raycastResultsList.Count > 0) {
				if (raycastResultsList [0].gameObject.GetInstanceID () == gameObject.GetInstanceID ()) {
					if (owner != null) {
						owner.OnCloseClick ();
					}
				}
			}
		}
	}

	public void SetMaskColor(Color color) {
		maskImage.color = color;
	}


	public static GameObject CreatMask(Transform owner, bool touchClose, bool maskTransparent = false) {
		GameObject prefab = Resources.Load ("Prefab/UI/mask") as GameObject;
		GameObject ins = Instantiate (prefab);
		// Owner stays null when the transform has no TipsUIManager, and then touches never close
		// anything.
		TipsUIManager tipsUIManager = owner.gameObject.GetComponent<TipsUIManager> ();
		MaskUIManager maskUIManager = ins.GetComponent<MaskUIManager>();
		maskUIManager.Owner = tipsUIManager;
		maskUIManager.TouchClose = touchClose;

		RectTransform insRT = ins.GetComponent<RectTransform>();
		// Parented to the object tagged UIRoot; the zeroed offsets stretch the mask to fill that
		// root.
		insRT.SetParent(GameObject.FindGameObjectWithTag ("UIRoot").transform);
		insRT.localScale = Vector3.one;
		insRT.localPosition = Vector3.zero;
		insRT.offsetMax = Vector2.zero;
		insRT.offsetMin = Vector2.zero;

		// Moves the owner to just after the mask in sibling order so it renders above it; this
		// only works when both share a parent.
		owner.SetSiblingIndex (ins.transform.GetSiblingIndex () + 1);

		if (maskTransparent) {
			maskUIManager.GetComponent<Image> ().color = Color.clear;
		}

		return ins;
	}

	/// <summary>
	/// Variant with a chosen parent that never closes on touch; ShowLevelComplete uses it for the
	/// win panel.
	/// </summary>
	public static GameObject CreatMask(Transform owner, Transform parent) {
		GameObject prefab = Resources.Load ("Prefab/UI/mask") as GameObject;
		GameObject ins = Instantiate (prefab);
		TipsUIManager tipsUIManager = owner.gameObject.GetComponent<TipsUIManager> ();
		MaskUIManager maskUIManager = ins.GetComponent<MaskUIManager>();
		maskUIManager.Owner = tipsUIManager;
		maskUIManager.TouchClose = false;

		RectTransform insRT = ins.GetComponent<RectTransform>();
		insRT.SetParent(parent);
		insRT.localScale = Vector3.one;
		insRT.localPosition = Vector3.zero;
		insRT.offsetMax = Vector2.zero;
		insRT.offsetMin = Vector2.zero;

		owner.SetSiblingIndex (ins.transform.GetSiblingIndex () + 1);

		return ins;
	}




}

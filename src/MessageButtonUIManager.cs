/*
 * Shows a badge with the number of entries in DataCenter's message dictionary and hides it at
 * zero; it refreshes at Start and on each later RefreshNoticeText call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageButtonUIManager : MonoBehaviour {

	public static MessageButtonUIManager Instance;

	public GameObject notice;
	public Text noticeText;


	void Awake() {
		Instance = this;
	}

	void Start () {
		RefreshNoticeText ();
	}

	public void RefreshNoticeText() {
		int count = DataCenter.Instance.FbMessageDictionary.Count;
		if (count <= 0) {
			notice.SetActive (false);
		} else {
			notice.SetActive (true);
			noticeText.text = "" + count;
		}
	}

	void OnDestroy() {
		Instance = null;
	}
}

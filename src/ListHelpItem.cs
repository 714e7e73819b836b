/*
 * Shows one friend row with a toggle and a send button. Start finds the parent TipsUIManager and
 * forwards toggle changes and send clicks, with fId, to it. AssignValues fills the row, and if the
 * picture is not loaded yet, LoadPictureForFriend checks DataCenter every three seconds until it
 * appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListHelpItem : MonoBehaviour {

	public Toggle tglBtn;
	public string fId;
	public string picUrl;
	public Text txtName;
	public Image imgPic;
	public Image sendButtonPic;
	public Button send;

	public FacebookManager.RequestType requestType;

	private TipsUIManager parent;

    // Use this for initialization
    void Start () {
		tglBtn.GetComponent<Toggle>().onValueChanged.AddListener(ToggleClicked);

		parent = GetComponentInParent<TipsUIManager>();	

		// The lambda reads fId at click time, so it sends the id set by the latest AssignValues
		// call.
		send.onClick.AddListener(()=>{
				parent.ChildButtonClick(fId);
			});
    }

	void ToggleClicked(bool state){
		parent.ChangeToggleState();
	}

	public void AssignValues(Friend friend, FacebookManager.RequestType type, Sprite buttonImage){
		fId = friend.userid;
		picUrl = friend.picurl;
		txtName.text = friend.name;
		
		if (friend.picture == null){
			Invoke("LoadPictureForFriend", 3.0f);
		}else{
			imgPic.sprite = Sprite.Create (friend.picture, new Rect(0, 0,friend.picture.width, friend.picture.height), new Vector2(0.5f, 0.5f)); 
		}

		this.requestType = type;

		sendButtonPic.sprite = buttonImage;
	}

	public void LoadPictureForFriend(){
		// If fId is not in FriendDictionary, no retry is scheduled and polling ends.
		if (DataCenter.Instance.FriendDictionary.ContainsKey(fId)) {
			Friend person = DataCenter.Instance.FriendDictionary [fId];
			if (person.picture != null) {
				imgPic.sprite = Sprite.Create (person.picture, new Rect (0, 0, person.picture.width, person.picture.height), new Vector2 (0.5f, 0.5f)); 
			} else {
				Invoke("LoadPictureForFriend", 3.0f);
			}
		}
	}

	public void SetObjectState(bool state){
		gameObject.SetActive (state);
	}
}

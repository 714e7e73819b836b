/*
 * Shows one row of an invite list, with a toggle that reports to the parent TipsUIManager.
 * AssignValues has two overloads: invitable friends are keyed by id and take their picture from
 * InvitableFriendDictionary, while friends are keyed by userid and use FriendDictionary. When the
 * picture is missing, the matching loader retries every three seconds until the texture appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemInvite : MonoBehaviour {

	public Toggle tglBtn;
	public string fId;
	public string picUrl;
	public Text txtName;
	public Image imgPic;

	private TipsUIManager parent;

	// Use this for initialization
	void Start () {
		tglBtn.GetComponent<Toggle>().onValueChanged.AddListener(ToggleClicked);

		parent = GetComponentInParent<TipsUIManager>();	
	}
	
	/// <summary>
	/// The toggle's new state is ignored; the parent is only told that something changed.
	/// </summary>
	void ToggleClicked(bool state){
		parent.ChangeToggleState();
	}

	public void AssignValues(InvitableFriend friend){
		fId = friend.id;
		picUrl = friend.picurl;
		txtName.text = friend.name;
		
		if (friend.picture == null){
			Invoke("LoadPictureForInvitableFriend", 3.0f);
		}else{
			imgPic.sprite = Sprite.Create (friend.picture, new Rect(0, 0,friend.picture.width, friend.picture.height), new Vector2(0.5f, 0.5f)); 
		}

	}

	public void AssignValues(Friend friend){
		fId = friend.userid;
		picUrl = friend.picurl;
		txtName.text = friend.name;
		
		if (friend.picture == null){
			Invoke("LoadPictureForFriend", 3.0f);
		}else{
			imgPic.sprite = Sprite.Create (friend.picture, new Rect(0, 0,friend.picture.width, friend.picture.height), new Vector2(0.5f, 0.5f)); 
		}
		
	}

	public void LoadPictureForInvitableFriend(){
		// If fId is absent from the dictionary, no retry is scheduled and the image stays
		// unchanged.
		if (DataCenter.Instance.InvitableFriendDictionary.ContainsKey(fId)) {
			InvitableFriend person = DataCenter.Instance.InvitableFriendDictionary [fId];
			if (person.picture != null) {
				// The sprite covers the whole texture, and pivot (0.5, 0.5) centres it.
				imgPic.sprite = Sprite.Create (person.picture, new Rect (0, 0, person.picture.width, person.picture.height), new Vector2 (0.5f, 0.5f)); 
			} else {
				Invoke("LoadPictureForInvitableFriend", 3.0f);
			}
		}
	}

	public void LoadPictureForFriend(){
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

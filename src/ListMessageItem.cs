/*
 * Shows one received request with the sender's name, picture, message title and an action button.
 * Start forwards toggle changes to the parent TipsUIManager, and on button clicks it sends the
 * request id rid, not the sender id. AssignValues fills the row, takes the picture from
 * FriendDictionary and picks the title from the request type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ListMessageItem : MonoBehaviour {
	public Toggle tglBtn;
	public string fId;
	public string rid;
	public Text txtName;
	public Image imgPic;
	public Image sendButtonPic;
	public Button send;
	public Text txtMessage;

	public FacebookManager.RequestType requestType;

	private TipsUIManager parent;
	
	// Use this for initialization
	void Start () {
		tglBtn.GetComponent<Toggle>().onValueChanged.AddListener(ToggleClicked);
		
		parent = GetComponentInParent<TipsUIManager>();	
		
		send.onClick.AddListener(()=>{
			parent.ChildButtonClick(rid);
		});
	}
	
	void ToggleClicked(bool state){
		parent.ChangeToggleState();
	}

	public void AssignValues(FacebookMessage fbMessage, Sprite buttonImage){
		fId = fbMessage.userid;
		// The send button reports rid, read when clicked, so this value decides which request the
		// parent acts on.
		rid = fbMessage.id; 
		txtName.text = fbMessage.name;

		Dictionary<string,Friend> friendDictionary = DataCenter.Instance.FriendDictionary;

		// A sender missing from FriendDictionary gets no picture and no retry. A known sender
		// without a texture yet is polled every three seconds by LoadPictureForFriend.
		if (friendDictionary.ContainsKey(fbMessage.userid)){
			Texture2D picTexture = friendDictionary[fbMessage.userid].picture;

			if (picTexture == null){
				Invoke("LoadPictureForFriend", 3.0f);
			}else{
				imgPic.sprite = Sprite.Create (picTexture, new Rect(0, 0,picTexture.width, picTexture.height), new Vector2(0.5f, 0.5f)); 
			}
		}
		
		requestType = fbMessage.type;
		
		sendButtonPic.sprite = buttonImage;

		// Request types with no case here leave txtMessage showing its previous text.
		switch (requestType) {
			case FacebookManager.RequestType.AskHeart:
				txtMessage.text = FacebookManager.AskForHeartTitle;
				break;
			case FacebookManager.RequestType.SendHeart:
				txtMessage.text = FacebookManager.SendHeartTitle;
				break;
			case FacebookManager.RequestType.SendCoin:
				txtMessage.text = FacebookManager.SendCoinTitle;
				break;
			case FacebookManager.RequestType.SendDiamond:
				txtMessage.text = FacebookManager.SendDiamondTitle;
				break;
		}
	}

	public void SetObjectState(bool state){
		gameObject.SetActive (state);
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

}

using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ListTopPlayerItem : MonoBehaviour {

	public Text txtName;
	public Image imgPic;
	public Text score;
	public string picurl;

	/// <summary>
	/// A given texture is used directly; otherwise the picture is downloaded from url.
	/// </summary>
	public void AsignValue(string pname, string pscore, string url, Texture2D texture){
		txtName.text = pname;
		score.text = pscore;
		picurl = url;
		if (texture != null) {
			imgPic.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f)); 
		} else {
			StartCoroutine(LoadFPicture(url));
		}
	}

	IEnumerator LoadFPicture(string url){
		WWW www = new WWW (url);
		yield return www;
		// The sprite is set only when the download succeeded; on failure the image stays as it
		// was. The texture is read once, as each read makes a new one.
		Texture2D texture = string.IsNullOrEmpty (www.error) == true ? www.texture : null;
		www.Dispose ();
		if (texture != null) {
			imgPic.sprite = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)); 
		}
	}

}

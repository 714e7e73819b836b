/*
 * Holds one leaderboard row's UI references and values, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListLeaderboarItem : MonoBehaviour {
	public string userid;
	public Text range;
	public Text txtName;
	public Image imgPic;
	public Text score;
	public string picurl;
	public Texture2D texture;

}

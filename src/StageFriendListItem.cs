/*
 * Fills a friend row with the friend's level number and profile picture. While the picture has not
 * loaded yet, it retries every three seconds through Invoke until the picture appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageFriendListItem : MonoBehaviour {

	public Image imgPic;
	public Text rankText;

	public int levelNumber;

    Friend friend;

    public void AsignValue(Friend fd)
	{
        friend = fd;

		levelNumber = fd.currentLevelNumber;
        rankText.text = levelNumber + "";
		if (fd.picture != null) {
			// Builds a sprite that covers the whole texture, with a centred pivot.
			imgPic.sprite = Sprite.Create(fd.picture, new Rect(0, 0, fd.picture.width, fd.picture.height), new Vector2(0.5f, 0.5f));
		} else {
            Invoke("ReloadImage", 3.0f);
        }

    }

	void SetTextSize(RectTransform rt)
	{


	}

	void ReloadImage()
	{
		if (friend.picture != null)
		{
			imgPic.sprite = Sprite.Create(friend.picture, new Rect(0, 0, friend.picture.width, friend.picture.height), new Vector2(0.5f, 0.5f));
		}
		else
		{
			Invoke("ReloadImage", 3.0f);
		}
	}
}

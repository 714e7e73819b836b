/*
 * Shows a player's head picture on a fish and opens that player's profile when clicked. A texture
 * passed to AsginValue is used at once. Without one, LoadFishUserPicture checks the friend's
 * picture every 3 seconds until it is present, and stops if there is no friend.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishHeadPicUIManager : MonoBehaviour
{
    Profile userProfile;
    Friend friendProfile; 
    public Image headPicImg;

    public void AsginValue(Profile profile, Friend friend, Texture2D texture)
    {
        userProfile = profile;
        friendProfile = friend; 

        // 设置图片
        if (texture != null)
        {
            // The sprite covers the whole texture, with its pivot at the center.
            headPicImg.sprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));
        }
        else
        {
            Invoke("LoadFishUserPicture", 3f);
        }
    }

        

    public void onClick()
    {
        TipsUIManagerProfile.CreateProfile(userProfile, friendProfile, true);
    }
    private void LoadFishUserPicture()
    {
        if (friendProfile != null)
        {
            if (friendProfile.picture != null)
            {
                headPicImg.sprite = Sprite.Create(friendProfile.picture,
                    new Rect(0, 0, friendProfile.picture.width, friendProfile.picture.height),
                    new Vector2(0.5f, 0.5f));
            }
            else
            {
                Invoke("LoadFishUserPicture", 3f);
            }
        }
    }
}

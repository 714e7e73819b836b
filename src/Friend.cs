using UnityEngine;
using Facebook.Unity;

/// <summary>
/// A friend entry. The heart flags are computed when it is built from stored request ids.
/// </summary>
public class Friend
{

    public string userid;
    public string name;

    public string picurl;

    public Texture2D picture;
    public int currentHeart = 0;
    public int maxHeart;
    public int fish=0;
    public int currentLevelNumber=0;
    public int stars=0;
    public int xp=0;
    public int achievements=0;
    public int goldCount=0;
    public int diamondCount=0;

    /*--
     * canSendHeart & canAskHeart represent the value of if can this friend send heart or asking heart.
     * when this friend sends heart/asking heart, this value will be set as 'false'.
     * According to the project doc, these two values' reset condition as below,
     * `A user can only create one invitation for everyone per 24hours
       He can wait until the request expires and send it again or alternatively he can delete his own request first`
     * 
     * ----*/
    public bool canSendHeart = false;
    public bool canAskHeart = false;

    public static string SendHeartKey = "/sendheartrequest";
    public static string AskHeartKey = "/askheartrequest";

    public Friend()
    {

    }

    public Friend(string pUserid,string pName,string pPicurl)
    {
        this.userid = pUserid;
        this.name = pName;
        this.picurl = pPicurl;

        // The stored value is a pending request id saved by SetSendHeartRequestId. With no stored
        // id, sending is allowed at once.
        string hkey = this.userid + SendHeartKey;

        if (PlayerPrefs.HasKey(hkey))
        {
            string requestId = PlayerPrefs.GetString(hkey);

            // When not logged in, canSendHeart stays false while a request id is stored.
            if (FB.IsLoggedIn)
            {
                // The callback runs later, so the flag stays false until the request is checked.
                // If fetching the request fails, the request is treated as gone: the flag is set
                // true and the stored id removed.
                FB.API(requestId, HttpMethod.GET, delegate(IGraphResult result)
                {
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        this.canSendHeart = false;
                    }
                    else
                    {
                        this.canSendHeart = true;
                        PlayerPrefs.DeleteKey(hkey);
                    }
                }, null);
            }

        }
        else
        {
            this.canSendHeart = true;
        }



        // Ask uses its own key and the same check as send, so the two flags are independent.
        string hkeyask = this.userid + AskHeartKey;

        if (PlayerPrefs.HasKey(hkeyask))
        {
            string requestId = PlayerPrefs.GetString(hkeyask);

            if (FB.IsLoggedIn)
            {
                FB.API(requestId, HttpMethod.GET, delegate (IGraphResult result)
                {
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        this.canAskHeart = false;
                    }
                    else
                    {
                        this.canAskHeart = true;
                        PlayerPrefs.DeleteKey(hkeyask);
                    }
                }, null);
            }

        }
        else
        {
            this.canAskHeart = true;
        }
    }

    public void CopyUserScore(FriendCollection.FriendModel pFriend)
    {
        this.currentHeart = pFriend.currentHeart;
        this.maxHeart = pFriend.maxHeart;
        this.fish = pFriend.fish;
        this.currentLevelNumber = pFriend.currentLevelNumber;
        this.stars = pFriend.stars;
        this.xp = pFriend.xp;
        this.achievements = pFriend.achievements;
        this.goldCount = pFriend.goldCount;
        this.diamondCount = pFriend.diamondCount;
    }

    /// <summary>
    /// Stores the request id so a new Friend for this user will block sending until that request no
    /// longer resolves.
    /// </summary>
    public void SetSendHeartRequestId(string rid)
    {
        string hkey = this.userid + SendHeartKey;
        PlayerPrefs.SetString(hkey, rid);
        this.canSendHeart = false;
    }

    public void SetAskHeartRequestId(string rid)
    {
        string hkey = this.userid + AskHeartKey;
        PlayerPrefs.SetString(hkey, rid);
        this.canAskHeart = false;
    }

}

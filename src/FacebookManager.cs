/*
 * Wraps the Facebook Unity SDK for the game: initialization, login and logout, Graph queries for
 * the player, friends and pending app requests, and sending and deleting app requests. Parsed
 * results go into DataCenter's shared dictionaries. Callers learn of completion through the init
 * and login callbacks stored in fields, or through delegates passed with each call. InitFB must
 * run before the login and Graph calls. LoadFriends and LoadInvitableFriends start coroutines that
 * fill in profile pictures after the Graph callback has returned. Outgoing requests carry their
 * RequestType as a number in the request data, and FetchFriendMessage decodes it back when
 * requests are read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// One incoming app request as read by FetchFriendMessage: the request id, the sender's name and
/// id, and the RequestType decoded from the request's data field.
/// </summary>
public class FacebookMessage{
    public string id;
    public string name;
    public string userid;
    public FacebookManager.RequestType type;
    public FacebookMessage(string rid,string uname,string uid,FacebookManager.RequestType rtype)
    {
        id = rid;
        name = uname;
        userid = uid;
        type = rtype;
    }
}
public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Each member's numeric value is what SendAppRequest writes into the request data and what
    /// FetchFriendMessage casts back, so reordering members changes how requests already sent are
    /// read.
    /// </summary>
    public enum RequestType { AskHeart, SendHeart, SendCoin, SendDiamond, Invite }
    private static string InviteMessage = "Let's start the journey of the most mysterious ocean!";
    private static string InviteTitle = "Super Awesome Match 3 Game";
    public static string SendHeartTitle = "Send you one heart!";
    public static string AskForHeartTitle = "Ask for one heart!";
    public static string SendHeartMessage = "Give you one heart my friend!";
    public static string AskForHeartMessage = "Send me one heart my friend!";
    public static string SendCoinTitle = "Give you 500 coins!";
    public static string AskForCoinTitle = "Ask for 500 cions!";
    public static string SendCoinMessage = "Give you 500 coins my friend!";
    public static string AskForCoinMessage = "Send me 500 coins my friend!";
    public static string SendDiamondTitle = "Give you 20 diamonds!";
    public static string AskForDiamondTitle = "Ask for 20 diamonds!";
    public static string SendDiamondMessage = "Give you 20 diamonds my friend!";
    public static string AskForDiamondMessage = "Send me 20 diamonds my friend!";

    /// <summary>
    /// Set in Awake; the Graph callbacks also start their picture coroutines through it.
    /// </summary>
    public static FacebookManager Instance;

    /// <summary>
    /// Read permissions requested by LoginFB when the player is not yet logged in.
    /// </summary>
    private List<string> readPermission = new List<string>() { 
        "public_profile",
        "user_friends",
        "user_games_activity"
    };

    /// <summary>
    /// Graph API paths passed to FB.API; the picture fields ask for friend pictures 256 pixels high
    /// and a player picture 512 pixels high.
    /// </summary>
    private string getInvitableFriendsUrl = "me/invitable_friends?limit=150";
    private string getFriendsUrl = "me/friends?fields=id,name,picture.height(256)";
    private string getUserProfileUrl = "me?fields=id,name,picture.height(512)";
    private string getAllMessageUrl = "me/apprequests";

    /// <summary>
    /// PlayerPrefs key whose presence marks that a Facebook login has already been seen on this
    /// device; LoginCallback checks only whether it exists.
    /// </summary>
    private string fbFirstLoginKey = "fb/firstlogin";
    private bool isFBFirstLogin;
    public bool IsFBFirstLogin
    {
        get
        {
            return isFBFirstLogin;
        }
        // Any assignment writes the key whatever the value, so LoginCallback stops flagging later
        // logins as first ones.
        set
        {
            PlayerPrefs.SetInt(fbFirstLoginKey, 0);
            isFBFirstLogin = value;
        }
    }

    public Sprite sendHeart;
    public Sprite recieveHeart;
    public Sprite sendCoin;
    public Sprite recieveCoin;
    public Sprite sendDiamond;
    public Sprite recieveDiamond;
    public Texture2D defaultProfilePicture;

    private System.Action loginResultCallback;
    public System.Action LoginResultCallback
    {
        get
        {
            return loginResultCallback;
        }
        set
        {
            loginResultCallback = value;
        }
    }

    private System.Action initResultCallback;
    public System.Action InitResultCallback
    {
        get
        {
            return initResultCallback;
        }
        set
        {
            initResultCallback = value;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Stores the callback in the field that InitCallback reads. When the SDK is already
    /// initialized it skips FB.Init, logs an app activation and runs the callback at once;
    /// otherwise the callback runs when FB.Init finishes.
    /// </summary>
    public void InitFB(System.Action callback)
    {
        initResultCallback = callback;
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, onHideUnity);
        }
        else
        {
            FB.ActivateApp();
            InitCallback();
        }
    }
    /// <summary>
    /// Besides the SDK logout, it deletes the stored guest login id and returns to the start scene.
    /// </summary>
    public void LogoutFB()
    {
        FB.LogOut();
        PlayerPrefs.DeleteKey(StartGameLoadingUIManager.GuestLoginId);
        SceneLoader.Instance.LoadStartGameScene();
    }

    private void InitCallback()
    { 
        if (initResultCallback != null)
        {
            initResultCallback();
        }
    }

    /// <summary>
    /// Passed to FB.Init as the handler for when the SDK hides or shows Unity; a timeScale of 0
    /// freezes time-driven game logic while a Facebook view covers the game.
    /// </summary>
    private void onHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// When already logged in, the callback runs synchronously and LoginCallback is skipped, so
    /// isFBFirstLogin is not updated on that path. Otherwise the SDK login dialog opens, and
    /// LoginCallback runs on its result.
    /// </summary>
    public void LoginFB(System.Action callback){
        loginResultCallback = callback;
        if (FB.IsLoggedIn)
        {
            if (loginResultCallback != null)
            {
                loginResultCallback();
            }
        }
        else
        {
            FB.ActivateApp();
            FB.LogInWithReadPermissions(readPermission, LoginCallback);
        }
    }

    /// <summary>
    /// The callback runs whatever the result, including cancellation or error; the first-login flag
    /// is only set when a callback was supplied and the login succeeded, before the callback runs,
    /// so that it can read the flag.
    /// </summary>
    private void LoginCallback(ILoginResult result)
    {
        if (loginResultCallback != null)
        {
            if (FB.IsLoggedIn && !PlayerPrefs.HasKey(fbFirstLoginKey))
            {
                isFBFirstLogin = true;
            }
            loginResultCallback();
        }
    }

    public bool IsFBLogin()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// The raw Graph result goes straight to the caller, holding the player's id, name and a
    /// picture 512 pixels high.
    /// </summary>
    public void GetUserProfile(FacebookDelegate<IGraphResult> callback)
    {
        FB.API(getUserProfileUrl, HttpMethod.GET, callback);
    }

    /// <summary>
    /// On success each friend is added to DataCenter.FriendDictionary, and callback(true) runs
    /// before any picture download finishes. On an error or a cancel, only callback(false) runs.
    /// </summary>
    public void LoadFriends(System.Action<bool> callback)
    {
        FB.API(getFriendsUrl, HttpMethod.GET,
       (IGraphResult result) =>
       {
           if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
           {
               Dictionary<string, Friend> friendDictionary = DataCenter.Instance.FriendDictionary;
               // The SDK parses the JSON so that each entry of "data" is a Dictionary<string,
               // object> for one friend.
               List<object> data = result.ResultDictionary["data"] as List<object>;
               for (int i = 0; i < data.Count; i++)
               {
                   string fid = System.Convert.ToString(((Dictionary<string, object>)data[i])["id"]);
                   string name = System.Convert.ToString(((Dictionary<string, object>)data[i])["name"]);

                   Dictionary<string, object> dict = ((Dictionary<string, object>)data[i])["picture"] as Dictionary<string, object>;
                   string url = Utility.DeserializePictureURLObject(dict);

                   // Dictionary.Add throws on an id that is already present, so the friend
                   // dictionary is expected not to hold these friends yet.
                   friendDictionary.Add(fid, new Friend(fid, name,url));
                   // Downloads the picture when DataCenter reports that it needs a fresh download
                   // for this url; otherwise it reuses the cached picture. The download coroutine
                   // saves what it fetches to that cache.
                   if (DataCenter.Instance.NeedReDownloadPicture(fid, url))
                   {
                       StartCoroutine(Instance.LoadFPicRoutineForHelp(fid, url));
                   }
                   else
                   {
                       friendDictionary[fid].picture = DataCenter.Instance.GetProfilePicture(fid);
                   }
               }
               callback(true);
           }
           else
           {
               callback(false);
           }
       });
    }

    /// <summary>
    /// Fills DataCenter.InvitableFriendDictionary with up to 150 invitable friends and starts one
    /// picture download per friend; no completion callback is offered.
    /// </summary>
    public void LoadInvitableFriends()
    {
        Dictionary<string, InvitableFriend> invitableFriendDictinary = DataCenter.Instance.InvitableFriendDictionary;
        FB.API(getInvitableFriendsUrl, HttpMethod.GET,
        (IGraphResult result) =>
        {
            List<object> data = result.ResultDictionary["data"] as List<object>;
            for (int i = 0; i < data.Count; i++)
            {
                string fid = System.Convert.ToString(((Dictionary<string, object>)data[i])["id"]);
                string name = System.Convert.ToString(((Dictionary<string, object>)data[i])["name"]);

                Dictionary<string, object> dict = ((Dictionary<string, object>)data[i])["picture"] as Dictionary<string, object>;
                string url = Utility.DeserializePictureURLObject(dict);

                invitableFriendDictinary.Add(fid, new InvitableFriend(fid, name,url));
                StartCoroutine(Instance.LoadFPicRoutineForInvite(fid, url));
            }
        });
    }

    /// <summary>
    /// Does nothing when not logged in. A failed or cancelled query adds nothing and reports
    /// nothing.
    /// </summary>
    public void LoadAllMessage()
    {
        if (FB.IsLoggedIn)
        {
            FB.API(getAllMessageUrl, HttpMethod.GET,
            (IGraphResult result) =>
            {
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    FetchFriendMessage(result);
                }
            });
        }
    }

    /// <summary>
    /// The texture is stored only if the download succeeded and the friend is still in the
    /// dictionary when it finishes.
    /// </summary>
    public IEnumerator LoadFPicRoutineForInvite(string userid, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error) && www.texture != null && DataCenter.Instance.InvitableFriendDictionary.ContainsKey(userid))
        {
            DataCenter.Instance.InvitableFriendDictionary[userid].picture = www.texture;
        }
    }

    /// <summary>
    /// This indexes FriendDictionary directly, so the friend must still be present when the
    /// download ends. On success the texture is also handed with its url to SaveProfilePicture, the
    /// cache that LoadFriends reads.
    /// </summary>
    public IEnumerator LoadFPicRoutineForHelp(string userid, string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            DataCenter.Instance.FriendDictionary[userid].picture = www.texture;
            DataCenter.Instance.SaveProfilePicture(userid, www.texture, url);
        }
    }

    /// <summary>
    /// Request ids already in FbMessageDictionary are skipped, so repeated LoadAllMessage calls add
    /// only new requests. The request's data string is converted to an int and cast to RequestType,
    /// which reverses what SendAppRequest writes.
    /// </summary>
    void FetchFriendMessage(IGraphResult messageResult)
    {
        Dictionary<string, FacebookMessage> messageDictionary = DataCenter.Instance.FbMessageDictionary;
        List<object> data = messageResult.ResultDictionary["data"] as List<object>;
        for (int i = 0; i < data.Count; i++)
        {
            string rid = System.Convert.ToString(((Dictionary<string, object>)data[i])["id"]);
            if (messageDictionary.ContainsKey(rid)) continue;

            Dictionary<string, object> fromIdAndName = ((Dictionary<string, object>)data[i])["from"] as Dictionary<string, object>;
            string name = fromIdAndName["name"] as string;

            string userid = fromIdAndName["id"] as string;

            RequestType type = (RequestType)System.Convert.ToInt32(((Dictionary<string, object>)data[i])["data"]);
            messageDictionary.Add(rid,new FacebookMessage(rid,name,userid,type));
        }
    }

    /// <summary>
    /// Opens up to dialogCount request dialogs in a chain, each addressed to at most 50 recipients
    /// taken from the front of lstToSend, and it shrinks that list as it goes. For example, 120 ids
    /// and a dialogCount of 3 give dialogs of 50, 50 and 20. resultCallback sees every dialog's
    /// result. callback(true) runs after the last dialog succeeds, and callback(false) runs as soon
    /// as one dialog fails or is cancelled, which ends the chain. A dialogCount of zero or less
    /// does nothing.
    /// </summary>
    public void SendAppRequest(List<string> lstToSend, int dialogCount, RequestType type, FacebookDelegate<IAppRequestResult> resultCallback, System.Action<bool> callback)
    {
        if (dialogCount > 0)
        {
            // A null entry in the list leaves its slot in the array null.
            string[] to = lstToSend.Count >= 50 ? new string[50] : new string[lstToSend.Count];
            for (int i = 0; i < to.Length; ++i)
            {
                try
                {
                    if (lstToSend[i] != null)
                    {
                        to[i] = lstToSend[i];
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
            // Removing these ids now makes the recursive call for the next dialog start at the
            // first id not yet sent.
            lstToSend.RemoveRange(0, to.Length);
            string message = string.Empty;
            string title = string.Empty;
            switch (type)
            {
                case RequestType.SendHeart:
                    message = SendHeartMessage;
                    title = SendHeartTitle;
                    break;
                case RequestType.SendCoin:
                    message = SendCoinMessage;
                    title = SendCoinTitle;
                    break;
                case RequestType.SendDiamond:
                    message = SendDiamondMessage;
                    title = SendDiamondTitle;
                    break;
                case RequestType.AskHeart:
                    message = AskForHeartMessage;
                    title = AskForHeartTitle;
                    break;
                case RequestType.Invite:
                    message = InviteMessage;
                    title = InviteTitle;
                    break;
            }
            // The request data is the type's number as a string, which FetchFriendMessage parses
            // back on the receiving side.
            FB.AppRequest(message: message,
                to: to,
                data: (int)type + "",
                title: title,
                callback: (IAppRequestResult result) =>
                {
                    resultCallback(result);
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        // dialogCount is the captured parameter, so the decremented value reaches
                        // the next dialog only as the argument of the recursive call.
                        --dialogCount;
                        if (dialogCount > 0)
                        {
                            SendAppRequest(lstToSend, dialogCount, type, resultCallback, callback);
                        }
                        else if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(false);
                    }
                });
        }
    }

    /// <summary>
    /// rid is used as the Graph path, so passing a request id such as a key of FbMessageDictionary
    /// deletes that request. The result goes to resultCallback unchanged.
    /// </summary>
    public void SendDeleteRequest(string rid, FacebookDelegate<IGraphResult> resultCallback)
    {
        FB.API(rid, HttpMethod.DELETE,
        (IGraphResult result) =>
        {
            resultCallback(result);
        });
    }
}

/*
 * Holds an invitable friend's id, name and picture URL, plus a texture for the picture.
 */
using UnityEngine;

public class InvitableFriend
{
    public string id;
    public string name;
    public string picurl;

    public Texture2D picture;

    public InvitableFriend(string uid,string uname,string url){
        this.id=uid;
        this.name=uname;
        this.picurl=url;
    }
}

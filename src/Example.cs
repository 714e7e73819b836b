/*
 * Starts the Umeng analytics session with an app key and channel and turns on its logging, then
 * draws two buttons that report a level start or finish under the same level name.
 */
using UnityEngine; 

public class Example : MonoBehaviour
{
    void Start () 
    
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("app key", "App Store");
        Umeng.Analytics.SetLogEnabled(true);
    }
    
    void OnGUI ()
    {
        if (GUI.Button (new Rect (150,100,500,100), "StartLevel"))
        {
            Umeng.GA.StartLevel("your level name");
        }
        
        if (GUI.Button (new Rect (150,300,500,100), "FinishLevel"))
        {
            Umeng.GA.FinishLevel("your level name"); 
        }
    }
}

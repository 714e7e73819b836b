/*
 * Plays the hammer sound when HammerHit is called; it keeps no state.
 */
using UnityEngine;

public class HammerManager : MonoBehaviour
{
    public void HammerHit()
    {
        AudioManager.Instance.PlayTone(ToneType.daoju_hammer);
    }
}

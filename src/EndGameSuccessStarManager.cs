/*
 * Plays one of three star tones through AudioManager, with one argument-free public method per
 * tone.
 */
using UnityEngine;

public class EndGameSuccessStarManager : MonoBehaviour
{
    public void StarSound1()
    {
        AudioManager.Instance.PlayTone(ToneType.ui_star1);
    }
    public void StarSound2()
    {
		AudioManager.Instance.PlayTone(ToneType.ui_star2);
    }
    public void StarSound3()
    {
		AudioManager.Instance.PlayTone(ToneType.ui_star3);
    }
}

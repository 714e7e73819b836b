/*
 * Intermediate loading screen. LoadScene stores the target name in a static field and opens
 * "SwitchScene", whose Start requests the target scene and shows a random tip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class SwitchSceneUIManager : MonoBehaviour {
	public static string targetSceneName;
	public Text loadingText;

	readonly string[] tips = {
		"Chose the best move to complete your target faster.",
		"The bomb will help you to complete your target faster.",
		"Prop preparation before the game help you clear the stage.",
		"Interact with friend on Facebook to get more hearts.",
		"Check your game scores and bonuses you have won in the Menu.",
		"Lightning device can help you to go through some difficult parts.",
		"Clear the Ink before it spread.",
		"Every Ocean Sprite has it's own stories.",
        "You may purchase more hearts with the coin you earn.",
        "Click the play button to quick start the game.",
        "Click the shell to play the passed stage again.",
        "Click the bubble above Ocean Sprite to check it's information.",
        "Lightening is easier to get when more bombs explode at the same time.",
        "You may see where your friends are located in underwater world.",
        "Get more stars and bonues by less moves or time useage.",
        "loading...",
		"loading..."
	};

	// Use this for initialization
	void Start () {
		// A non-additive LoadScene replaces this scene once loading completes in a later frame, so
		// the tip set below stays visible only until then.
		SceneManager.LoadScene (targetSceneName);

		// The int overload of Random.Range excludes its maximum, so any index from 0 to
		// tips.Length - 1 can be picked. The two "loading..." entries make that text twice as
		// likely as any single tip.
		loadingText.text = tips [Random.Range (0, tips.Length)];
	}
	
	/// <summary>
	/// The static field carries the name across the scene change, so it must be set before
	/// "SwitchScene" starts.
	/// </summary>
	public static void LoadScene(string name){
		targetSceneName = name;
		SceneManager.LoadScene ("SwitchScene");
	}
}

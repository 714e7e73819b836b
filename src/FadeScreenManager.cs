/*
 * Draws a full-screen black overlay with immediate-mode GUI, whose alpha moves from 1 to 0 for a
 * fade in or from 0 to 1 for a fade out over one second. It then runs a callback once.
 * CreateFadeIn and CreateFadeOut attach a fresh component to the main camera. The fade-in removes
 * itself after its callback, while the fade-out stays and keeps the screen black.
 */
using UnityEngine;
using System;

public class FadeScreenManager : MonoBehaviour
{
    public static FadeScreenManager Instance;
    void Awake()
    {
        Instance = this;
    }
    void OnDestroy()
    {
        Instance = null;
    }

    public void InitFadeIn()
    {
        startAlpha = 1.0f;
        endAlpha = 0.0f;
        fadeType = FadeEffect.FadeIn;
    }

    public void InitFadeOut()
    {
        startAlpha = 0.0f;
        endAlpha = 1.0f;
        fadeType = FadeEffect.FadeOut;
    }

    private float startAlpha = 0.0f;
    private float endAlpha = 0.0f;
    private float currentAlpha = 0.0f;
    public System.Action doneCallback;
    private bool isDone;
    private float lerpTime;
    /// <summary>
    /// -1 matches no frame, so the first OnGUI call always adds time.
    /// </summary>
    private int lerpFrame = -1;
    void OnGUI()
    {
        // lerpTime is not scaled, so every fade takes one second; Lerp clamps once lerpTime passes
        // 1. OnGUI can run several times per frame, so the time is added once a frame.
        if (lerpFrame != Time.frameCount)
        {
            lerpFrame = Time.frameCount;
            lerpTime += Time.deltaTime;
        }
        currentAlpha = Mathf.Lerp(startAlpha, endAlpha, lerpTime);

        GUIDrawRect(new Rect(0, 0, Screen.width, Screen.height), new Color(0, 0, 0, currentAlpha));


        switch (fadeType)
        {
            case FadeEffect.FadeIn:
                // Lerp clamps, so alpha reaches endAlpha exactly after one second, and isDone
                // limits the callback to a single call.
                if (!isDone && currentAlpha <= endAlpha)
                {
                    if (doneCallback != null)
                    {
                        isDone = true;
                        doneCallback();
                    }
                }
                break;
            case FadeEffect.FadeOut:
                if (!isDone && currentAlpha >= endAlpha)
                {
                    if (doneCallback != null)
                    {
                        isDone = true;
                        doneCallback();
                    }
                }
                break;
        }
    }

    private FadeEffect fadeType;

    /// <summary>
    /// One shared 1x1 texture and style serve every rectangle. The texture's single pixel is
    /// rewritten and re-uploaded with Apply on each call, which lets one texture draw any color.
    /// </summary>
    private static Texture2D _staticRectTexture;
    private static GUIStyle _staticRectStyle;


    // Note that this function is only meant to be called from OnGUI() functions.
    public static void GUIDrawRect(Rect position, Color color)
    {
        if (_staticRectTexture == null)
        {
            _staticRectTexture = new Texture2D(1, 1);
        }

        if (_staticRectStyle == null)
        {
            _staticRectStyle = new GUIStyle();
        }

        _staticRectTexture.SetPixel(0, 0, color);
        _staticRectTexture.Apply();

        _staticRectStyle.normal.background = _staticRectTexture;

        GUI.Box(position, GUIContent.none, _staticRectStyle);
    }

	public static void CreateFadeIn(System.Action callback = null)
    {
        FadeScreenManager fsm = Camera.main.gameObject.AddComponent<FadeScreenManager>();
        fsm.InitFadeIn();
        // The component destroys itself after the callback, so the now transparent overlay stops
        // drawing.
        fsm.doneCallback = delegate() { if (callback != null) { callback(); } Destroy(fsm); };
    }
    public static void CreateFadeOut(System.Action callback = null)
    {
        FadeScreenManager fsm = Camera.main.gameObject.AddComponent<FadeScreenManager>();
        fsm.InitFadeOut();
        fsm.doneCallback = callback;
    }
}

/*
 * Base class for popup panels. Start can create a mask and play a show animation, and it wires a
 * child named "close" to OnCloseClick. The close, ok and cancel handlers store which action ended
 * the panel in actionType and play the hide animation. OnOutStage then runs the one matching
 * callback, destroys the panel and its mask, and unloads unused assets. Subclasses override Start,
 * the click handlers or OnOutStage and call the base versions, so this order is kept.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using DG.Tweening;

public class TipsUIManager : MonoBehaviour
{
    #region Variable

    protected Action closeCallback;
    protected Action okCallback;
    protected Action cancelCallback;
    protected Action onStartCallback;
    protected GameObject maskObject;
    protected Animator animator;
    /// <summary>
    /// Stays None until a click handler runs. When it is None, OnOutStage runs no callback but
    /// still destroys the panel.
    /// </summary>
    protected ActionType actionType = ActionType.None;
    protected AudioSource audioSource;
    /// <summary>
    /// Start passes this to MaskUIManager.CreatMask, so it has to be set before Start runs. A
    /// subclass can also set it just before it calls base.Start.
    /// </summary>
    [HideInInspector]
    public bool onMaskTouchClose = true;
    /// <summary>
    /// When false, Start creates neither the mask nor the animator. The click handlers then only
    /// record actionType and play no hide animation.
    /// </summary>
    [HideInInspector]
    public bool showUIAnimation = true;

    #endregion

    #region Property

    public Action CloseCallback
    {
        get
        {
            return closeCallback;
        }

        set
        {
            closeCallback = value;
        }
    }

    public Action OkCallback
    {
        get
        {
            return okCallback;
        }

        set
        {
            okCallback = value;
        }
    }

    public Action CancelCallback
    {
        get
        {
            return cancelCallback;
        }

        set
        {
            cancelCallback = value;
        }
    }

    public Action OnStartCallback
    {
        get
        {
            return onStartCallback;
        }

        set
        {
            onStartCallback = value;
        }
    }

    #endregion

    #region Callback

    protected virtual void Start()
    {
        if (showUIAnimation)
        {
            // The mask and the animator are only created on this branch. That is why the click
            // handlers and OnOutStage check them for null.
            maskObject = MaskUIManager.CreatMask(transform, onMaskTouchClose, false);
            animator = GetComponent<Animator>();
            animator.Play("UIBasicShow");
        }

        // The close button is optional. A panel with no child named "close" is closed through its
        // other buttons or its mask.
        Transform closeButtonTransform = transform.Find("close");
        if (closeButtonTransform != null)
        {
            closeButtonTransform.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnCloseClick);
        }
    }

    public virtual void OnCloseClick()
    {
        actionType = ActionType.Close;

        if (animator != null)
        {
            animator.Play("UIBasicHide");
        }
    }

    public virtual void OnOkClick()
    {
        actionType = ActionType.Ok;

        if (animator != null)
        {
            animator.Play("UIBasicHide");
        }

        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    public virtual void OnCancelClick()
    {
        actionType = ActionType.Cancel;

        if (animator != null)
        {
            animator.Play("UIBasicHide");
        }

        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    public virtual void OnStage()
    {
        if (onStartCallback != null)
        {
            onStartCallback();
        }
    }

    public virtual void OnOutStage()
    {
        // Only the callback for the recorded action runs, and each one is skipped if it is null.
        switch (actionType)
        {
            case ActionType.Ok:
                if (okCallback != null)
                {
                    okCallback();
                }
                break;
            case ActionType.Close:
                if (closeCallback != null)
                {
                    closeCallback();
                }
                break;
            case ActionType.Cancel:
                if (cancelCallback != null)
                {
                    cancelCallback();
                }
                break;
        }

        // Destroy takes effect at the end of the frame, so the mask cleanup and asset unloading
        // below still run in this call.
        if (gameObject != null)
        {
            Destroy(gameObject);
        }

        if (maskObject != null)
        {
            Destroy(maskObject);
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Empty hook. A list panel overrides it to update its select-all indicator after a row toggle
    /// changes.
    /// </summary>
    public virtual void ChangeToggleState()
    {

    }

    #endregion

    #region UI Function
    /// <summary>
    /// Only plays the click tone. The id is ignored here.
    /// </summary>
    public virtual void ChildButtonClick(string id = "")
    {
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    public void OnStartShow()
    {
        AudioManager.Instance.PlayTone(ToneType.PopUpSlide);
    }

    public void OnStartHide()
    {
        AudioManager.Instance.PlayTone(ToneType.PopUpSlide);
    }
    #endregion

    #region Sub Class
    public enum ActionType
    {
        None,
        Close,
        Ok,
        Cancel
    }
    #endregion
}

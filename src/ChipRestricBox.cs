/*
 * A layered cover attached to a chip. Init hides the upper layer objects according to its count
 * and records the parent's position. Each Broke lowers the count and plays the matching break
 * animation; at -1 the cover detaches from the parent transform and clears the parent's chipBox.
 * BoxBrokenEffect picks an effect from the current count, and RemoveBox resets fallen flags and
 * sends the object to the garbage list.
 */
using UnityEngine;
using DG.Tweening;

public class ChipRestricBox : MonoBehaviour
{
    public GameObject layer1;

    public GameObject layer2;

    public GameObject layer3;

    public GameObject layer4;

    public GameObject layer5;

    public Animator animator;

    private Chip parent;

    private Vector3 brokenPosition;

    //边框上的数字
    private int nested = Utility.DATANULL;

    public void Init(int pNested, Chip pParent)
    {
        nested = pNested;
        // Count n leaves layer1 to layer(n+1) visible: 0 shows only layer1 and 4 shows all five;
        // any other value hides nothing.
        switch (pNested)
        {
            case 0: 
                layer2.SetActive(false);
                layer3.SetActive(false);
                layer4.SetActive(false);
                layer5.SetActive(false);
                break;
            case 1: 
                layer3.SetActive(false);
                layer4.SetActive(false);
                layer5.SetActive(false);
                break;
            case 2:
                layer4.SetActive(false);
                layer5.SetActive(false);
                break;
            case 3: 
                layer5.SetActive(false);
                break;
            case 4:
                break;
            default:
                break;
        }

        this.parent = pParent;
        // The position is captured once here, so break effects play where the parent stood at Init
        // time.
        this.brokenPosition = parent.transform.localPosition;
    }

    public void Broke()
    {
        animator.enabled = true;//开启动画组建
        // Trace for Init(2): hits give 1, 0 and -1 and play nitubroken3, nitubroken2 and
        // nitubroken1; the last one detaches the box.
        nested--;
        switch (nested)
        {
            case 3:
                animator.Play("nitubroken5");
                break;
            case 2:
                animator.Play("nitubroken4");
                break;
            case 1:
                animator.Play("nitubroken3");
                break;
            case 0:
                animator.Play("nitubroken2");
                break;
            case -1:
                animator.Play("nitubroken1");
                this.transform.SetParent(null);
                // Clearing parent.chipBox is what frees the chip from the box, and it happens only
                // on the hit that reaches -1.
                this.parent.chipBox = null;
                break;
            default:
                break;
        }
    }

    public void BoxBrokenEffect() {
        // Uses nested as it stands, so after a Broke it reflects the new count; 3 and 2 share
        // BoxBroken3, 1 and 0 share BoxBroken2.
        switch (nested)
        {
            case 3:
            case 2:
                EffectManager.Instance.PlayEffect(EffectManager.EffectType.BoxBroken3, brokenPosition);
                break;
            case 1:
                EffectManager.Instance.PlayEffect(EffectManager.EffectType.BoxBroken2, brokenPosition);
                break;
            case 0:
                EffectManager.Instance.PlayEffect(EffectManager.EffectType.BoxBroken2, brokenPosition);
                break;
            case -1:
                EffectManager.Instance.PlayEffect(EffectManager.EffectType.BoxBroken1, brokenPosition);
                break;
            default:
                break;
        }

        AudioManager.Instance.PlayTone(ToneType.box_destroy);
    }

    //添加单击效果
    public void Touched()
    {
        AudioManager.Instance.PlayTone(ToneType.box_click);
        // The tone plays at any count, but only a box still at count 4 plays the touch animation.
        if (nested == 4)
        {
            this.animator.enabled = true;//开启动画组建

            animator.Play("nitu_touch");
        }
    }

    public void RemoveBox()
    {
        GameRoot.Instance.ResetChipFallenFlagMatrix();
        ChipPoolManager.Instance.AddToGarbagePool(this.gameObject);
    }
}

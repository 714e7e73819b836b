/*
 * A one- or two-layer cover on a chip. Init hides one of two layer objects; Broke lowers the
 * count, plays a break animation and, at zero, detaches from the parent and clears its chipIce.
 * The break effect and touch feedback play only while the parent object is active. RemoveIce sends
 * the object to the garbage list.
 */
using UnityEngine;
using DG.Tweening;

public class ChipRestrictIce : MonoBehaviour
{
    public GameObject Layer1;
    public GameObject Layer2;

    private int count=0;
    public Animator animator;

    private Chip parent;

    private Vector3 brokenPosition;

    public void Init(int pCount, Chip pParent)
    {
        this.parent = pParent;
        this.count = pCount;
        // Count 1 shows only Layer1 and count 2 shows only Layer2; other counts leave both
        // visible.
        switch (pCount)
        {
            case 1:
                this.Layer2.SetActive(false);
                break;
            case 2:
                this.Layer1.SetActive(false);
                break;
            default:
                break;
        }
    }

    public void Broke()
    {
        animator.enabled = true;//开启动画组建
        // For count 2: the first hit gives 1 (IceBroken1), and the second gives 0 (IceBroken2) and
        // frees the chip.
        this.count--;
        switch (this.count)
        {
            case 1:
                animator.Play("IceBroken1");
                break;
            case 0:
                
                animator.Play("IceBroken2");
                this.transform.SetParent(null);
                parent.chipIce =null;

                break;
            default:                
                break;
        }
        // The position is refreshed on every hit, after the switch. parent stays set even after
        // chipIce is cleared, so this read still works on the final hit.
        brokenPosition = parent.transform.localPosition;
    }

    public void IceBrokenEffect()
    {
        if (parent != null && parent.gameObject.activeSelf)
        {
            AudioManager.Instance.PlayTone(ToneType.ice_destroy);
            EffectManager.Instance.PlayEffect(EffectManager.EffectType.IceBroken, brokenPosition);
        }
    }

    //添加单击效果
    public void Touched()
    {
        if (parent != null && parent.gameObject.activeSelf)
        {
            AudioManager.Instance.PlayTone(ToneType.ice_click);
            EffectManager.Instance.PlayEffect(EffectManager.EffectType.SnowPop,parent.transform.localPosition);
        }
    }

    public void RemoveIce()
    {
        ChipPoolManager.Instance.AddToGarbagePool(this.gameObject);
    }
}

/*
 * A lock of up to two layers on a chip. Init passes the count to the animator's "lock" parameter
 * and records the parent's position. Broke lowers the count, moves the breaking layer's sprites to
 * the effect sorting layer and plays its animation; at zero it detaches and clears the parent's
 * chipLock. RemoveLock resets fallen flags and hands the object to the garbage list.
 * LockBrokenEffect plays only while the parent is active.
 */
using UnityEngine;

public class ChipRestrictLock : MonoBehaviour
{
    private Chip parent;

    private Vector3 brokenPosition;

    private int count=0;

    public Animator animator;

    public Transform layer1;
    public Transform layer2;

    public void Init(int pCount, Chip pParent)
    {
        this.count = pCount; 
        this.animator.SetInteger("lock", this.count);
        this.parent = pParent;

        brokenPosition = parent.transform.localPosition;
    }

    public void Broke()
    {
        this.count--;
        // Going from 2 to 1 breaks layer2 with LockBroken2; going from 1 to 0 breaks layer1,
        // detaches and plays LockBroken1. Any count that lands elsewhere falls to default with no
        // visual change.
        switch (count)
        {
            case 0:
                SpriteRenderer[] layer1Renderers = layer1.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in layer1Renderers)
                {
                    // Every renderer under the breaking layer moves to the sorting layer that
                    // DataCenter gives as EffectLayerId.
                    sr.sortingLayerID = DataCenter.Instance.EffectLayerId;
                }
                transform.SetParent(null);
                parent.chipLock = null;
                this.animator.Play("LockBroken1");
                break;
            case 1:
                SpriteRenderer[] layer2Renderers = layer2.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in layer2Renderers)
                {
                    sr.sortingLayerID = DataCenter.Instance.EffectLayerId;
                }
                this.animator.Play("LockBroken2");
                break;
            default:
                break;
        }
    }

    public void RemoveLock()
    {
        GameRoot.Instance.ResetChipFallenFlagMatrix();
        ChipPoolManager.Instance.AddToGarbagePool(gameObject);
    }

    public void LockBrokenEffect()
    {
        if (parent != null && parent.gameObject.activeSelf)
        {
            EffectManager.Instance.PlayEffect(EffectManager.EffectType.LockBroken, brokenPosition);
            AudioManager.Instance.PlayTone(ToneType.lock_destroy);
        }
    }

    public void Touched()
    {
        // Only counts 2 and 1 have a touch animation; the tone plays for any count.
        switch (count)
        {
            case 2:
                this.animator.Play("lock_touch2");
                break;
            case 1:
                this.animator.Play("lock_touch1");
                break;
            default:
                break;
        }

        AudioManager.Instance.PlayTone(ToneType.lock_click);
    }
}

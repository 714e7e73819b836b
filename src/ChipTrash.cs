/*
 * A piece that cannot be matched and loses layers when hit; locks, and then ices, absorb hits
 * first. PingziCounter rises each time the object is enabled and falls in RemoveFromGame, and
 * Reset zeroes it. ResetChipStatus, which GetChip calls on a pooled object, restores status, scale
 * and visibility, and puts both renderers that Broke raises back on the Chip sorting layer.
 */
using UnityEngine;
using DG.Tweening;

public class ChipTrash : Chip
{
    public static int PingziCounter = 0;

    public  Transform rootTransform;
    public SpriteRenderer shangbiao ;
    public SpriteRenderer pingsai;
    private int nestedTrash;

    public static void Reset()
    {
        PingziCounter = 0;
    }

    public void Init(int pNestedTrash)
    {
        nestedTrash = pNestedTrash;
        animator.SetInteger("nested", nestedTrash);
    }

    public override void ResetChipStatus()
    {
        status = ChipStatus.Normal;
        reshufflable = true;
        isSwapChip = false;

        rootTransform.gameObject.SetActive(true);
        rootTransform.localScale = Vector3.one;
        int defaultSortingLayerId = SortingLayer.NameToID("Chip");
        shangbiao.sortingLayerID = defaultSortingLayerId;
        pingsai.sortingLayerID = defaultSortingLayerId;
    }

    /// <summary>
    /// Counts every enable, including reactivation of a pooled object, so the counter follows
    /// enables rather than Init calls.
    /// </summary>
    void OnEnable()
    {
        PingziCounter++;
    }

    public void Broke()
    {
        // Only a Normal piece responds; a Died piece ignores further hits, including hits meant
        // for its locks and ices.
        if (status != ChipStatus.Normal)
        {
            return;
        }
        if (locks > 0)
        {
            locks--;
            chipLock.Broke();
            status = ChipStatus.Normal;
            return;
        }

        if (ices > 0)
        {
            ices--;
            chipIce.Broke();
            status = ChipStatus.Normal;
            return;
        }

        // For Init(2): hits give 1 (shangbiao raised, TrashBroken1), then 0 (pingsai raised,
        // TrashBroken2), then -1 (Died, TrashBroken4). Starting at 1 skips the first stage.
        nestedTrash--;
        switch (nestedTrash)
        {
            case 1:
                shangbiao.sortingLayerID = DataCenter.Instance.EffectLayerId;
                animator.Play("TrashBroken1");
                break;
            case 0:
                pingsai.sortingLayerID = DataCenter.Instance.EffectLayerId;
                animator.Play("TrashBroken2");
                break;
            case -1:
                status = ChipStatus.Died;
                animator.Play("TrashBroken4");
                break;
            default:
                break;
        }

    }

    public override bool Matchable()
    {
        return false;
    }

    public override void Selected()
    {
        AudioManager.Instance.PlayTone(ToneType.trash_click);
        base.Selected();
    }

    public override void DeSelected()
    {
        base.DeSelected();
    }

    public override void FlashCasually()
    {
    }

    public override void ExplodeByLightning()
    {
        Broke();
    }

    public override void Affected()
    {
        Broke();
    }

    public override void Explode()
    {
        Broke();
    }

    public override void RemoveFromGame()
    {
        // The counter drops before the base removal runs.
        PingziCounter--;
        base.RemoveFromGame();
    }

    public void TrashBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.TrashBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.ice_destroy);
    }
}

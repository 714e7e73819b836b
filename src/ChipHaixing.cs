/*
 * A board piece that cannot be matched, swapped or moved, and that loses one layer per hit.
 * Affected, Explode and ExplodeByLightning all call Broke, which counts nested down and plays one
 * broken animation per stage, marking the piece Died at -1. DoCollectionHaixing raises the sprite
 * to the Flying sorting layer, empties the piece's grid slot and hands the object to the effect
 * manager. HaixingFlyEnd puts the sprite back on the Chip layer.
 */
using UnityEngine;
using DG.Tweening;

public class ChipHaixing : Chip
{
    /// <summary>
    /// Remaining layer count. Init also passes it to the animator's "nested" parameter so the
    /// starting look matches.
    /// </summary>
    private int nested = 0;

    public override bool Matchable()
    {
        return false;
    }

    public override bool Swapable()
    {
        return false;
    }

    public override bool Moveable()
    {
        return false;
    }

    public void Init(int pNested)
    {
        nested = pNested;
        animator.SetInteger("nested", nested);
    }

    public override void FlashCasually()
    {

    }

    public override void Affected()
    {
        Broke();
    }

    public override void Explode()
    {
        Broke();
    }

    public void Broke()
    {
        // Only a Normal piece takes damage, so once the piece is Died any further hit is ignored.
        if (status != ChipStatus.Normal)
        {
            return;
        }
        // Trace for Init(3): three hits give 2, 1 and 0 and play broken1 to broken3; a fourth hit
        // gives -1, sets Died and plays broken4. Starting at 4, the first hit lands on 3 and falls
        // to default with no animation.
        nested--;
        switch (nested)
        {
            case 2:
                animator.Play("haixing_broken1");
                break;
            case 1:
                animator.Play("haixing_broken2");
                break;
            case 0:
                animator.Play("haixing_broken3");
                break;
            case -1:
                status = ChipStatus.Died;
                animator.Play("haixing_broken4");
                break;
            default:
                break;
        }
    }

    public override void ExplodeByLightning()
    {
        Broke();
    }

    public void DoCollectionHaixing()
    {
        HaixingFlyStart();
        // The slot is emptied before the fallen-flag matrix is reset, so the board no longer holds
        // this piece when the flags are rebuilt.
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;

        GameRoot.Instance.ResetChipFallenFlagMatrix();

        EffectManager.Instance.CollectionHaixing(gameObject);

        AudioManager.Instance.PlayTone(ToneType.haixing_done);
    }

    public void HaixingFlyStart()
    {
        var sprite = transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>();
        sprite.sortingLayerName = "Flying";
    }

    public void HaixingFlyEnd()
    {
        var sprite = transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>();
        sprite.sortingLayerName = "Chip";
    }

    public void HaixingBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.HaixingBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.haixing_broken);
    }

    public override void Touched()
    {
        AudioManager.Instance.PlayTone(ToneType.haixing_click);
    }
}

/*
 * A fixed piece that spreads into a neighbouring cell. Expand plays a direction animation and
 * records the target coordinate; ExpandOver then removes whatever occupies that target and puts a
 * new Removeable piece of the same type there. HaizaoRoot.HaizaoCounter counts live pieces: it
 * goes up in Init and down in RemoveFromGame. Hits first strip locks. After that a hit always
 * clears HaizaoRoot.ExpandCounter and Active, but only a Removeable piece plays its broken
 * animation; a Stable one stays Normal.
 */
using UnityEngine;
using DG.Tweening;

public class ChipHaizao : Chip
{
    /// <summary>
    /// Written by Expand and read by ExpandOver, so ExpandOver must follow an Expand on the same
    /// piece; without one it targets the default (0,0).
    /// </summary>
    private Vector2Int nextPosition;
    private CoralType coralType;

    public void Init(CoralType pCoralType)
    {
        Transform root=transform.FindChild("root");
        GameObject sprite2=root.FindChild("sprite2").gameObject;
        // Only Stable pieces switch sprite2 on; other types leave it as it is.
        if (pCoralType == CoralType.Stable)
        {
            sprite2.SetActive(true);
        }

        this.coralType = pCoralType;
        // Each Init counts one more piece, and RemoveFromGame undoes it.
        HaizaoRoot.HaizaoCounter++;
    }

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

    public override void FlashCasually()
    {

    }

    public void Expand(MoveDirection direction)
    {
        switch (direction)
        {
            case MoveDirection.Up:
                animator.Play("HaizaoUp");
                // Up targets y+1 and Down targets y-1; for example, from (2,3) Up gives (2,4) and
                // Left gives (1,3).
                nextPosition.Set(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y + 1);
                break;
            case MoveDirection.Down:
                animator.Play("HaizaoDown");
                nextPosition.Set(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y - 1);
                break;
            case MoveDirection.Left:
                animator.Play("HaizaoLeft");
                nextPosition.Set(CoordinateInShowMatrix.x - 1, CoordinateInShowMatrix.y);
                break;
            case MoveDirection.Right:
                animator.Play("HaizaoRight");
                nextPosition.Set(CoordinateInShowMatrix.x + 1, CoordinateInShowMatrix.y);
                break;
            // Any other direction leaves nextPosition unchanged, so a later ExpandOver would reuse
            // the previous target.
            default:
                break;
        }

        AudioManager.Instance.PlayTone(ToneType.oil_flow);
    }

    public void ExpandOver()
    {
        // The target's occupant, if any, is removed first so the new piece can take its slot.
        Chip chip = GameRoot.Instance.ChipsMatrixForShow[nextPosition.x, nextPosition.y];
        if (chip != null)
        {
            chip.RemoveFromGame();
        }
        chip = GameRoot.Instance.CreateChip(ChipType.Haizao, nextPosition.x, nextPosition.y, GameRoot.Instance.gameObject.transform);
        chip.CoordinateInShowMatrix.Copy(ref nextPosition);
        GameRoot.Instance.ChipsMatrixForShow[nextPosition.x, nextPosition.y] = chip;
        chip.StandStill();
        (chip as ChipHaizao).Init(CoralType.Removeable);
        // Active is cleared after a spread, the same as in Broke.
        HaizaoRoot.Instance.Active = false;
        GameRoot.Instance.ResetChipFallenFlagMatrix();
    }

    public void Broke()
    {
        // A lock absorbs the hit: one lock layer breaks and the piece itself is untouched.
        if (locks > 0)
        {
            locks--;
            chipLock.Broke();
            status = ChipStatus.Normal;
            return;
        }

        if (status != ChipStatus.Normal)
        {
            return;
        }
        // Died is set before the type check and put back to Normal for non-Removeable pieces, so a
        // Stable piece still resets the HaizaoRoot state without being destroyed.
        status = ChipStatus.Died;
        HaizaoRoot.ExpandCounter = 0;
        HaizaoRoot.Instance.Active = false;
        if (coralType != CoralType.Removeable)
        {
            status = ChipStatus.Normal;
            return;
        }
        // If the animator field is empty, it is fetched from this GameObject before use.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play("HaizaoBroken");
    }

    public override void Affected()
    {
        Broke();
    }

    public override void Explode()
    {
        Broke();
    }

    public override void ExplodeByLightning()
    {
        Broke();
    }

    public override void RemoveFromGame()
    {
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
        GameRoot.Instance.ResetChipFallenFlagMatrix();
        // The counter is clamped at zero so extra removals cannot push it negative.
        HaizaoRoot.HaizaoCounter--;
        if (HaizaoRoot.HaizaoCounter < 0)
        {
            HaizaoRoot.HaizaoCounter = 0;
        }
        RemoveObject();
    }

    public override void Touched()
    {
        if (locks > 0)
        {
            chipLock.Touched();
            return;
        }
        animator.Play("haizao_touch");
        AudioManager.Instance.PlayTone(ToneType.oil_click);
    }

    public void HaizaoBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.MoshuiBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.oil_destroy);
    }
}

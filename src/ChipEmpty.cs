/*
 * Filler piece that cannot be matched, swapped or selected and disappears when affected once it
 * has no box left.
 */
using UnityEngine;

public class ChipEmpty : Chip
{
    public override bool Matchable()
    {
        return false;
    }

    public override bool Swapable()
    {
        return false;
    }

    public override void FlashCasually()
    {
    }

    public override void Selected()
    {
    }

    public override void DeSelected()
    {
    }

    /// <summary>
    /// After the base handling, a piece with no box left frees its board slot and goes to the
    /// garbage pool; explosions and lightning hits come here too.
    /// </summary>
    public override void Affected()
    {
        base.Affected();
        if (box < 0)
        {
            GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
            ChipPoolManager.Instance.AddToGarbagePool(this.gameObject);
        }
    }
    public override void Explode()
    {
        Affected();
    }

    public override void ExplodeByLightning()
    {
        Affected();
    }

    public override void Touched()
    {
        if (box >= 0)
        {
            chipBox.Touched();
        }
    }
}

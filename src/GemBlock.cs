/*
 * A breakable gem stone held in GameRoot's GemBlockMatrix that counts down hits: each Affected or
 * Explode call spends one paint and plays a break stage, and a later Broken call clears its matrix
 * slot and returns it to the chip pool once no paints remain.
 */
using UnityEngine;

public class GemBlock : MonoBehaviour {
    public Vector2Int CoordinateInMatrix;
    public Animator animator;

    private int paints;

    public int Paints {
        get { return paints; }
    }

    /// <summary>
    /// The starting count also goes to the animator so the first look matches the number of hits
    /// left.
    /// </summary>
    public void Init(int pPaints, int pi, int pj) {
        CoordinateInMatrix.Set(pi, pj);
        animator.SetInteger("paints", pPaints);
        this.paints = pPaints;
    }

    public void Affected() {
        --paints;
        // Only the drops to 1 and to 0 play a stage, show an effect and count a collected stone; a
        // hit that takes paints below 0 does nothing visible.
        switch (paints) {
            case 1:
                animator.Play("GemStoneBroken2");
                EffectManager.Instance.PlayGemStoneEffect(CoordinateInMatrix.x, CoordinateInMatrix.y);
                LevelInfoWrapper.Instance.DoCollectItem(CollectItemType.Stone);
                AudioManager.Instance.PlayTone(ToneType.shell_collect);
                break;
            case 0:
                animator.Play("GemStoneBroken1");
                EffectManager.Instance.PlayGemStoneEffect(CoordinateInMatrix.x, CoordinateInMatrix.y);
                LevelInfoWrapper.Instance.DoCollectItem(CollectItemType.Stone);
                AudioManager.Instance.PlayTone(ToneType.shell_collect);
                break;
        }
    }

    public void Explode() {
        Affected();
    }

    public void Broken() {
        if (paints <= 0) {
            GameRoot.Instance.GemBlockMatrix[CoordinateInMatrix.x, CoordinateInMatrix.y] = null;
            this.gameObject.SetActive(false);
            ChipPoolManager.Instance.AddToGarbagePool(this.gameObject);
        }
    }

    public void Touched() {
        AudioManager.Instance.PlayTone(ToneType.shell_click);
    }

}

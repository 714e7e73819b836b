/*
 * Plain match-three piece that dies when it is matched or blown up. A lock, ice or box layer on it
 * takes the hit first, one layer per call. A match is two-step: MarkMatch sets the Match status
 * and GenerateBomb may pick a bomb type from the match size. Match then either puts that bomb in
 * the same cell or plays the match animation. Explosions and lightning need the caller to set the
 * Explode status first, and ResetChipStatus returns every per-use field to its fresh value.
 */
using UnityEngine;

public class ChipBasic : Chip
{

    public Transform rootTransform;

    /// <summary>
    /// Set when the chip dies over a gem block; after that, MatchEffect and ExplodeEffect play
    /// nothing in this cell.
    /// </summary>
    private bool hasGemStoneUnder = false;

    protected JellyfishCell jellyfishCell;

    /// <summary>
    /// Bomb to spawn when this chip's match resolves; Random means none. GenerateBomb chooses it,
    /// and it is cleared on reset or when a layer absorbs the match.
    /// </summary>
    private ChipType generateBombType = ChipType.Random;

    public JellyfishCell JellyfishCell
    {
        get
        {   
            return jellyfishCell;
        }
    }

    void OnEnable()
    {
        animator.Play("default");
    }

    /// <summary>
    /// Returns every per-use field to its fresh state, including showing the root and restoring its
    /// scale, so a reused chip carries over no layers, bomb choice or gem flag.
    /// </summary>
    public override void ResetChipStatus()
    {
        status = ChipStatus.Normal;
        reshufflable = true;
        isSwapChip = false;
        generateBombType = ChipType.Random;
        locks = 0;
        ices = 0;
        hasGemStoneUnder = false;
        box = Utility.DATANULL;
        rootTransform.gameObject.SetActive(true);
        rootTransform.localScale = Vector3.one;        
    }

    public void MatchEffect()
    {
        if (!hasGemStoneUnder)
        {
            EffectManager.Instance.PlayBasicMatchEffect(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y);
        }
    }

    public void ExplodeEffect()
    {
        if (!hasGemStoneUnder)
        {
            EffectManager.Instance.PlayChipExplodeEffect(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y);
        }
    }

    /// <summary>
    /// Each call peels at most one layer, lock before ice, and a layered piece goes back to Normal
    /// instead of dying, so it can be matched again; the bomb its match chose is dropped.
    /// </summary>
    public override void Match()
    {   
        if (locks > 0)
        {
            locks--;
            chipLock.Broke();
            status = ChipStatus.Normal;
            generateBombType = ChipType.Random;
            return;
        }
        else if (ices > 0)
        {
            ices--;
            chipIce.Broke();
            status = ChipStatus.Normal;
            generateBombType = ChipType.Random;
            return;
        }
        
        // Only a chip marked by MarkMatch dies here, so a call on a Normal chip with no layers
        // does nothing.
        if (status != ChipStatus.Match) return;      

        status = ChipStatus.Died;
        AffectAround();
        // The gem block under the cell is hit in the same step, and the flag then silences this
        // chip's own match and explode effects.
        GemBlock gemBlock = GameRoot.Instance.GemBlockMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y];
        if (gemBlock != null)
        {
            hasGemStoneUnder = true;
            gemBlock.Affected();
        }
       
        // A match of 4 or more leaves a bomb in this cell. It is built with BombGenerate status
        // and stands still, takes this chip's place, and this object is removed instead of
        // animating.
        if (generateBombType != ChipType.Random)
        {
            Chip bomb = GameRoot.Instance.CreateChip(generateBombType, CoordinateInShowMatrix.x, CoordinateInShowMatrix.y, GameRoot.Instance.transform);          
            bomb.Status = ChipStatus.BombGenerate;
            bomb.StandStill();
            ReplaceWith(bomb);
            RemoveObject();
            
        }
        else if (animator != null)
        {
            animator.Play("basic_match");
        }
    }


    public override void Selected()
    {
        if (status != ChipStatus.Normal) return;
        base.Selected();
        animator.enabled = true;
        animator.Play("selected");
    }

    public override void DeSelected()
    {
        base.DeSelected();        
        if (status == ChipStatus.Normal)
        {
            animator.Play("default");
        }
    }

    /// <summary>
    /// Runs only after the caller has set the Explode status. A box counts as present while box is
    /// zero or more and is peeled before lock and ice. Each call peels one layer, so a chip with
    /// one ice reached by two overlapping bombs loses the ice, then dies.
    /// </summary>
    public override void Explode()
    {
        if (status != ChipStatus.Explode) return;
        if (box >= 0)
        {
            box--;
            chipBox.Broke();
            return;
        }
        else if (locks > 0)
        {
            locks--;  
            chipLock.Broke();          
            return;
        }
        else if (ices > 0)
        {
            ices--;
            chipIce.Broke();
            return;
        }
        status = ChipStatus.Died;
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play("basic_explode");
    }

    /// <summary>
    /// Maps match size to a bomb: 1 to 3 leave the current choice as it is, 4 gives FireCracker, 5
    /// Bomb, 6 Dynamite, and 7 or any other count Nuke. For a five-chip match the chip gets Bomb,
    /// and Match later spawns it.
    /// </summary>
    public override void GenerateBomb(int pMatchCount)
    {
        switch (pMatchCount)
        {
            case 1:
            case 2:
            case 3:
                break;
            case 4:
                generateBombType = ChipType.FireCracker;
                break;
            case 5:
                generateBombType = ChipType.Bomb;
                break;
            case 6:
                generateBombType = ChipType.Dynamite;
                break;
            case 7:
                generateBombType = ChipType.Nuke;
                break;
            default:
                generateBombType = ChipType.Nuke;
                break;
        }
    }

    public override void MarkMatch()
    {
        status = ChipStatus.Match;
    }

    
    /// <summary>
    /// Peels layers the same way as Explode, but a dying chip plays the lightning clip from a
    /// random point in its first half, so chips struck together are out of step.
    /// </summary>
    public override void LightningHit()
    {
        if (status != ChipStatus.Explode) return;
        if (box >= 0)
        {
            box--;
            chipBox.Broke();
            return;
        }
        else if (locks > 0)
        {
            locks--;
            chipLock.Broke();
            return;
        }
        else if (ices > 0)
        {
            ices--;
            chipIce.Broke();
            return;
        }
        status = ChipStatus.Died;
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play("basic_lightning", -1, Random.Range(0f,0.5f));
    }

    public override void ExplodeByLightning()
    {
        Explode();
    }

    /// <summary>
    /// Puts the sprite and the "root/yingzi" renderer back on the Chip and Shadow layers; this
    /// pairs with ShuffleStart, which moves both onto shuffle layers.
    /// </summary>
    public override void ShuffleEnd()
    {
        this.transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Chip";
        this.transform.Find("root/yingzi").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Shadow";
    }

    public override void ShuffleStart()
    {
        this.transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "ShuffleChip";
        this.transform.Find("root/yingzi").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "ShuffleShadow";
    }

    /// <summary>
    /// Pokes each layer still present, ice, lock and then box, without removing any.
    /// </summary>
    public override void Touched()
    {
        if (ices > 0)
        {
            chipIce.Touched();
        }

        if (locks > 0)
        {
            chipLock.Touched();
        }

        if (box >= 0)
        {
            chipBox.Touched();
        }
    }
}

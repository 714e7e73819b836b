/*
 * Ground piece that cannot be matched or swapped and is dug away by hits. Broken steps its
 * GroundType down one layer per hit: stone layers peel without killing it, gold ends it, and a
 * buried item is replaced by a new chip created in the same cell. Explode is the only way through
 * granite. The static GroundCounter tracks live ground pieces, rising in Start and falling in
 * RemoveObject. While it is above zero, each move, refresh or removal asks GroundRoot to redraw
 * the ground frame from the board.
 */
using UnityEngine;

public class ChipGround : Chip
{


    /// <summary>
    /// Counts ground pieces on the board; Reset sets it back to zero.
    /// </summary>
    public static int GroundCounter = 0;

    private GroundType groundType;

    public GroundType GroundType
    {
        get
        {
            return groundType;
        }
        set
        {
            groundType = value;
        }
    }

    public static void Reset()
    {
        GroundCounter = 0;
    }

    void Start()
    {
        GroundCounter++;
    }

    public override bool Matchable()
    {
        return false;
    }

    public override bool Swapable()
    {
        return false;
    }
    /// <summary>
    /// Ground can still be moved even though it cannot be matched or swapped.
    /// </summary>
    public override bool Moveable()
    {
        return true;
    }


    public override void FlashCasually()
    {
    }

    /// <summary>
    /// Spawns the chip buried in this ground into the same cell and registers it in the board
    /// matrix in this ground's place. Bombs skip their generate animation, and trash starts with
    /// Init(0).
    /// </summary>
    private void CreateChip(ChipType pType)
    {
        Chip chip = GameRoot.Instance.CreateChip(pType, CoordinateInShowMatrix.x, CoordinateInShowMatrix.y, transform.parent);
        if (chip.Category == ChipCategory.ChipBomb)
        {
            ((ChipBomb)chip).PlayGenerateAnimation = false;
        }
        if (chip.category == ChipCategory.ChipTrash)
        {
            ((ChipTrash)chip).Init(0);
        }
        chip.CoordinateInShowMatrix.Copy(ref CoordinateInShowMatrix);
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = chip;
        chip.StandStill();
    }



    public override void MoveStart()
    {
        // MoveStart and MoveEnd both redraw the frame, and both skip it once no ground is counted.
        if (GroundCounter > 0)
        {
            GroundRoot.Instance.GenerateGroundFrame(GameRoot.Instance.ChipsMatrixForShow);
        }
    }

    public override void MoveEnd()
    {
        if (GroundCounter > 0)
        {
            GroundRoot.Instance.GenerateGroundFrame(GameRoot.Instance.ChipsMatrixForShow);
        }
    }

    public void RefreshFrame()
    {
        if (GroundCounter > 0)
        {
            GroundRoot.Instance.GenerateGroundFrame(GameRoot.Instance.ChipsMatrixForShow);
        }
    }

    /// <summary>
    /// Empties the board slot and hands the object to the diamond collection effect; unlike
    /// RemoveFromGame, it neither redraws the frame nor changes GroundCounter.
    /// </summary>
    public void DoCollectionDiamond()
    {
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null ;        
        EffectManager.Instance.CollectionDiamond(gameObject);        
    }

    /// <summary>
    /// Only a Normal piece reacts to a hit. Granite has no case in Broken, so it ignores hits that
    /// come this way.
    /// </summary>
    public override void Affected()
    {
        if (status != ChipStatus.Normal) return;

        Broken();
    }

    /// <summary>
    /// Granite dies only here, with its own clip; any other type breaks one layer, as in Affected.
    /// </summary>
    public override void Explode()
    {
        if (status != ChipStatus.Normal) return;

        if (groundType == GroundType.GROUND_WITH_GRANITE)
        {
            status = ChipStatus.Died;    
            animator.Play("ground_broken5");
        }
        else
        {
            Broken();
        }
    }

    public override void ExplodeByLightning()
    {
        Explode();
    }

    /// <summary>
    /// Each call is one hit. For example, GROUND_WITH_DOUBLE_STONES_AND_GOLD becomes
    /// STONES_AND_GOLD, then GOLD, and dies on the third hit. Types not listed, including
    /// GROUND_ABSENCE, are left unchanged.
    /// </summary>
    public void Broken()
    {
        switch (groundType)
        {
            case GroundType.GROUND_EMPTY:
                status = ChipStatus.Died;              
                animator.Play("ground_broken1");
                break;
            case GroundType.GROUND_WITH_BOMB:
                status = ChipStatus.Died;
                CreateChip(ChipType.Bomb);
                animator.Play("ground_broken4");
                break;
            case GroundType.GROUND_WITH_DOUBLE_GOLD:                          
                status = ChipStatus.Died;
                animator.Play("ground_broken6");
                groundType = GroundType.GROUND_ABSENCE;
                break;
            // Stone layers keep the piece alive; only its type steps down.
            case GroundType.GROUND_WITH_DOUBLE_STONES:                
                animator.Play("ground_broken3");
                groundType = GroundType.GROUND_WITH_STONES;
                break;
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_DOUBLE_GOLD:               
                animator.Play("ground_broken3");
                groundType = GroundType.GROUND_WITH_STONES_AND_DOUBLE_GOLD;
                break;
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_GOLD:                
                animator.Play("ground_broken3");
                groundType = GroundType.GROUND_WITH_STONES_AND_GOLD;
                break;
            case GroundType.GROUND_WITH_DYNAMITE:
                status = ChipStatus.Died;
                CreateChip(ChipType.Dynamite);
                animator.Play("ground_broken4");
                break;
            case GroundType.GROUND_WITH_FIRECRACKER:
                status = ChipStatus.Died;
                CreateChip(ChipType.FireCracker);
                animator.Play("ground_broken4");
                break;
            case GroundType.GROUND_WITH_GOLD:
                status = ChipStatus.Died;             
                animator.Play("ground_broken6");
                groundType = GroundType.GROUND_ABSENCE;
                break;
            case GroundType.GROUND_WITH_LIGHTNING:
                status = ChipStatus.Died;
                CreateChip(ChipType.Lighting);
                animator.Play("ground_broken4");
                break;
            case GroundType.GROUND_WITH_NUKE:
                status = ChipStatus.Died;
                CreateChip(ChipType.Nuke);
                animator.Play("ground_broken4");
                break;
            case GroundType.GROUND_WITH_STONES:
                animator.Play("ground_broken2");
                groundType = GroundType.GROUND_EMPTY;
                break;
            case GroundType.GROUND_WITH_STONES_AND_DOUBLE_GOLD:
                animator.Play("ground_broken2");
                groundType = GroundType.GROUND_WITH_DOUBLE_GOLD;
                break;
            case GroundType.GROUND_WITH_STONES_AND_GOLD:
                animator.Play("ground_broken2");
                groundType = GroundType.GROUND_WITH_GOLD;
                break;
            case GroundType.GROUND_WITH_STONES_AND_TYRES:
                animator.Play("ground_broken2");
                groundType = GroundType.GROUND_WITH_TYRES;
                break;
            // Tyre ground leaves a PingZi chip behind.
            case GroundType.GROUND_WITH_TYRES:
                status = ChipStatus.Died;
                CreateChip(ChipType.PingZi);
                animator.Play("ground_broken4");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The frame is redrawn while the counter still includes this piece, because RemoveObject
    /// decrements it only afterwards.
    /// </summary>
    public override void RemoveFromGame()
    {
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;

        if (GroundCounter > 0)
        {           
            GroundRoot.Instance.GenerateGroundFrame(GameRoot.Instance.ChipsMatrixForShow);
        }        

        RemoveObject();
    }

    public override void RemoveObject()
    {
        GroundCounter--;
        base.RemoveObject();
    }

    /// <summary>
    /// Effect and sound for breaking plain ground; the shell and granite variants below differ only
    /// in effect type and tone.
    /// </summary>
    public void GroundBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.GroundBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.ground_destroy);
    }

    public void ShellBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.ShellBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.ground_destroy);
    }

    public void GraniteBrokenEffect()
    {
        EffectManager.Instance.PlayEffect(EffectManager.EffectType.GraniteBroken, transform.localPosition);
        AudioManager.Instance.PlayTone(ToneType.granite_destroy);
    }

    /// <summary>
    /// Chooses the click sound by what the ground holds: granite has its own tone, the stone and
    /// gold kinds share one, and everything else gets the plain ground tone.
    /// </summary>
    public override void Touched()
    {
        switch (groundType)
        {
            case GroundType.GROUND_WITH_GRANITE:
                AudioManager.Instance.PlayTone(ToneType.granite_click);
                break;
            case GroundType.GROUND_WITH_DOUBLE_GOLD:
            case GroundType.GROUND_WITH_DOUBLE_STONES:
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_DOUBLE_GOLD:
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_GOLD:
            case GroundType.GROUND_WITH_GOLD:
            case GroundType.GROUND_WITH_STONES:
            case GroundType.GROUND_WITH_STONES_AND_DOUBLE_GOLD:
            case GroundType.GROUND_WITH_STONES_AND_GOLD:
                AudioManager.Instance.PlayTone(ToneType.diamond_click);
                break;            
            default:
                AudioManager.Instance.PlayTone(ToneType.ground_click);
                break;
        }
    }
}

/*
 * Bomb pieces that clear an area in rings spreading outward over time. MarkExplode starts a blast:
 * an ordinary bomb maps its reach with MarkBombExplosionArea, which pulls in every bomb inside
 * that reach. BlastOneDistance then hits one ring per call through Invoke until a final pass
 * removes the dead chips. A lightning bomb aimed at a basic chip strikes every chip equal to that
 * target and cleans up in BlastLightningChip a second later, while two lightning bombs together
 * blast the area around both through BlastOneDistanceWhenLightning. Explode and ExplodeByLightning
 * let a box, lock or ice layer absorb a hit before the bomb dies and hides its root.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;

using Random = UnityEngine.Random;

public class ChipBomb : Chip
{

    /// <summary>
    /// Shared by all bombs: set when a lightning sequence starts and cleared when that sequence
    /// finishes.
    /// </summary>
    public static bool TouchDisableSwitch = false;

    public Transform rootTransform;

    /// <summary>
    /// Bombs caught in the current chain, with the origin first. Its count goes to the explosion
    /// effect, and it stops a bomb from being marked twice.
    /// </summary>
    private List<ChipBomb> bombList;
    /// <summary>
    /// Chips put into the Explode state during a blast; the last pass removes the dead ones and
    /// returns the rest to Normal.
    /// </summary>
    private List<Chip> explodeChipList;

    /// <summary>
    /// Next ring to blast, counted from 0. After the last ring it runs past the largest reach,
    /// which flags the final pass.
    /// </summary>
    private int currentExplodeDistance = 0;

    /// <summary>
    /// Holds for each cell the ring it blows up on, with ExploidType.Max meaning out of reach; it is
    /// refilled before every blast.
    /// </summary>
    private int[,] distMatrix = new int[Utility.MapWidth, Utility.MapHeight];

    /// <summary>
    /// For each cell, how many bombs of the chain reach it; a chip there takes that many Explode
    /// calls and a gem block that many hits. It is allocated zeroed in OnEnable.
    /// </summary>
    private int[,] affectedTimeMatrix;

    private List<LightningBoltScript> lightningEffectList;

    public ExploidType exploidType;

    public ExploidType ExploidType
    {
        get { return exploidType;}
    }

    /// <summary>
    /// Largest reach among the chained bombs, which bounds how many rings are blasted.
    /// </summary>
    private ExploidType maxExploidType = ExploidType.None;

    /// <summary>
    /// When false, the bomb appears without the generate animation and GenerateBombEffect plays
    /// nothing; ChipGround clears it for bombs dug out of the ground.
    /// </summary>
    private bool playGenerateAnimation = true;

    public bool PlayGenerateAnimation
    {
        get
        {
            return playGenerateAnimation;
        }
        set
        {
            playGenerateAnimation = value;
        }
    }

    void OnEnable()
    {
        // A fresh allocation here zeroes the per-cell hit counts each time the object is enabled.
        affectedTimeMatrix = new int[Utility.MapWidth, Utility.MapHeight];
        if (playGenerateAnimation)
        {
            animator.Play("bomb_generate");
        }
        else
        {
            animator.Play("bomb_default");
        }
    }

    public override void ResetChipStatus()
    {
        status = ChipStatus.Normal;
        currentExplodeDistance = 0;
        isSwapChip = false;
        playGenerateAnimation = true;
        rootTransform.gameObject.SetActive(true);
        rootTransform.localScale = Vector3.one;        
    }

    public override void Selected()
    {
        if (status != ChipStatus.Normal) return;
        base.Selected();
        animator.Play("selected");
    }

    public override void DeSelected()
    {
        // A bomb that is no longer Normal keeps its current animation and also skips
        // base.DeSelected.
        if (status != ChipStatus.Normal) return;
        base.DeSelected();
        animator.Play("bomb_default");
    }

    

    public override void FlashCasually()
    {
    }

    public override void MatchTips()
    {
        if (status != ChipStatus.Normal) return;
        animator.Play("match_tips");
    }

    public override void Explode()
    {
        if (status != ChipStatus.Explode) return;

        // Records each bomb type the first time a bomb of that type reaches this point.
        if (!GameSceneUIManager.Instance.BombUseFlagDictionary.ContainsKey(type))
        {
            GameSceneUIManager.Instance.BombUseFlagDictionary.Add(type,true);
        }

        // Layers absorb the hit one per call, box first, and the bomb survives until all of them
        // are gone.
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

        // A lightning bomb is not destroyed by an ordinary explosion. It leaves here still marked
        // Explode, and the blast's last pass sets it back to Normal.
        if (type == ChipType.Lighting) return;

        // bombList is null when this bomb never started a chain of its own, so the effect gets a
        // count of 0.
        if (bombList != null)
        {
            EffectManager.Instance.PlayBombExplosionEffect(this, transform.localPosition, bombList.Count);
        }
        else
        {
            EffectManager.Instance.PlayBombExplosionEffect(this, transform.localPosition, 0);
        }
        status = ChipStatus.Died;
        rootTransform.gameObject.SetActive(false);

    
    }

    /// <summary>
    /// Uses the same layer rules as Explode, but a dying bomb shows the plain chip explode effect
    /// instead of a bomb blast and records no usage flag.
    /// </summary>
    public override void ExplodeByLightning()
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

        if (type == ChipType.Lighting) return;

        status = ChipStatus.Died;
        rootTransform.gameObject.SetActive(false);        
        EffectManager.Instance.PlayChipExplodeEffect(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y);
    }

    public void GenerateBombEffect()
    {
        if (playGenerateAnimation)
        {
            EffectManager.Instance.PlayBombGenerateEffect(transform.localPosition);
            AudioManager.Instance.PlayTone(ToneType.bomb_generate);
        }       
    }

    /// <summary>
    /// Ends the BombGenerate status that ChipBasic.Match gives a new bomb; until then, Selected and
    /// MatchTips ignore it.
    /// </summary>
    public void BombGenerateOver()
    {
        status = ChipStatus.Normal;
    }

    /// <summary>
    /// Three cases: lightning aimed at a basic chip, lightning aimed at another lightning bomb, or
    /// an ordinary blast started by a bomb that is not already exploding. A lightning bomb given a
    /// target of any other kind does nothing.
    /// </summary>
    public override void MarkExplode(Chip pTargetChip = null)
    {

        Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;

        if (type == ChipType.Lighting && pTargetChip != null )
        {
            
            explodeChipList = new List<Chip>();
            if (pTargetChip.Category == ChipCategory.ChipBasic)
            {   
                
                lightningEffectList = new List<LightningBoltScript>();

                for (int i = 0; i < Utility.MapWidth; i++)
                {
                    for (int j = 0; j < Utility.MapHeight; j++)
                    {

                        Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];
                        
                        // Only Normal chips equal to the target are struck, and a boxed one is
                        // skipped entirely. Each struck chip is marked Explode first because
                        // LightningHit ignores any other status.
                        if (chip != null && pTargetChip.Equals(chip) && chip.Status == ChipStatus.Normal)
                        {
                            if (chip.Box < 0)
                            {

                                chip.Status = ChipStatus.Explode;
                                lightningEffectList.Add(EffectManager.Instance.PlayLightningEffect(gameObject,chip.gameObject));
                                explodeChipList.Add(chip);

                                chip.LightningHit();


                            }
                            
                        }
                    }
                }

                // The strike resolves one second later in BlastLightningChip, which also clears
                // TouchDisableSwitch.
                Invoke("BlastLightningChip", 1.0f);

                AudioManager.Instance.PlayTone(ToneType.bomb5_start);
                TouchDisableSwitch = true;
            }
            else if (pTargetChip.type == ChipType.Lighting)
            {

                explodeChipList = new List<Chip>();

                lightningEffectList = new List<LightningBoltScript>();
                lightningEffectList.Add(EffectManager.Instance.PlayLightningEffect(gameObject,pTargetChip.gameObject));
                lightningEffectList.Add(EffectManager.Instance.PlayLightningEffect(gameObject,pTargetChip.gameObject));
                lightningEffectList.Add(EffectManager.Instance.PlayLightningEffect(gameObject,pTargetChip.gameObject));

                // This call sets both bombs to Explode, so neither is treated as an ordinary
                // Normal chip during the rings.
                this.PlayShandianHitByShandian();
                ((ChipBomb)pTargetChip).PlayShandianHitByShandian();      

                for (int i = 0; i < Utility.MapWidth; i++)
                {
                    for (int j = 0; j < Utility.MapHeight; j++)
                    {
                        distMatrix[i, j] = (int)ExploidType.Max;
                    }
                }
                maxExploidType = ExploidType.Lightning;
                int dist = (int)ExploidType.Max;

                // Each cell's ring is its distance to the nearer of the two bombs, limited by this
                // bomb's own reach and to cells that exist. For example, a cell 1 away from the
                // target and 3 away from this bomb gets ring 1.
                for (int i = 0; i < Utility.MapWidth; i++)
                {
                    for (int j = 0; j < Utility.MapHeight; j++)
                    {
                        int distToThis = DataCenter.Instance.DistMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y, i, j];
                        int distToTarget = DataCenter.Instance.DistMatrix[pTargetChip.CoordinateInShowMatrix.x, pTargetChip.CoordinateInShowMatrix.y, i, j];
                        dist = distToThis < distToTarget ? distToThis : distToTarget;
                        if (dist <= (int)exploidType && dist < distMatrix[i, j] && cellMatrix[i, j] != null && cellMatrix[i, j].existence)
                        {                           
                            distMatrix[i, j] = dist;
                        }
                    }
                }

                AudioManager.Instance.PlayTone(ToneType.bomb5_super);

                Invoke("BlastOneDistanceWhenLightning", 1.0f);
                TouchDisableSwitch = true;
            }
        }
        else if (status != ChipStatus.Explode)
        {      
                   
            // Resets the chain state, marks the area from this bomb outward, then blasts ring 0 at
            // once.
            explodeChipList = new List<Chip>();
            bombList = new List<ChipBomb>();
            currentExplodeDistance = 0;

            for (int i = 0; i < Utility.MapWidth; i++)
            {
                for (int j = 0; j < Utility.MapHeight; j++)
                {
                    distMatrix[i, j] = (int)ExploidType.Max;
                }
            }

            MarkBombExplosionArea(this);
            BlastOneDistance();  
            
            
        }
        

    }

    /// <summary>
    /// Each call blasts the next ring that has cells and skips empty rings within the same call.
    /// With a largest reach of 2, calls hit rings 0, 1 and 2 at 0.1 s intervals. After ring 2 the
    /// counter equals 3, so one more call is queued 0.5 s later with the counter at 4; that call
    /// blasts no ring and does the cleanup.
    /// </summary>
    private void BlastOneDistance()
    {
        bool ringHadCell = false;
        while (currentExplodeDistance <= (int)maxExploidType)
        {

            for (int i = 0; i < Utility.MapWidth; i++)
            {
                for (int j = 0; j < Utility.MapHeight; j++)
                {
                    if (distMatrix[i, j] == currentExplodeDistance)
                    {
                        ringHadCell = true;                       
                        Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];

                        // Chips in another state, such as one already exploding, are skipped.
                        if (chip != null && chip.Status == ChipStatus.Normal)
                        {
                            if (chip.category == ChipCategory.ChipBasic || chip.category == ChipCategory.ChipBomb)
                            {
                                explodeChipList.Add(chip);
                                chip.Status = ChipStatus.Explode;
                                // A chip gets one Explode call per chained bomb reaching its cell,
                                // so each overlapping bomb can peel one layer.
                                for (int k = 0; k < affectedTimeMatrix[i, j]; k++)
                                {
                                    chip.Explode();
                                }
                            }
                            else
                            {
                                // Other chips are hit the same number of times but are not
                                // tracked, and the gem-block step below is skipped for their cell.
                                for (int k = 0; k < affectedTimeMatrix[i, j]; k++)
                                {
                                    chip.Explode();
                                }
                                continue;
                            }
                        }

                        // A gem block under an empty or now-dead cell takes one hit per bomb that
                        // reaches it.
                        if (chip == null || chip.Status == ChipStatus.Died)
                        {                         
                            if (GameRoot.Instance.GemBlockMatrix[i, j] != null)
                            {
                                for (int k = 0; k < affectedTimeMatrix[i, j]; k++)
                                {
                                    GameRoot.Instance.GemBlockMatrix[i, j].Affected();
                                }
                            }
                        }
                    }
                }
            }
            currentExplodeDistance++;
            if (ringHadCell) break;
        }
        if (currentExplodeDistance == (int)maxExploidType + 1)
        {
            Invoke("BlastOneDistance", 0.5f);
            currentExplodeDistance++;
        }
        else
        {
            if (currentExplodeDistance > (int)maxExploidType)
            {
                // Final pass: chips that died leave the board, and survivors that only lost a
                // layer go back to Normal.
                for (int i = 0; i < explodeChipList.Count; i++)
                {
                    Chip chip = explodeChipList[i];
                    if (chip.Status == ChipStatus.Died)
                    {
                        chip.RemoveFromGame();
                    }
                    else
                    {
                        chip.Status = ChipStatus.Normal;
                    }
                }
            }
            else
            {
                Invoke("BlastOneDistance", 0.1f);
            }
        }
        
    }

    /// <summary>
    /// Follows the same ring schedule as BlastOneDistance for a double lightning blast, with 0.07 s
    /// between rings and 0.3 s before cleanup. Each chip and gem block is hit once, and the cleanup
    /// also clears TouchDisableSwitch.
    /// </summary>
    private void BlastOneDistanceWhenLightning()
    {
        bool ringHadCell = false;
        while (currentExplodeDistance <= (int)maxExploidType)
        {

            for (int i = 0; i < Utility.MapWidth; i++)
            {
                for (int j = 0; j < Utility.MapHeight; j++)
                {
                    if (distMatrix[i, j] == currentExplodeDistance)
                    {
                        ringHadCell = true;
                        Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];

                        if (chip != null)
                        {   
                            // A lightning bomb on ring 0 blows up through LightningExplode
                            // whatever its status.
                            if (distMatrix[i, j] == 0 && chip.type == ChipType.Lighting)
                            {                        
                                explodeChipList.Add(chip);
                                ((ChipBomb)chip).LightningExplode();
                            }
                            else if (chip.Status == ChipStatus.Normal)
                            {
                                if (chip.category == ChipCategory.ChipBasic || chip.category == ChipCategory.ChipBomb)
                                {
                                    explodeChipList.Add(chip);
                                    chip.Status = ChipStatus.Explode;
                                    chip.ExplodeByLightning();
                                }
                                else
                                {
                                    chip.ExplodeByLightning();
                                    continue;
                                }
                            }
                        }

                        if (chip == null || chip.Status == ChipStatus.Died)
                        {
                            if (GameRoot.Instance.GemBlockMatrix[i, j] != null)
                            {
                                GameRoot.Instance.GemBlockMatrix[i, j].Affected();
                            }
                        }
                    }
                }
            }
            currentExplodeDistance++;
            if (ringHadCell) break;
        }
        if (currentExplodeDistance == (int)maxExploidType + 1)
        {
            Invoke("BlastOneDistanceWhenLightning", 0.3f);
            currentExplodeDistance++;
        }
        else
        {
            if (currentExplodeDistance > (int)maxExploidType)
            {
                for (int i = 0; i < explodeChipList.Count; i++)
                {
                    Chip chip = explodeChipList[i];
                    if (chip.Status == ChipStatus.Died)
                    {
                        chip.RemoveFromGame();
                    }
                    else
                    {
                        chip.Status = ChipStatus.Normal;
                    }
                }

                TouchDisableSwitch = false;
            }
            else
            {
                Invoke("BlastOneDistanceWhenLightning", 0.07f);                
            }
        }

    }

    /// <summary>
    /// Resolves a strike on basic chips. Each struck chip that died affects its neighbours, leaves
    /// the board, and hits the gem block under it or else plays an explode effect; the rest return
    /// to Normal. Then the bolts stop, touch is re-enabled, and the lightning bomb itself is
    /// removed the same way.
    /// </summary>
    private void BlastLightningChip()
    {

        for (int i = 0; i < explodeChipList.Count; i++)
        {
            Chip chip = explodeChipList[i];
            if (chip.Status == ChipStatus.Died)
            {
                chip.AffectAround();
                chip.RemoveFromGame();
                GemBlock gemBlock = GameRoot.Instance.GemBlockMatrix[chip.CoordinateInShowMatrix.x, chip.CoordinateInShowMatrix.y];
                if (gemBlock != null)
                {
                    gemBlock.Affected();
                }
                else
                {
                    EffectManager.Instance.PlayChipExplodeEffect(chip.CoordinateInShowMatrix.x, chip.CoordinateInShowMatrix.y);
                }
            }
            else
            {
                chip.Status = ChipStatus.Normal;
            }
        }

        for (int i = 0; i < lightningEffectList.Count;i++)
        {
            lightningEffectList[i].StopPlay();
        }

        TouchDisableSwitch = false;
        AffectAround();
        RemoveFromGame();
        GemBlock ownGemBlock = GameRoot.Instance.GemBlockMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y];
        if (ownGemBlock != null)
        {
            ownGemBlock.Affected();
        }
        else
        {
            EffectManager.Instance.PlayChipExplodeEffect(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y);
        }

        AudioManager.Instance.PlayTone(ToneType.bomb5_end);
    }

    

    /// <summary>
    /// Recursive: each bomb adds its reach to the shared matrices. A cell within reach always
    /// counts one more hit, but it takes the bomb's distance only if that is nearer than any
    /// distance recorded so far. Only then is a bomb standing there chained in, with its own reach
    /// measured from its own cell. The origin is added to bombList first, so finding itself at
    /// distance 0 does not recurse.
    /// </summary>
    private void MarkBombExplosionArea(ChipBomb pBomb)
    {      
        Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        bombList.Add(pBomb);
        ExploidType bombExploidType = pBomb.exploidType;
        if (maxExploidType < bombExploidType)
        {
            maxExploidType = bombExploidType;
        }
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                int dist = DataCenter.Instance.DistMatrix[pBomb.CoordinateInShowMatrix.x, pBomb.CoordinateInShowMatrix.y, i, j];
                if (dist <= (int)pBomb.ExploidType && cellMatrix[i, j] != null && cellMatrix[i, j].existence)
                {
                    affectedTimeMatrix[i, j]++;
                    if (dist < distMatrix[i, j])
                    {
                        distMatrix[i, j] = dist;
                        Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];
                        if (chip != null && chip.Explosible() && chip.type != ChipType.Lighting && !bombList.Contains((ChipBomb)chip))
                        {
                            MarkBombExplosionArea((ChipBomb)chip);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Sets the Explode status and plays the hit clip from a random point in its first half.
    /// </summary>
    public void PlayShandianHitByShandian()
    {
        this.status = ChipStatus.Explode;
        animator.Play("bomb_shandian_hited", -1, Random.Range(0f, 0.5f));
        AudioManager.Instance.PlayTone(ToneType.bomb5_start);
    }

    public void LightningExplode()
    {
        EffectManager.Instance.PlayBombExplosionEffect(this, transform.localPosition, 0);
        this.status = ChipStatus.Died;
        this.rootTransform.gameObject.SetActive(false);
        // The null check covers a bomb that never built its own bolt list, such as the target of a
        // double lightning.
        for (int i = 0; lightningEffectList != null && i < lightningEffectList.Count; i++)
        {
            lightningEffectList[i].StopPlay();
        }
    }

    /// <summary>
    /// Moves the lightning bomb's renderers onto the Flying and Effects layers, and LightningFlyEnd
    /// puts them back; other bomb types are left as they are.
    /// </summary>
    public void LightningFlyStart()
    {
        if (type == ChipType.Lighting)
        {
            this.transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Flying";
            this.transform.Find("root/dianhu").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Flying";
            this.transform.Find("root/yingzi").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Effects";
        }
    }

    public void LightningFlyEnd()
    {
        if (type == ChipType.Lighting)
        {
            this.transform.Find("root/sprite").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Chip";
            this.transform.Find("root/dianhu").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Chip";
            this.transform.Find("root/yingzi").gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Shadow";
        }
    }
}

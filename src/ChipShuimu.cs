/*
 * Spawns and moves pieces tied to fixed spawn cells. AddJellyfish builds one JellyfishCell per
 * existing map cell whose jellyFish value is set, and spawns at once where the born counter is
 * zero. Each move, DecreaseMoveCounter counts down born and reborn counters. SwimAllShuimu then
 * spawns on cells whose counters have run out and moves each live piece up by swapping it with the
 * chip above; a piece with no existing cell above ends the game as a fail. All state here is
 * static, and Reset clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Per spawn cell: grid position, moves left before the first spawn, moves left before a respawn,
/// and the live piece or null.
/// </summary>
public class JellyfishCell
{
    public int i;
    public int j;
    public int bornCounter;
    public int reBornCounter;
    public ChipShuimu chipShuimu;

    public JellyfishCell(int pi, int pj, int pBornCounter, int pRebornCounter)
    {
        i = pi;
        j = pj;
        bornCounter = pBornCounter;
        reBornCounter = pRebornCounter;
        chipShuimu = null;
    }
}
public class ChipShuimu : ChipBasic
{
    /// <summary>
    /// Live piece count: Init increments it and DoCollectShuimu decrements it. It is compared with
    /// jellyfishMaxCount to pause respawn countdowns.
    /// </summary>
    public static int ChipShuimuCounter = 0;
	public static List<JellyfishCell> JellyfishCellList = new List<JellyfishCell>();
    /// <summary>
    /// True from the start of a swim swap until its tween completes.
    /// </summary>
    public static bool ShuimuSwimTouchSwitch =false;
    /// <summary>
    /// Set by DecreaseMoveCounter when countdowns run, and cleared at the start of SwimAllShuimu.
    /// </summary>
    public static bool ShuimuSwimSwitch =false;
	public static bool ChipShuimuEnough =false;

	public static void Reset()
	{
		ChipShuimuCounter=0;
		ChipShuimuEnough=false;
		ShuimuSwimTouchSwitch=false;
		ShuimuSwimSwitch=false;
		JellyfishCellList.Clear();
	}

    public static void DecreaseMoveCounter()
    {
        // Once the collect goal is met, no countdowns run and the home marker is hidden.
        if (LevelInfoWrapper.Instance.IsShuimuCollectEnough())
        {
            ShuimuSwimSwitch = false;
            MainGameUIManager.Instance.SetShuimuHomeInvisible();
            return;
        }
        ShuimuSwimSwitch = true;
        for (int i = 0; i < JellyfishCellList.Count; i++)
        {
            JellyfishCell tJellyfishCell = JellyfishCellList[i];
            // The born counter runs first; the reborn counter runs only after born is zero and the
            // cell has no live piece. For example, with born 2 and reborn 0, two moves bring born
            // to 0, and the next swim can spawn there.
            if (tJellyfishCell.bornCounter > 0)
            {
                tJellyfishCell.bornCounter -= 1;
            }
            else
            {
                if (tJellyfishCell.chipShuimu == null)
                {
                    if (tJellyfishCell.reBornCounter > 0)
                    {
                        // While the live count is at the level maximum, respawn countdowns pause.
                        if (ChipShuimuCounter < DataCenter.Instance.CurrentLevel.jellyfishMaxCount)
                        {
                            tJellyfishCell.reBornCounter -= 1;
                        }
                    }
                }
            }
        }
    }

    public static void SwimAllShuimu()
    {
        int tMaxY = 0;
        Chip tChip = null;
        ShuimuSwimSwitch = false;
        if (LevelInfoWrapper.Instance.IsShuimuCollectEnough())
        {
            return;
        }
        for (int i = 0; i < JellyfishCellList.Count; i++)
        {
            JellyfishCell tJellyfishCell = JellyfishCellList[i];
            // An empty cell spawns only when both counters are at or below zero.
            if (tJellyfishCell.chipShuimu == null)
            {
                if (tJellyfishCell.bornCounter <= 0)
                {
                    if (tJellyfishCell.reBornCounter <= 0)
                    {
                        // A free slot gets a piece of random type. An occupied slot is taken over
                        // only if its chip is ChipBasic, and the new piece copies that chip's
                        // type. Any other occupant blocks the spawn until a later swim.
                        if (GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j] == null)
                        {
                            ChipType tType = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithoutTrash();
                            ChipShuimu tChipShuimu = GameRoot.Instance.CreateChip(ChipType.Shuimu, tJellyfishCell.i, tJellyfishCell.j, GameRoot.Instance.transform) as ChipShuimu;
                            tChipShuimu.Init(tType, tJellyfishCell);
                            GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j] = tChipShuimu;
                            tChipShuimu.CoordinateInShowMatrix.Set(tJellyfishCell.i, tJellyfishCell.j);
                            tJellyfishCell.chipShuimu = tChipShuimu;
                            tChipShuimu.StandStill();
                            // The reborn counter goes back to the level value right after
                            // spawning.
                            tJellyfishCell.reBornCounter = DataCenter.Instance.CurrentLevel.jellyfishRebornMovesCount;
                        }
                        else if (GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j] != null
                            && GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j].Category == ChipCategory.ChipBasic)
                        {
                            ChipShuimu tChipShuimu = GameRoot.Instance.CreateChip(ChipType.Shuimu, tJellyfishCell.i, tJellyfishCell.j, GameRoot.Instance.transform) as ChipShuimu;
                            // Init reads the old chip's type before RemoveFromGame is called on
                            // it; the slot is then overwritten with the new piece.
                            tChipShuimu.Init(GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j].type, tJellyfishCell);
                            GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j].RemoveFromGame();
                            GameRoot.Instance.ChipsMatrixForShow[tJellyfishCell.i, tJellyfishCell.j] = tChipShuimu;
                            tChipShuimu.CoordinateInShowMatrix.Set(tJellyfishCell.i, tJellyfishCell.j);
                            tJellyfishCell.chipShuimu = tChipShuimu;
                            tChipShuimu.StandStill();
                            tJellyfishCell.reBornCounter = DataCenter.Instance.CurrentLevel.jellyfishRebornMovesCount;
                        }
                    }
                }

            }
            else
            {
                // Pieces swim in list order. tMaxY keeps the piece with the largest y read right
                // after SwimUp, and because of <= a tie goes to the later cell in the list.
                tJellyfishCell.chipShuimu.SwimUp();
                if (tMaxY <= tJellyfishCell.chipShuimu.CoordinateInShowMatrix.y)
                {
                    tMaxY = tJellyfishCell.chipShuimu.CoordinateInShowMatrix.y;
                    tChip = tJellyfishCell.chipShuimu;
                }
            }
        }
        if (tChip != null)
        { 
            // The home marker is placed at that piece's world x.
            MainGameUIManager.Instance.SetShuimuHomePositionX(tChip.transform.position.x);
        }
    }

    public static void AddJellyfish()
    {
        Cell[,] tCellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        Chip[,] tChipMatrix = GameRoot.Instance.ChipsMatrixForShow;

        // i is the outer loop, so the list is ordered by x, then by y.
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (tCellMatrix[i, j] == null) continue;
                if (tCellMatrix[i, j].existence == false) continue;
                if (tCellMatrix[i, j].jellyFish == Utility.DATANULL) continue;

                JellyfishCell tJellyfishCell = new JellyfishCell(i, j, DataCenter.Instance.CurrentLevel.jellyfishBornMovesCount, 0);
                JellyfishCellList.Add(tJellyfishCell);
            }
        }

        for (int i = 0; i < JellyfishCellList.Count; i++)
        {
            JellyfishCell tJellyfishCell = JellyfishCellList[i];
            // Every cell starts with the level's jellyfishBornMovesCount, so a cell spawns here
            // only when that count is 0.
            if (tJellyfishCell.bornCounter == 0)
            {
                if (tChipMatrix[tJellyfishCell.i, tJellyfishCell.j] == null)
                {
                    ChipType tType = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithoutTrash();
                    ChipShuimu tChipShuimu = GameRoot.Instance.CreateChip(ChipType.Shuimu, tJellyfishCell.i, tJellyfishCell.j, GameRoot.Instance.transform) as ChipShuimu;
                    tChipShuimu.Init(tType, tJellyfishCell);
                    tChipMatrix[tJellyfishCell.i, tJellyfishCell.j] = tChipShuimu;
                    tChipShuimu.CoordinateInShowMatrix.Set(tJellyfishCell.i, tJellyfishCell.j);
                    tJellyfishCell.chipShuimu = tChipShuimu;
                    tChipShuimu.StandStill();
                }
                else if (tChipMatrix[tJellyfishCell.i, tJellyfishCell.j].Category == ChipCategory.ChipBasic)
                {
                    ChipShuimu tChipShuimu = GameRoot.Instance.CreateChip(ChipType.Shuimu, tJellyfishCell.i, tJellyfishCell.j, GameRoot.Instance.transform) as ChipShuimu;
                    tChipShuimu.Init(tChipMatrix[tJellyfishCell.i, tJellyfishCell.j].type, tJellyfishCell);
                    tChipMatrix[tJellyfishCell.i, tJellyfishCell.j].RemoveFromGame();
                    tChipMatrix[tJellyfishCell.i, tJellyfishCell.j] = tChipShuimu;
                    tChipShuimu.CoordinateInShowMatrix.Set(tJellyfishCell.i, tJellyfishCell.j);
                    tJellyfishCell.chipShuimu = tChipShuimu;
                    tChipShuimu.StandStill();
                }
            }
        }
    }

    /// <summary>
    /// The type drives the animator's "type" parameter, and each Init counts one more live piece.
    /// </summary>
    public void Init(ChipType pType, JellyfishCell pJellyfishCell)
    {
        animator.SetInteger("type", (int)pType);
        this.type = pType;
        this.jellyfishCell = pJellyfishCell;
        ++ChipShuimuCounter;
    }

    public override void Selected()
    {
        IsSelected = true;
    }

    public override void DeSelected()
    {
        IsSelected = false;
    }

    public void SwimUp()
    {
        Cell[,] tCellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        bool tIsDone = true;
        int tStartY = CoordinateInShowMatrix.y + 1;
        int tStartX = CoordinateInShowMatrix.x;
        // Scans every row above in this column, and any existing cell means the piece can still
        // rise. For example, at y=5 with height 9, rows 6 to 8 are checked; if none exists, the
        // game ends.
        for (int i = tStartY; i < Utility.MapHeight; i++)
        {
            if (tCellMatrix[tStartX, i] == null) continue;
            if (tCellMatrix[tStartX, i].existence == false) continue;
            tIsDone = false;
            break;
        }

        if (tIsDone == true)
        {
            // Marks the move done, pauses the main loop and shows the fail screen; the piece does
            // not move.
            GameRoot.Instance.IsMoveDone = true;
			GameRoot.Instance.PauseMainLoop = true;
            GameSceneUIManager.Instance.ShowEndGameFailUI(EndGameFailUIManager.EndGameFailType.ShuimuRun);
            return;
        }

        // Only the chip directly above is considered. If it is null or not swapable, or is a
        // ChipBasic tied to a JellyfishCell, the piece stays put this turn.
        Chip tChip = GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, tStartY];
        if (tChip != null && tChip.Swapable() == true)
        {
            if (tChip.Category != ChipCategory.ChipBasic || (tChip as ChipBasic).JellyfishCell == null)
            {
                ShuimuSwimTouchSwitch = true;
                Swap();
                tChip.Swap();
                Sequence tSequenceUp = DOTween.Sequence();
                // Both chips tween to each other's positions over 0.3 seconds, and grid
                // coordinates are exchanged only when the lower chip's tween completes.
                tSequenceUp.Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[tChip.CoordinateInShowMatrix.x, tChip.CoordinateInShowMatrix.y], 0.3f).SetEase(Ease.InOutQuint));

                Sequence tSequenceDown = DOTween.Sequence();
                tSequenceDown.Append(tChip.transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y], 0.3f).SetEase(Ease.InOutQuint))
                .OnComplete(()=>
                    {
                        ExchangePosition(tChip.CoordinateInShowMatrix);
                        SwapOver();
                        tChip.SwapOver();
                        ShuimuSwimTouchSwitch = false;
                    });

            }
        }
    }

    public override void FlashCasually()
    {
    }

    public override void Match()
    {
        status = ChipStatus.Died;
        // Freeing the cell and restarting its reborn count lets SwimAllShuimu respawn here after
        // that many moves.
        jellyfishCell.chipShuimu = null;
        jellyfishCell.reBornCounter = DataCenter.Instance.CurrentLevel.jellyfishRebornMovesCount;
        RemoveFromGame();
    }

    public override void Explode()
    {
        // Explode, LightningHit and ExplodeByLightning only mark the piece Died; unlike Match,
        // they do not free the cell or collect the piece here.
        status = ChipStatus.Died;
    }

    public override void LightningHit()
    {
        status = ChipStatus.Died;
    }

    public override void ExplodeByLightning()
    {
        status = ChipStatus.Died;
    }

    public override void RemoveFromGame()
    {
        DoCollectShuimu();
    }

    public void DoCollectShuimu()
    {
        ((transform.Find("root/sprite")).gameObject.GetComponent<SpriteRenderer>()).sortingLayerName = "Flying"; 
        GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;

		// While the goal is still open, the object goes to the collection effect; once the goal is
		// met it is removed directly. Either way the counter drops and the cell is freed.
		if (!LevelInfoWrapper.Instance.IsShuimuCollectEnough())
        {
            EffectManager.Instance.CollectionShuimu(gameObject);
        }
        else
        {
            RemoveObject();
        }
        --ChipShuimuCounter;
        jellyfishCell.chipShuimu = null;
    }

    public override void MatchTips()
    {
    }
}

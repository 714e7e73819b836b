/*
 * Represents one piece on the board grid. It tracks the ice, lock and box layers that limit what
 * the piece can do, and runs a small state machine of sleeping, standing, falling and landing.
 * ManualUpdate is driven from outside each frame; it moves the piece down, diagonally, through a
 * portal or across a gap whenever the cell it targets is empty in
 * GameRoot.Instance.ChipsMatrixForShow. That shared matrix and each chip's CoordinateInShowMatrix
 * must be kept in step, and every move or swap method rewrites both. DoSwap animates a player swap
 * with DOTween and either reverts it or commits it through ExchangePosition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class Chip : MonoBehaviour
{
	/// <summary>
	/// Seconds a piece takes to fall one cell. Each further cell in an unbroken fall is shortened
	/// by ChipFallDownTimeStep (see DoMoveWhenFallen).
	/// </summary>
	public static float ChipFallDownTime = 0.2f;
	public static float ChipFallDownTimeStep = 0.02f;
	public static float ChipEntryPortalTime = 0.3f;
	public static float ChipExitPortalTime = 0.3f;
	public static Vector3 PortalShift = new Vector3(0, Utility.ChipWidthInWorldSpace*0.6f, 0);
	/// <summary>
	/// One cell step in local space. Falling lowers y, so "down" is the negative y axis and the
	/// diagonals also change x by one chip width.
	/// </summary>
	public static Vector3 DownDirection = new Vector3(0, -Utility.ChipWidthInWorldSpace, 0);
	public static Vector3 DownLeftDirection = new Vector3(-Utility.ChipWidthInWorldSpace, -Utility.ChipWidthInWorldSpace, 0);
	public static Vector3 DownRightDirection = new Vector3(Utility.ChipWidthInWorldSpace, -Utility.ChipWidthInWorldSpace, 0);
	/// <summary>
	/// Offsets of 0.6 chip widths below the entry cell and above the exit cell, used as the hidden
	/// end points of the portal and gap tweens.
	/// </summary>
	public static Vector3 PortalEntryShift = new Vector3(0, -Utility.ChipWidthInWorldSpace*0.6f, 0);
	public static Vector3 PortalExitShift = new Vector3(0, Utility.ChipWidthInWorldSpace*0.6f, 0);
	public Animator animator;
	[HideInInspector]
	public ChipRestrictIce chipIce;
	[HideInInspector]
	public ChipRestrictLock chipLock;
	[HideInInspector]
	public ChipRestricBox chipBox;
	public ChipType type;
	/// <summary>
	/// Layer counts set by AddIce and AddLock. Locks stop falling and swapping, while ice only
	/// stops swapping and matching-related explosions.
	/// </summary>
	protected int ices = 0;
	protected int locks = 0;
	/// <summary>
	/// Remaining box layers. Every check treats a negative value as "no box", and Affected counts
	/// it down from the nested value passed to AddBox.
	/// </summary>
	protected int box = Utility.DATANULL;
	public bool explosible = false;
	protected bool reshufflable = true;
	protected ChipStatus status = ChipStatus.Normal;
	public ChipCategory category = ChipCategory.ChipBasic;
	protected bool isSwapChip = false;
	protected bool IsSelected = false;
	public Vector2Int CoordinateInShowMatrix;
	/// <summary>
	/// True when nothing below can let this piece fall further. ManualUpdate reads it on the piece
	/// above to decide whether that piece lands or keeps falling, so it works as a chain from the
	/// bottom up.
	/// </summary>
	private bool atFinalPosition = true;

	/// <summary>
	/// Timing for the current movement segment: seconds left in it, its full length, and how many
	/// cells have been chained in this fall.
	/// </summary>
	private float moveTimeLeft;
	private float totalMoveTime;
	private float moveRepeatCount;
	/// <summary>
	/// Movement state read by ManualUpdate. Sleep is ignored there and is used while a DOTween
	/// animation owns the transform.
	/// </summary>
	public enum ChipActionFlow
	{
		Sleep,
		StandStill,
		Fallen,
		FallenEnd
	}
	public enum ChipStatus
	{
		Normal,
		Match,
		Swap,
		Explode,
		BombGenerate,
		Died,
		Shuffle,
		PassGap
	}
	private ChipActionFlow currentActionFlow = ChipActionFlow.StandStill;
	private Vector3 currentMoveVector;


	public int Ices
	{
		get
		{
			return ices;
		}
	}
	public int Locks
	{
		get
		{
			return locks;
		}
	}
	public int Box
	{
		get
		{
			return box;
		}
		set
		{
			box = value;
		}
	}
	public bool Reshufflable
	{
		get
		{
			return reshufflable;
		}
		set
		{
			reshufflable = value;
		}
	}
	public ChipStatus Status
	{
		get
		{
			return status;
		}
		set
		{
			status = value;
		}
	}
	public ChipCategory Category
	{
		get
		{
			return category;
		}
	}
	public bool IsSwapChip
	{
		get
		{
			return isSwapChip;
		}
		set
		{
			isSwapChip = value;
		}
	}

	/// <summary>
	/// Ice does not block falling; only locks or an intact box do.
	/// </summary>
	public virtual bool Moveable()
	{
		return locks == 0 && box < 0;
	}
	/// <summary>
	/// A piece can be part of a match only while it is idle, has no special status and has no box.
	/// Ice and locks do not prevent it.
	/// </summary>
	public virtual bool Matchable()
	{
		return currentActionFlow == ChipActionFlow.StandStill && status == ChipStatus.Normal && box < 0;
	}
	/// <summary>
	/// An overload taking a Chip, not an override of object.Equals. Two pieces are equal only when
	/// their types match and neither has a box.
	/// </summary>
	public virtual bool Equals(Chip pChip)
	{
		return type == pChip.type && box < 0 && pChip.Box < 0;
	}
	/// <summary>
	/// Swapping needs every restriction cleared, unlike Moveable, which allows ice.
	/// </summary>
	public virtual bool Swapable()
	{
		return currentActionFlow == ChipActionFlow.StandStill && status == ChipStatus.Normal && ices == 0 && locks == 0 && box < 0;
	}
	/// <summary>
	/// The field explosible marks the piece as a special piece. The method adds the conditions
	/// under which it may actually go off now.
	/// </summary>
	public virtual bool Explosible()
	{
		return explosible && locks <= 0 && ices <= 0 && status == ChipStatus.Normal && box < 0;
	}


	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
	public virtual void Show()
	{
		gameObject.SetActive(true);
	}
	public void Sleep()
	{
		currentActionFlow = ChipActionFlow.Sleep;
	}
	public bool IsSleep()
	{
		return currentActionFlow == ChipActionFlow.Sleep;
	}
	public bool IsFallen()
	{
		return currentActionFlow == ChipActionFlow.Fallen;
	}
	public void StandStill()
	{
		currentActionFlow = ChipActionFlow.StandStill;
	}
	public bool IsStandStill()
	{
		return currentActionFlow == ChipActionFlow.StandStill;
	}
	public void Swap()
	{
		status = ChipStatus.Swap;
	}
	public void SwapOver()
	{
		status = ChipStatus.Normal;
	}
	public virtual void Selected()
	{
		AudioManager.Instance.PlayTone(ToneType.chip_fall);
		IsSelected = true;
	}
	public virtual void DeSelected()
	{
		IsSelected = false;		
	}

	public virtual void Explode()
	{
	}
	public virtual void ExplodeByLightning()
	{
	}
	public virtual void LightningHit()
	{
	}
	public virtual void MarkExplode(Chip pTarget = null)
	{
	}
	public virtual void Match()
	{
	}
	public virtual void MarkMatch()
	{
	}
	/// <summary>
	/// Peels one box layer per hit. For example, AddBox with nested 1 sets box to 1; the first hit
	/// leaves 0, which still counts as boxed, and the second leaves -1, which frees the piece.
	/// </summary>
	public virtual void Affected()
	{		
		if (box >= 0)
		{
			box--;
			chipBox.Broke();
		}
	}
	public virtual void DefaultAnimation()
	{
	}
	/// <summary>
	/// Returns the piece to the pool without touching ChipsMatrixForShow, so the caller must clear
	/// the cell. It also drops the player's selection if this piece held it.
	/// </summary>
	public virtual void RemoveObject()
	{
		ChipPoolManager.Instance.AddToPool(this);
		if (GameRoot.Instance != null && IsSelected)
		{
			GameRoot.Instance.ResetSelectIndex();
		}
	}
	/// <summary>
	/// Clears this piece's cell in the shared matrix before pooling it, unlike RemoveObject.
	/// </summary>
	public virtual void RemoveFromGame()
	{
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
		ChipPoolManager.Instance.AddToPool(this);
	}
	public virtual void GenerateBomb(int pMatchCount)
	{		
	}
	public virtual void MoveStart()
	{		
	}
	public virtual void MoveEnd()
	{
	}
	public virtual void ShuffleStart()
	{
	}
	public virtual void ShuffleEnd()
	{
	}
	public virtual void ResetChipStatus()
	{
	}
	public virtual void Touched()
	{
	}

	/// <summary>
	/// Calls Affected on the up to four orthogonal neighbours. Each index is range-checked against
	/// the map size, and empty cells are skipped, so edge and corner pieces hit fewer neighbours.
	/// </summary>
	public virtual void AffectAround()
	{
		Chip neighbour = null;
		if (CoordinateInShowMatrix.x - 1 >= 0)
		{
			neighbour = GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x - 1, CoordinateInShowMatrix.y];
			if (neighbour != null)
			{
				neighbour.Affected();
			}
		}
		if (CoordinateInShowMatrix.x + 1 < Utility.MapWidth)
		{
			neighbour = GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x + 1, CoordinateInShowMatrix.y];
			if (neighbour != null)
			{
				neighbour.Affected();
			}
		}
		if (CoordinateInShowMatrix.y - 1 >= 0)
		{
			neighbour = GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y - 1];
			if (neighbour != null)
			{

				neighbour.Affected();
			}
		}
		if (CoordinateInShowMatrix.y + 1 < Utility.MapHeight)
		{
			neighbour = GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y + 1];
			if (neighbour != null)
			{
				neighbour.Affected();
			}
		}
	}
	/// <summary>
	/// Spawns the ice overlay as a child centred on the piece, and sets the ice count to the given
	/// layer count. AddLock below follows the same pattern.
	/// </summary>
	public virtual void AddIce(GameObject prefab, int layer)
	{
		GameObject ice = GameObject.Instantiate(prefab);
		ice.transform.SetParent(transform);
		ice.transform.localPosition = Vector3.zero;
		ice.transform.localScale = Vector3.one;
		chipIce = ice.GetComponent<ChipRestrictIce>();
		chipIce.Init(layer, this);
		ices = layer;
	}
	public virtual void AddLock(GameObject prefab, int layer)
	{
		GameObject newLock = GameObject.Instantiate(prefab);
		newLock.transform.SetParent(transform);
		newLock.transform.localPosition = Vector3.zero;
		newLock.transform.localScale = Vector3.one;
		chipLock = newLock.GetComponent<ChipRestrictLock>();
		chipLock.Init(layer, this);
		locks = layer;
	}
	/// <summary>
	/// Spawns the box overlay and sets box to nested. Any nested value of 0 or more makes the piece
	/// count as boxed.
	/// </summary>
	public virtual void AddBox(ChipRestricBox prefab, int nested)
	{
		chipBox = GameObject.Instantiate(prefab);
		chipBox.transform.SetParent(transform);
		chipBox.transform.localPosition = Vector3.zero;
		chipBox.transform.localScale = Vector3.one;
		chipBox.Init(nested, this);
		box = nested;
	}
	/// <summary>
	/// Schedules a delayed flash through Invoke. Status is checked both when scheduling and when
	/// the flash runs, so a piece that started matching in between does not flash.
	/// </summary>
	public void FlashCasually(float pDelayTime)
	{
		if (status == ChipStatus.Normal)
		{
			Invoke("FlashCasually", pDelayTime);
		}
	}
	public virtual void FlashCasually()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("basic_flash");
		}
	}
	public virtual void MatchTips()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("match_tips");
		}
	}
	public void MatchTipsDown()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("match_tips_down");
		}
	}
	public void MatchTipsLeft()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("match_tips_left");
		}
	}
	public void MatchTipsUp()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("match_tips_up");
		}
	}
	public void MatchTipsRight()
	{
		if (status == ChipStatus.Normal)
		{
			animator.Play("match_tips_right");
		}
	}
	public bool AtFinalPosition
	{
		get
		{
			return atFinalPosition;
		}
		set
		{
			atFinalPosition = value;
		}
	}
	public ChipActionFlow CurrentActionFlow
	{
		get
		{
			return currentActionFlow;
		}
	}
	/// <summary>
	/// Starts a player swap toward pTargetPosition, whose cell may be empty (pTargetChip null). The
	/// matrix is written as if the swap has already happened, both pieces tween over 0.3 s, and on
	/// completion the code either tweens back or commits the swap. CoordinateInShowMatrix is not
	/// changed until ExchangePosition runs.
	/// </summary>
	public void DoSwap(Vector2Int pTargetPosition, Chip pTargetChip)
	{
		AudioManager.Instance.PlayTone(ToneType.chip_switch);
		// Setting both statuses to Swap makes Matchable, Swapable and Moveable-based falling in
		// ManualUpdate skip these pieces during the tween.
		Swap();
		if (pTargetChip != null)
		{
			pTargetChip.Swap();
		}
		// Both branches put this piece into the target cell. Only with a real target is the origin
		// cell given to the other piece; with an empty target the origin still holds this piece.
		if (pTargetChip == null)
		{
			GameRoot.Instance.ChipsMatrixForShow[pTargetPosition.x, pTargetPosition.y] = this;
		}
		else
		{
			GameRoot.Instance.ChipsMatrixForShow[pTargetPosition.x, pTargetPosition.y] = this;
			GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = pTargetChip;
		}
		DOTween.Sequence().Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[pTargetPosition.x, pTargetPosition.y], 0.3f).SetEase(Ease.OutBack)).OnComplete(delegate()
			{
				if (pTargetChip == null)
				{
					GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
				}
				List<Chip> finalConnections = GameRoot.Instance.FindConnectionAroundPoint(pTargetPosition.x, pTargetPosition.y);
				List<Chip> currentConnections = GameRoot.Instance.FindConnectionAroundPoint(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y);
				if (pTargetChip == null)
				{
					GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = this;
				}
				// Reverts when no match forms and neither piece is special, or when a Lighting
				// piece goes to an empty cell or onto a trash piece, or when a trash piece goes
				// onto a Lighting piece.
				if ((!explosible && finalConnections.Count == 0 && currentConnections.Count == 0 && (pTargetChip == null || !pTargetChip.explosible)) || (type == ChipType.Lighting && (pTargetChip == null || pTargetChip.category == ChipCategory.ChipTrash)) || (category == ChipCategory.ChipTrash && pTargetChip != null && pTargetChip.type == ChipType.Lighting))
				{
					AudioManager.Instance.PlayTone(ToneType.chip_switch);
					// Moves this piece back and, once there, restores the original matrix layout
					// and statuses without counting a player move.
					DOTween.Sequence().Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y], 0.3f).SetEase(Ease.OutBack)).OnComplete(delegate()
						{
							GameRoot.Instance.ChipsMatrixForShow[pTargetPosition.x, pTargetPosition.y] = pTargetChip;
							GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = this;
							SwapOver();
							if (pTargetChip != null)
							{
								pTargetChip.SwapOver();
							}
							// IsMoveDone is set to false in both outcomes, presumably so the board
							// state is checked again.
							GameRoot.Instance.IsMoveDone = false;
						});
					if (pTargetChip != null)
					{
						DOTween.Sequence().Append(pTargetChip.transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[pTargetPosition.x, pTargetPosition.y], 0.3f).SetEase(Ease.OutBack));
					}
				}
				else
				{
					// Puts the pre-swap layout back first, because ExchangePosition reads the
					// target cell to find the other piece and then rewrites both cells and
					// coordinates itself.
					GameRoot.Instance.ChipsMatrixForShow[pTargetPosition.x, pTargetPosition.y] = pTargetChip;
					GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = this;
					ExchangePosition(pTargetPosition);
					SwapOver();
					if (pTargetChip != null)
					{
						pTargetChip.SwapOver();
					}
					if (explosible)
					{
						MarkExplode(pTargetChip);
					}
					if (finalConnections.Count > 0)
					{
						isSwapChip = true;
					}
					if (pTargetChip != null)
					{
						if (pTargetChip.explosible)
						{
							// When both pieces are Lighting, only this piece is marked via
							// MarkExplode above; the target is not marked a second time.
							if (type != ChipType.Lighting || pTargetChip.type != ChipType.Lighting)
							{								
								pTargetChip.MarkExplode(this);
							}
						}
						if (currentConnections.Count > 0)
						{
							pTargetChip.IsSwapChip = true;
						}
					}
					GameRoot.Instance.IsMoveDone = false;
					GameRoot.Instance.CountUserMove();
					GameRoot.Instance.JustSwapOver = true;
				}
			});

		// Runs at the same time as this piece's tween, moving the target piece into this piece's
		// original cell.
		if (pTargetChip != null)
		{
			DOTween.Sequence().Append(pTargetChip.transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y], 0.3f).SetEase(Ease.OutBack));
		}
	}
	/// <summary>
	/// Commits a move to pTarget. With a piece there, each piece is written into the other's cell
	/// and Swap is called on the two coordinate fields. With an empty cell, the origin is cleared
	/// and the coordinate is set directly.
	/// </summary>
	public void ExchangePosition(Vector2Int pTarget)
	{
		Chip targetChip = GameRoot.Instance.ChipsMatrixForShow[pTarget.x, pTarget.y];
		if (targetChip != null)
		{
			GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = targetChip;
			GameRoot.Instance.ChipsMatrixForShow[targetChip.CoordinateInShowMatrix.x, targetChip.CoordinateInShowMatrix.y] = this;
			targetChip.CoordinateInShowMatrix.Swap(ref this.CoordinateInShowMatrix);
		}
		else
		{
			GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
			GameRoot.Instance.ChipsMatrixForShow[pTarget.x, pTarget.y] = this;
			CoordinateInShowMatrix.Set(pTarget.x, pTarget.y);
		}
	}
	/// <summary>
	/// Puts tChip into this piece's cell and calls Swap on the two coordinate fields. This piece is
	/// not written back into the matrix anywhere.
	/// </summary>
	public void ReplaceWith(Chip tChip)
	{
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = tChip;
		tChip.CoordinateInShowMatrix.Swap(ref this.CoordinateInShowMatrix);
	}
	/// <summary>
	/// Per-frame step of the movement state machine. Portals are tried first, then a gap, then a
	/// straight fall, then diagonals. The first option taken ends the frame's decision with a
	/// break.
	/// </summary>
	public void ManualUpdate()
	{
		Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
		switch (currentActionFlow)
		{
			case ChipActionFlow.Sleep:
				break;
			case ChipActionFlow.StandStill:
				if (Moveable() && status == ChipStatus.Normal)
				{
					int i = CoordinateInShowMatrix.x;
					int j = CoordinateInShowMatrix.y;
					// Cells without data count as having no portal. A portal is followed only when
					// the cell's index is negative and registered in PortalDictionary, and only if
					// the exit cell is empty.
					int portalPair = cellMatrix[i, j] == null ? Utility.DATANULL : cellMatrix[i, j].portal_idx;
					if (portalPair < 0 && GameRoot.Instance.PortalDictionary.ContainsKey(portalPair))
					{
						PortalPair pair = GameRoot.Instance.PortalDictionary[portalPair];
						int exiti = pair.exit.x;
						int exitj = pair.exit.y;
						if (GameRoot.Instance.ChipsMatrixForShow[exiti, exitj] == null)
						{
							DoPassPortal(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y, exiti, exitj);
							break;
						}
					}

					// Row j - 1 is the cell below. Row 0 is the bottom, so pieces there never
					// start a fall.
					if (j - 1 >= 0)
					{
						if (cellMatrix[i, j - 1] != null)
						{
							if (!cellMatrix[i, j - 1].existence)
							{
								// A cell below that has data but no existence is a gap. A passable
								// gap is jumped when the cell two rows down is empty.
								if (cellMatrix[i, j - 1].passable && GameRoot.Instance.ChipsMatrixForShow[i, j - 2] == null)
								{
									DoPassGap(i, j, i, j - 2);
									break;
								}
							}
							else
							{
								// An empty cell below starts a straight fall. If the piece below
								// is fixed or has already settled, this piece is marked settled
								// too.
								if (GameRoot.Instance.ChipsMatrixForShow[i, j - 1] == null)
								{
									currentMoveVector = DownDirection;
									DoMoveWhenStandStill(i, j - 1);
									break;
								}
								else if (!GameRoot.Instance.ChipsMatrixForShow[i, j - 1].Moveable() || GameRoot.Instance.ChipsMatrixForShow[i, j - 1].atFinalPosition)
								{
									atFinalPosition = true;
								}
							}
						}
						// Diagonal slides happen only into empty cells that ChipFallenFlagMatrix
						// marks for that direction, with left checked before right.
						if (i - 1 >= 0 && GameRoot.Instance.ChipsMatrixForShow[i - 1, j - 1] == null && GameRoot.Instance.ChipFallenFlagMatrix[i - 1, j - 1] == ChipFallenFlag.DiagonalLeft)
						{
							currentMoveVector = DownLeftDirection;
							DoMoveWhenStandStill(i - 1, j - 1);
						}
						else if (i + 1 < Utility.MapWidth && GameRoot.Instance.ChipsMatrixForShow[i + 1, j - 1] == null && GameRoot.Instance.ChipFallenFlagMatrix[i + 1, j - 1] == ChipFallenFlag.DiagonalRight)
						{
							currentMoveVector = DownRightDirection;
							DoMoveWhenStandStill(i + 1, j - 1);
						}
					}
				}
				else
				{
					// Locked, boxed or busy pieces count as settled, so pieces above them can
					// land.
					atFinalPosition = true;
				}
				break;
			case ChipActionFlow.Fallen:
				// Moves currentMoveVector spread evenly over totalMoveTime. For example, one cell
				// over 0.2 s moves five chip widths per second times the frame's deltaTime.
				float timeLeft = moveTimeLeft - Time.deltaTime;
				if (timeLeft > 0)
				{
					transform.localPosition += currentMoveVector / totalMoveTime * Time.deltaTime;
					moveTimeLeft = timeLeft;
				}
				else
				{
					// Finishes the segment exactly. timeLeft is now zero or negative, and its
					// negative part is the overshoot passed on to the next segment or the landing.
					transform.localPosition += currentMoveVector / totalMoveTime * moveTimeLeft;
					if (status == ChipStatus.Normal)
					{
						int i = CoordinateInShowMatrix.x;
						int j = CoordinateInShowMatrix.y;
						int portalPair = cellMatrix[i, j] == null ? Utility.DATANULL : cellMatrix[i, j].portal_idx;
						if (portalPair < 0 && GameRoot.Instance.PortalDictionary.ContainsKey(portalPair))
						{
							PortalPair pair = GameRoot.Instance.PortalDictionary[portalPair];
							int exiti = pair.exit.x;
							int exitj = pair.exit.y;
							if (GameRoot.Instance.ChipsMatrixForShow[exiti, exitj] == null)
							{
								DoPassPortal(CoordinateInShowMatrix.x, CoordinateInShowMatrix.y, exiti, exitj);
								break;
							}
						}
						if (j - 1 >= 0)
						{
							if (cellMatrix[i, j - 1] != null)
							{
								if (!cellMatrix[i, j - 1].existence)
								{
									if (cellMatrix[i, j - 1].passable && GameRoot.Instance.ChipsMatrixForShow[i, j - 2] == null)
									{
										DoPassGap(i, j, i, j - 2);
										break;
									}
								}
								else
								{
									
									if (GameRoot.Instance.ChipsMatrixForShow[i, j - 1] == null)
									{
										currentMoveVector = DownDirection;
										DoMoveWhenFallen(i, j - 1, timeLeft);
										break;
									}
									else if (!GameRoot.Instance.ChipsMatrixForShow[i, j - 1].Moveable() || GameRoot.Instance.ChipsMatrixForShow[i, j - 1].atFinalPosition)
									{
										atFinalPosition = true;
									}
								}
							}
							if (i - 1 >= 0 && GameRoot.Instance.ChipsMatrixForShow[i - 1, j - 1] == null && GameRoot.Instance.ChipFallenFlagMatrix[i - 1, j - 1] == ChipFallenFlag.DiagonalLeft)
							{
								currentMoveVector = DownLeftDirection;
								DoMoveWhenFallen(i - 1, j - 1, timeLeft);
								break;
							}
							else if (i + 1 < Utility.MapWidth && GameRoot.Instance.ChipsMatrixForShow[i + 1, j - 1] == null && GameRoot.Instance.ChipFallenFlagMatrix[i + 1, j - 1] == ChipFallenFlag.DiagonalRight)
							{
								currentMoveVector = DownRightDirection;
								DoMoveWhenFallen(i + 1, j - 1, timeLeft);
								break;
							}
						}
						else
						{
							atFinalPosition = true;
						}
						// Nothing more to fall into: a settled piece starts the landing bounce,
						// while an unsettled one waits in StandStill and is tested again next
						// frame.
						if (atFinalPosition)
						{
							DoFallenEnd(timeLeft);
						}
						else
						{
							currentActionFlow = ChipActionFlow.StandStill;
						}
					}
					else
					{
						currentActionFlow = ChipActionFlow.StandStill;
					}
				}
				break;
			// Landing bounce. Once its time runs out with an upward vector, the piece snaps to its
			// exact grid position and MoveEnd is called.
			case ChipActionFlow.FallenEnd:
				timeLeft = moveTimeLeft - Time.deltaTime;
				if (timeLeft > 0)
				{
					transform.localPosition += currentMoveVector / totalMoveTime * Time.deltaTime;
					moveTimeLeft = timeLeft;
				}
				else
				{
					if (currentMoveVector.y > 0)
					{
						transform.localPosition += currentMoveVector / totalMoveTime * moveTimeLeft;
						currentActionFlow = ChipActionFlow.StandStill;
						transform.localPosition = DataCenter.Instance.ChipPositionMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y];
						MoveEnd();
					}
					else
					{
						// For a downward vector, finishes that part, turns the vector upward and
						// spends the overshoot on the upward part.
						transform.localPosition += currentMoveVector / totalMoveTime * moveTimeLeft;
						currentMoveVector = -DownDirection;
						transform.localPosition += currentMoveVector / totalMoveTime * (-timeLeft);
						moveTimeLeft -= -timeLeft;
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Starts a fresh fall from rest. The repeat count is reset so the first cell takes the full
	/// ChipFallDownTime.
	/// </summary>
	private void DoMoveWhenStandStill(int endi, int endj)
	{
		Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
		moveTimeLeft = ChipFallDownTime;
		totalMoveTime = ChipFallDownTime;
		moveRepeatCount = 0;
		// The destination is claimed in the matrix at once, before the piece visually arrives.
		// Other pieces therefore see it as occupied and cannot fall into it during the same frame.
		GameRoot.Instance.ChipsMatrixForShow[endi, endj] = this;
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
		CoordinateInShowMatrix.Set(endi, endj);
		// Predicts landing: the piece will settle if the new cell is on the bottom row, the cell
		// below has no data or is a gap, or the piece below is fixed or settled.
		if (endj - 1 < 0 || cellMatrix[endi, endj - 1] == null ||
			!cellMatrix[endi, endj - 1].existence ||
			(GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1] != null && (!GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1].Moveable() || GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1].atFinalPosition)))
		{
			atFinalPosition = true;
		}
		else
		{
			atFinalPosition = false;
		}
		currentActionFlow = ChipActionFlow.Fallen;
		MoveStart();
		if (IsSelected)
		{
			GameRoot.Instance.ResetSelectIndex();
		}
	}
	/// <summary>
	/// Chains another cell onto a fall that is already in progress, carrying the previous segment's
	/// overshoot so the motion does not stall for a frame.
	/// </summary>
	private void DoMoveWhenFallen(int endi, int endj, float time)
	{
		Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
		moveRepeatCount++;
		// Each chained cell is faster: the first chained cell takes 0.2 - 1 × 0.02 = 0.18 s and
		// the second takes 0.16 s.
		moveTimeLeft = ChipFallDownTime - moveRepeatCount * ChipFallDownTimeStep;
		totalMoveTime = ChipFallDownTime - moveRepeatCount * ChipFallDownTimeStep;
		// time is zero or negative, so -time is the overshoot. It is spent at once at the new
		// segment's speed and removed from the time left.
		transform.localPosition += (currentMoveVector / totalMoveTime) * (-time);
		moveTimeLeft -= -time;
		GameRoot.Instance.ChipsMatrixForShow[endi, endj] = this;
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
		CoordinateInShowMatrix.Set(endi, endj);
		if (endj - 1 < 0 || cellMatrix[endi, endj - 1] == null ||
			!cellMatrix[endi, endj - 1].existence ||
			(GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1] != null && (!GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1].Moveable() || GameRoot.Instance.ChipsMatrixForShow[endi, endj - 1].atFinalPosition)))
		{
			atFinalPosition = true;
		}
		else
		{
			atFinalPosition = false;
		}
	}
	/// <summary>
	/// Ends a fall. Ground pieces and iced pieces snap into place, while others start a small
	/// upward bounce.
	/// </summary>
	private void DoFallenEnd(float time)
	{
		AudioManager.Instance.PlayTone(ToneType.chip_fall);
		if (type == ChipType.Ground || ices > 0)
		{
			currentActionFlow = ChipActionFlow.StandStill;
			transform.localPosition = DataCenter.Instance.ChipPositionMatrix[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y];
			MoveEnd();
		}
		else
		{
			// The bounce rises at one chip width per 4 s for 0.12 s, which is 0.03 chip widths.
			// FallenEnd then snaps the piece back to its grid position.
			moveTimeLeft = ChipFallDownTime * 0.6f;
			totalMoveTime = ChipFallDownTime * 20;
			currentMoveVector = -DownDirection;
			if (moveTimeLeft < -time)
			{
				transform.localPosition += (currentMoveVector / totalMoveTime) * moveTimeLeft;
				currentMoveVector = -DownDirection;
				currentActionFlow = ChipActionFlow.FallenEnd;
			}
			else
			{
				transform.localPosition += (currentMoveVector / totalMoveTime) * (-time);
				moveTimeLeft -= -time;
				currentActionFlow = ChipActionFlow.FallenEnd;
			}
		}
		// Always set, so pieces above this one can settle on it.
		atFinalPosition = true;
	}
	/// <summary>
	/// Teleports the piece through a portal. The matrix and coordinate are updated at once, and
	/// Sleep with PassGap keeps ManualUpdate off the piece until the tween finishes.
	/// </summary>
	private void DoPassPortal(int starti, int startj, int endi, int endj)
	{
		GameRoot.Instance.ChipsMatrixForShow[endi, endj] = this;
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
		CoordinateInShowMatrix.Set(endi, endj);
		currentActionFlow = ChipActionFlow.Sleep;
		status = ChipStatus.PassGap;
		MoveStart();
		// The piece sinks below the entry cell while shrinking (0.06 s), jumps above the exit
		// (0.01 s), then drops into the exit cell while growing back from 0.07 s. OnComplete
		// restores the normal state.
		DOTween.Sequence().Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[starti, startj] + PortalEntryShift, 0.06f)).Insert(0, transform.DOScale(Vector3.zero, 0.06f)).Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[endi, endj] + PortalExitShift, 0.01f)).Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[endi, endj], 0.1f)).Insert(0.07f, transform.DOScale(Vector3.one, 0.1f)).OnComplete(delegate()
			{
				currentActionFlow = ChipActionFlow.StandStill;
				status = ChipStatus.Normal;
				MoveEnd();
			});
		if (IsSelected)
		{
			GameRoot.Instance.ResetSelectIndex();
		}
	}
	/// <summary>
	/// Same as DoPassPortal but jumps two rows down over a gap, with slower timings of 0.1 s, 0.01
	/// s and 0.2 s, and regrowth starting at 0.11 s.
	/// </summary>
	private void DoPassGap(int starti, int startj, int endi, int endj)
	{
		GameRoot.Instance.ChipsMatrixForShow[endi, endj] = this;
		GameRoot.Instance.ChipsMatrixForShow[CoordinateInShowMatrix.x, CoordinateInShowMatrix.y] = null;
		CoordinateInShowMatrix.Set(endi, endj);
		currentActionFlow = ChipActionFlow.Sleep;
		status = ChipStatus.PassGap;
		MoveStart();
		DOTween.Sequence().Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[starti, startj] + PortalEntryShift, 0.1f)).Insert(0, transform.DOScale(Vector3.zero, 0.1f)).Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[endi, endj] + PortalExitShift, 0.01f)).Append(transform.DOLocalMove(DataCenter.Instance.ChipPositionMatrix[endi, endj], 0.2f)).Insert(0.11f, transform.DOScale(Vector3.one, 0.2f)).OnComplete(delegate()
			{
				status = ChipStatus.Normal;
				currentActionFlow = ChipActionFlow.StandStill;
				MoveEnd();
			});
		if (IsSelected)
		{
			GameRoot.Instance.ResetSelectIndex();
		}
	}
}

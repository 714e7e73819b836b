/*
 * Implements a board piece that is never matched, swapped or moved, and instead turns the eight
 * cells around it one slot per step. A shared static countdown, LeftMovesToRotation, is lowered by
 * DecreaseMoveCounter and drawn on every registered whirlpool through ShowLeftMoveNumber.
 * RotateAllWhirlpool gives each whirlpool whirlpoolStepSize steps and starts RotateNearbyChip,
 * which shifts the ring in ChipsMatrixForShow, tweens the chips for WhirlpoolRotateTime and
 * schedules RotateComplete. RotateComplete snaps the chips into place and then either runs the
 * next step or sets PauseMainLoop false, reloads the countdown and resets the fallen flags. Init
 * must run to register an instance, and Reset clears the shared list and counter.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


public class ChipWhirlpool : Chip
{

	/// <summary>
	/// Shared by all whirlpools and shown on each of them; only the values 0 to 3 have a digit
	/// sprite.
	/// </summary>
	public static int LeftMovesToRotation;
	/// <summary>
	/// Steps left in this instance's current rotation. RotateAllWhirlpool loads it and each
	/// RotateComplete lowers it by one.
	/// </summary>
	private int LeftRotateSteps;

	GameObject sprite1;
	GameObject sprite2;
	WhirlPoolDirection rotateDirection;

	public Sprite number0;
	public Sprite number1;
	public Sprite number2;
	public Sprite number3;
	public SpriteRenderer numberSpriteRenderer;

	/// <summary>
	/// The eight neighbours stay in fields between RotateNearbyChip and RotateComplete, because the
	/// method called by Invoke takes no arguments and still has to know which chips to snap.
	/// </summary>
	Chip ringChip1;
	Chip ringChip2;
	Chip ringChip3;
	Chip ringChip4;
	Chip ringChip5;
	Chip ringChip6;
	Chip ringChip7;
	Chip ringChip8;

	/// <summary>
	/// Used both as the tween length and as the Invoke delay, so RotateComplete runs as the tweens
	/// end.
	/// </summary>
	static float WhirlpoolRotateTime = 0.7f;

	/// <summary>
	/// Holds every instance that ran Init. Because the list is static it lives across boards until
	/// Reset clears it.
	/// </summary>
	static List<ChipWhirlpool> whirlpoolList = new List<ChipWhirlpool>();

	/// <summary>
	/// Without this call, entries from an earlier board stay in the list and the static methods
	/// keep iterating them.
	/// </summary>
	public static void Reset ()
	{
		LeftMovesToRotation = 0;
		whirlpoolList.Clear ();
	}

	void Start ()
	{
		// Reads the shared count so that a whirlpool created partway through the countdown shows
		// the same digit as the others.
		ShowLeftMoveNumber (LeftMovesToRotation);
		fanAudioSource.clip = fanIdelAudioClip;
		fanAudioSource.Play ();
	}

	/// <summary>
	/// FindChild and Find return null when a child is missing, so a prefab without root/sprite1,
	/// root/sprite2 or root/number fails here with a null reference.
	/// </summary>
	public void Init (WhirlPoolDirection pDirection)
	{
		rotateDirection = pDirection;
		Transform root = transform.FindChild ("root");
		sprite1 = root.FindChild ("sprite1").gameObject;
		sprite2 = root.FindChild ("sprite2").gameObject;
        numberSpriteRenderer = root.Find("number").gameObject.GetComponent<SpriteRenderer>();

		// The animator receives the enum's integer value as its "direction" parameter.
		animator.SetInteger ("direction", (int)pDirection);


		switch (pDirection) {
		case WhirlPoolDirection.Clockwise:
			// Clockwise mirrors both sprites horizontally; anticlockwise leaves them as authored.
			sprite1.GetComponent<SpriteRenderer> ().flipX = true;
			sprite2.GetComponent<SpriteRenderer> ().flipX = true;
			break;
		case WhirlPoolDirection.Anticlockwise:
			break;
		default:
			break;
		}

		whirlpoolList.Add (this);
	}

	/// <summary>
	/// These three false results keep the whirlpool out of matches, swaps and moves, and the empty
	/// overrides below turn the base callbacks into no-ops.
	/// </summary>
	public override bool Matchable ()
	{
		return false;
	}

	public override bool Swapable ()
	{
		return false;
	}

	public override bool Moveable ()
	{
		return false;
	}

	public override void FlashCasually ()
	{
	}

	public override void Selected ()
	{
	}

	public override void DeSelected ()
	{
	}

	public override void Match ()
	{
	}

	public override void Affected ()
	{
	}

	public override void MarkMatch ()
	{
	}

	public static void ShowRotateLeftCount ()
	{
		for (int i = 0; i< whirlpoolList.Count; i++) {
			whirlpoolList [i].ShowLeftMoveNumber (ChipWhirlpool.LeftMovesToRotation);
		}

	}

	/// <summary>
	/// The counter is lowered only when at least one whirlpool exists, so a board without
	/// whirlpools keeps it at zero. The display refresh runs either way.
	/// </summary>
	public static void DecreaseMoveCounter ()
	{
		if (whirlpoolList.Count > 0) {
			LeftMovesToRotation--;
		}
		ShowRotateLeftCount ();
	}

	/// <summary>
	/// All whirlpools start together, and each one runs its own chain of steps through Invoke. With
	/// a whirlpoolStepSize of 2, each instance shifts twice and the second RotateComplete ends the
	/// chain. With a value of 0 or less, one step still runs because the decrement already leaves
	/// the count at or below zero.
	/// </summary>
	public static void RotateAllWhirlpool ()
	{

		for (int i = 0; i< whirlpoolList.Count; i++) {
			whirlpoolList [i].LeftRotateSteps = DataCenter.Instance.CurrentLevel.whirlpoolStepSize;
			whirlpoolList [i].RotateNearbyChip ();
		}

	}

	public void RotateNearbyChip ()
	{

		fanAudioSource.clip = fanWorkAudioClip;
		fanAudioSource.Play ();

		// The eight neighbours are all read into ringChip1..ringChip8 before any cell is overwritten,
		// so the cyclic shift below loses no chip. Empty cells stay null and are moved as gaps.
		ringChip1 = ringChip2 = ringChip3 = ringChip4 = ringChip5 = ringChip6 = ringChip7 = ringChip8 = null;
		// During the rotation the animator plays at triple speed; the final RotateComplete sets it
		// back to 1.
		animator.speed = 3.0f;

		// The position is read again on every step, so chips moved by the previous step are picked
		// up from their new cells.
		int xx = CoordinateInShowMatrix.x;
		int yy = CoordinateInShowMatrix.y;

		// ringChip1..ringChip8 go round the ring starting at (xx-1, yy+1), then (xx, yy+1),
		// (xx+1, yy+1), (xx+1, yy), and on to (xx-1, yy). The whirlpool needs a cell on every side
		// of it for these indices to exist in the matrix.
		ringChip1 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1];
		ringChip2 = GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1];
		ringChip3 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1];
		ringChip4 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy];
		ringChip5 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1];
		ringChip6 = GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1];
		ringChip7 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1];
		ringChip8 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy];

		if (rotateDirection == WhirlPoolDirection.Clockwise) {

			// Clockwise, each chip takes the next slot along the ring and ringChip8 wraps into
			// ringChip1's slot. For example, ringChip1 at (xx-1, yy+1) ends at (xx, yy+1). The matrix
			// cell and the chip's own coordinate are set together so that they agree.
			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1] = ringChip8;
			if (ringChip8 != null) {
				ringChip8.CoordinateInShowMatrix.Set (xx - 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1] = ringChip1;
			if (ringChip1 != null) {
				ringChip1.CoordinateInShowMatrix.Set (xx, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1] = ringChip2;
			if (ringChip2 != null) {
				ringChip2.CoordinateInShowMatrix.Set (xx + 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy] = ringChip3;
			if (ringChip3 != null) {
				ringChip3.CoordinateInShowMatrix.Set (xx + 1, yy);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1] = ringChip4;
			if (ringChip4 != null) {
				ringChip4.CoordinateInShowMatrix.Set (xx + 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1] = ringChip5;
			if (ringChip5 != null) {
				ringChip5.CoordinateInShowMatrix.Set (xx, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1] = ringChip6;
			if (ringChip6 != null) {
				ringChip6.CoordinateInShowMatrix.Set (xx - 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy] = ringChip7;
			if (ringChip7 != null) {
				ringChip7.CoordinateInShowMatrix.Set (xx - 1, yy);
			}

		} else {

			// Anticlockwise, each chip takes the previous slot and ringChip1 wraps into ringChip8's
			// slot at (xx-1, yy).
			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1] = ringChip2;
			if (ringChip2 != null) {
				ringChip2.CoordinateInShowMatrix.Set (xx - 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1] = ringChip3;
			if (ringChip3 != null) {
				ringChip3.CoordinateInShowMatrix.Set (xx, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1] = ringChip4;
			if (ringChip4 != null) {
				ringChip4.CoordinateInShowMatrix.Set (xx + 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy] = ringChip5;
			if (ringChip5 != null) {
				ringChip5.CoordinateInShowMatrix.Set (xx + 1, yy);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1] = ringChip6;
			if (ringChip6 != null) {
				ringChip6.CoordinateInShowMatrix.Set (xx + 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1] = ringChip7;
			if (ringChip7 != null) {
				ringChip7.CoordinateInShowMatrix.Set (xx, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1] = ringChip8;
			if (ringChip8 != null) {
				ringChip8.CoordinateInShowMatrix.Set (xx - 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy] = ringChip1;
			if (ringChip1 != null) {
				ringChip1.CoordinateInShowMatrix.Set (xx - 1, yy);
			}

		}

		// Each tween aims at the coordinate written above, so every chip glides to the
		// ChipPositionMatrix entry of its new cell. Null slots have nothing to animate.
		if (ringChip1 != null) {
			ringChip1.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip1.CoordinateInShowMatrix.x, ringChip1.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip2 != null) {
			ringChip2.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip2.CoordinateInShowMatrix.x, ringChip2.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip3 != null) {
			ringChip3.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip3.CoordinateInShowMatrix.x, ringChip3.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip4 != null) {
			ringChip4.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip4.CoordinateInShowMatrix.x, ringChip4.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}
		if (ringChip5 != null) {
			ringChip5.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip5.CoordinateInShowMatrix.x, ringChip5.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip6 != null) {
			ringChip6.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip6.CoordinateInShowMatrix.x, ringChip6.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip7 != null) {
			ringChip7.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip7.CoordinateInShowMatrix.x, ringChip7.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (ringChip8 != null) {
			ringChip8.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [ringChip8.CoordinateInShowMatrix.x, ringChip8.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		// Unity's Invoke finds the method by its name string, so renaming RotateComplete would
		// stop this call from reaching it without any compile error.
		Invoke ("RotateComplete", WhirlpoolRotateTime);
	}

	/// <summary>
	/// Setting localPosition directly puts each chip exactly on its cell, whatever state its tween
	/// is in at this moment.
	/// </summary>
	void RotateComplete ()
	{
		fanAudioSource.clip = fanIdelAudioClip;
		fanAudioSource.Play ();

		if (ringChip1 != null) {
			ringChip1.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip1.CoordinateInShowMatrix.x, ringChip1.CoordinateInShowMatrix.y];
		}

		if (ringChip2 != null) {
			ringChip2.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip2.CoordinateInShowMatrix.x, ringChip2.CoordinateInShowMatrix.y];
		}

		if (ringChip3 != null) {
			ringChip3.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip3.CoordinateInShowMatrix.x, ringChip3.CoordinateInShowMatrix.y];
		}

		if (ringChip4 != null) {
			ringChip4.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip4.CoordinateInShowMatrix.x, ringChip4.CoordinateInShowMatrix.y];
		}

		if (ringChip5 != null) {
			ringChip5.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip5.CoordinateInShowMatrix.x, ringChip5.CoordinateInShowMatrix.y];
		}

		if (ringChip6 != null) {
			ringChip6.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip6.CoordinateInShowMatrix.x, ringChip6.CoordinateInShowMatrix.y];
		}

		if (ringChip7 != null) {
			ringChip7.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip7.CoordinateInShowMatrix.x, ringChip7.CoordinateInShowMatrix.y];
		}
		if (ringChip8 != null) {
			ringChip8.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [ringChip8.CoordinateInShowMatrix.x, ringChip8.CoordinateInShowMatrix.y];
		}

		// For example, if the step size was 3, the count goes 3→2 and then 2→1, each time starting
		// another step. On 1→0 the else branch runs.
		LeftRotateSteps--;
		if (LeftRotateSteps > 0) {
			RotateNearbyChip ();
		} else {
			// Only the last step of a chain lets the main loop continue, reloads the shared
			// countdown from the level data and restores the animator speed.
			GameRoot.Instance.PauseMainLoop = false;
			LeftMovesToRotation = DataCenter.Instance.CurrentLevel.whirlpoolMovesToRotation;
			ShowRotateLeftCount ();
			animator.speed = 1.0f;

			GameRoot.Instance.ResetChipFallenFlagMatrix ();
		}
	}

	/// <summary>
	/// The values 0 to 3 select matching sprites. Any other value leaves the last digit shown.
	/// </summary>
	public void ShowLeftMoveNumber (int number)
	{
		switch (number) {
		case 0:
			numberSpriteRenderer.sprite = number0;
			break;
		case 1:
			numberSpriteRenderer.sprite = number1;
			break;
		case 2:
			numberSpriteRenderer.sprite = number2;
			break;
		case 3:
			numberSpriteRenderer.sprite = number3;
			break;
		default:
			break;
		}
	}

	public AudioClip fanWorkAudioClip, fanIdelAudioClip;
	public AudioSource fanAudioSource;

	/// <summary>
	/// A touch only plays a click sound; it does not start a rotation.
	/// </summary>
	public override void Touched ()
	{
		AudioManager.Instance.PlayTone(ToneType.fan_click);
	}
}

using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


public class ChipWhirlpool : Chip
{

	public static int LeftMovesToRotation;
	private int LeftRotateSteps;

	GameObject sprite1;
	GameObject sprite2;
	WhirlPoolDirection rotateDirection;

	public Sprite number0;
	public Sprite number1;
	public Sprite number2;
	public Sprite number3;
	public SpriteRenderer numberSpriteRenderer;

	Chip tc1;
	Chip tc2;
	Chip tc3;
	Chip tc4;
	Chip tc5;
	Chip tc6;
	Chip tc7;
	Chip tc8;

	static float WhirlpoolRotateTime = 0.7f;

	static List<ChipWhirlpool> whirlpoolList = new List<ChipWhirlpool>();

	/// <summary>
	/// The counter and list are static and shared by all whirlpools. Clearing them drops the
	/// entries of an earlier board.
	/// </summary>
	public static void Reset ()
	{
		LeftMovesToRotation = 0;
		whirlpoolList.Clear ();
	}

	void Start ()
	{
		// The shared countdown is shown as soon as the piece appears.
		ShowLeftMoveNumber (LeftMovesToRotation);
		fanAudioSource.clip = fanIdelAudioClip;
		fanAudioSource.Play ();
	}

	public void Init (WhirlPoolDirection pDirection)
	{
		rotateDirection = pDirection;
		Transform root = transform.FindChild ("root");
		sprite1 = root.FindChild ("sprite1").gameObject;
		sprite2 = root.FindChild ("sprite2").gameObject;
        numberSpriteRenderer = root.Find("number").gameObject.GetComponent<SpriteRenderer>();

		// The animator picks the spin from the enum's integer value.
		animator.SetInteger ("direction", (int)pDirection);


		switch (pDirection) {
		case WhirlPoolDirection.Clockwise:
			// The art faces anticlockwise, so clockwise flips both sprites.
			sprite1.GetComponent<SpriteRenderer> ().flipX = true;
			sprite2.GetComponent<SpriteRenderer> ().flipX = true;
			break;
		case WhirlPoolDirection.Anticlockwise:
			break;
		default:
			break;
		}

		// Registration makes this instance count down and rotate with the others.
		whirlpoolList.Add (this);
	}

	/// <summary>
	/// A whirlpool never matches, swaps or falls, so it stays fixed at the centre of its ring.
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

	public static void DecreaseMoveCounter ()
	{
		// The countdown only moves while whirlpools exist, but it is redrawn either way.
		if (whirlpoolList.Count > 0) {
			LeftMovesToRotation--;
		}
		ShowRotateLeftCount ();
	}

	public static void RotateAllWhirlpool ()
	{

		for (int i = 0; i< whirlpoolList.Count; i++) {
			// Every whirlpool starts its rotation in the same frame, and all of them edit the
			// shared ChipsMatrixForShow.
			whirlpoolList [i].LeftRotateSteps = DataCenter.Instance.CurrentLevel.whirlpoolStepSize;
			whirlpoolList [i].RotateNearbyChip ();
		}

	}

	public void RotateNearbyChip ()
	{

		fanAudioSource.clip = fanWorkAudioClip;
		fanAudioSource.Play ();

		// The eight neighbours are all read into tc1..tc8 before any cell is overwritten, so the
		// cyclic shift below loses no chip. Empty cells stay null and are moved as gaps.
		tc1 = tc2 = tc3 = tc4 = tc5 = tc6 = tc7 = tc8 = null;
		// The animation runs fast while turning and goes back to 1 when the last step ends.
		animator.speed = 3.0f;

		int xx = CoordinateInShowMatrix.x;
		int yy = CoordinateInShowMatrix.y;

		// tc1..tc8 go round the ring starting at (xx-1, yy+1), then (xx, yy+1), (xx+1, yy+1),
		// (xx+1, yy), and on to (xx-1, yy). The whirlpool needs a cell on every side of it for
		// these indices to exist in the matrix.
		tc1 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1];
		tc2 = GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1];
		tc3 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1];
		tc4 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy];
		tc5 = GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1];
		tc6 = GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1];
		tc7 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1];
		tc8 = GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy];

		if (rotateDirection == WhirlPoolDirection.Clockwise) {

			// Clockwise, each chip takes the next slot along the ring and tc8 wraps into tc1's
			// slot. For example, tc1 at (xx-1, yy+1) ends at (xx, yy+1). The matrix cell and the
			// chip's own coordinate are set together so that they agree.
			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1] = tc8;
			if (tc8 != null) {
				tc8.CoordinateInShowMatrix.Set (xx - 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1] = tc1;
			if (tc1 != null) {
				tc1.CoordinateInShowMatrix.Set (xx, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1] = tc2;
			if (tc2 != null) {
				tc2.CoordinateInShowMatrix.Set (xx + 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy] = tc3;
			if (tc3 != null) {
				tc3.CoordinateInShowMatrix.Set (xx + 1, yy);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1] = tc4;
			if (tc4 != null) {
				tc4.CoordinateInShowMatrix.Set (xx + 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1] = tc5;
			if (tc5 != null) {
				tc5.CoordinateInShowMatrix.Set (xx, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1] = tc6;
			if (tc6 != null) {
				tc6.CoordinateInShowMatrix.Set (xx - 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy] = tc7;
			if (tc7 != null) {
				tc7.CoordinateInShowMatrix.Set (xx - 1, yy);
			}

		} else {

			// Anticlockwise, each chip takes the previous slot and tc1 wraps into tc8's slot at
			// (xx-1, yy).
			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy + 1] = tc2;
			if (tc2 != null) {
				tc2.CoordinateInShowMatrix.Set (xx - 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy + 1] = tc3;
			if (tc3 != null) {
				tc3.CoordinateInShowMatrix.Set (xx, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy + 1] = tc4;
			if (tc4 != null) {
				tc4.CoordinateInShowMatrix.Set (xx + 1, yy + 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy] = tc5;
			if (tc5 != null) {
				tc5.CoordinateInShowMatrix.Set (xx + 1, yy);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx + 1, yy - 1] = tc6;
			if (tc6 != null) {
				tc6.CoordinateInShowMatrix.Set (xx + 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx, yy - 1] = tc7;
			if (tc7 != null) {
				tc7.CoordinateInShowMatrix.Set (xx, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy - 1] = tc8;
			if (tc8 != null) {
				tc8.CoordinateInShowMatrix.Set (xx - 1, yy - 1);
			}

			GameRoot.Instance.ChipsMatrixForShow [xx - 1, yy] = tc1;
			if (tc1 != null) {
				tc1.CoordinateInShowMatrix.Set (xx - 1, yy);
			}

		}

		// The coordinates were already updated above, so each tween heads for the chip's new cell.
		if (tc1 != null) {
			tc1.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc1.CoordinateInShowMatrix.x, tc1.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc2 != null) {
			tc2.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc2.CoordinateInShowMatrix.x, tc2.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc3 != null) {
			tc3.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc3.CoordinateInShowMatrix.x, tc3.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc4 != null) {
			tc4.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc4.CoordinateInShowMatrix.x, tc4.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}
		if (tc5 != null) {
			tc5.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc5.CoordinateInShowMatrix.x, tc5.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc6 != null) {
			tc6.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc6.CoordinateInShowMatrix.x, tc6.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc7 != null) {
			tc7.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc7.CoordinateInShowMatrix.x, tc7.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		if (tc8 != null) {
			tc8.transform.DOLocalMove (DataCenter.Instance.ChipPositionMatrix [tc8.CoordinateInShowMatrix.x, tc8.CoordinateInShowMatrix.y], WhirlpoolRotateTime, false);
		}

		// This runs after the same 0.7 s as the tweens, so a step ends when the motion does.
		Invoke ("RotateComplete", WhirlpoolRotateTime);
	}

	void RotateComplete ()
	{
		fanAudioSource.clip = fanIdelAudioClip;
		fanAudioSource.Play ();

		// Positions are snapped exactly to the grid, so a tween that stops short does not leave
		// drift from one step to the next.
		if (tc1 != null) {
			tc1.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc1.CoordinateInShowMatrix.x, tc1.CoordinateInShowMatrix.y];
		}

		if (tc2 != null) {
			tc2.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc2.CoordinateInShowMatrix.x, tc2.CoordinateInShowMatrix.y];
		}

		if (tc3 != null) {
			tc3.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc3.CoordinateInShowMatrix.x, tc3.CoordinateInShowMatrix.y];
		}

		if (tc4 != null) {
			tc4.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc4.CoordinateInShowMatrix.x, tc4.CoordinateInShowMatrix.y];
		}

		if (tc5 != null) {
			tc5.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc5.CoordinateInShowMatrix.x, tc5.CoordinateInShowMatrix.y];
		}

		if (tc6 != null) {
			tc6.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc6.CoordinateInShowMatrix.x, tc6.CoordinateInShowMatrix.y];
		}

		if (tc7 != null) {
			tc7.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc7.CoordinateInShowMatrix.x, tc7.CoordinateInShowMatrix.y];
		}
		if (tc8 != null) {
			tc8.transform.localPosition = DataCenter.Instance.ChipPositionMatrix [tc8.CoordinateInShowMatrix.x, tc8.CoordinateInShowMatrix.y];
		}

		// Each call turns the ring by one slot. With whirlpoolStepSize 3, chips move three slots
		// in 2.1 s. A step size of 0 or 1 still gives one step, because the decrement comes before
		// the check.
		LeftRotateSteps--;
		if (LeftRotateSteps > 0) {
			RotateNearbyChip ();
		} else {
			// Play resumes only after this whirlpool's last step.
			GameRoot.Instance.PauseMainLoop = false;
			// The shared countdown restarts from the level setting, and every whirlpool shows the
			// new value.
			LeftMovesToRotation = DataCenter.Instance.CurrentLevel.whirlpoolMovesToRotation;
			ShowRotateLeftCount ();
			animator.speed = 1.0f;

			GameRoot.Instance.ResetChipFallenFlagMatrix ();
		}
	}

	/// <summary>
	/// Only 0 to 3 have sprites. Any other value leaves the digit shown before.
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

	public override void Touched ()
	{
		AudioManager.Instance.PlayTone(ToneType.fan_click);
	}
}

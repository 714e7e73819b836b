/*
 * Pans the map camera sideways with one-finger drags and eases it toward a target x each frame.
 * Drags move the target. After release, a camera past minX or maxX is pulled back to that limit.
 * Init places the camera at the selected level and copies cameraRange as the limits.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveCamera : MonoBehaviour
{
	public static MoveCamera Instance;

	public Vector3 targetPosition = new Vector3 (0f, 0f, -16f);
	private Vector3 lastPosition;
	bool mouseDown = true;
	/// <summary>
	/// minX starts at 0 and maxX at 100 until Init copies cameraRange.
	/// </summary>
	float minX, maxX = 100;
	/// <summary>
	/// E.g. a 100 pixel swipe moves the target 4 units, opposite to the finger.
	/// </summary>
	float flipFractor = 0.04f;

	void Awake ()
	{
		Instance = this;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	// Update is called once per frame
	void Update ()
	{
		// Clamping waits for release, so a drag can carry the camera past a limit and it eases
		// back afterwards.
		if (!mouseDown) {
			if (this.transform.position.x < minX) {
				targetPosition.x = minX;
			} else if (this.transform.position.x > maxX) {
				targetPosition.x = maxX;
			}
		}

		// Each frame closes a share of the gap, so the camera slows as it nears the target.
		transform.position = Vector3.Lerp (transform.position, targetPosition, Time.deltaTime);

        // Touches over UI do not pan, but the easing above still runs.
        if( EventSystem.current.IsPointerOverGameObject() ) { return; }

		if (Input.touchCount > 0) {
			TouchPhase touchPhase = Input.GetTouch (0).phase;
			switch (touchPhase) {
			case TouchPhase.Began:
				OnMouseDown ();
				break;
			case TouchPhase.Moved:
				OnMouseDrag ();
				break;
			case TouchPhase.Ended:
				OnMouseUp ();
				break;
			}
		}
	}

	void OnMouseDown ()
	{
		mouseDown = true;
		Vector2 tempTouchPosition = Input.GetTouch (0).position;
		lastPosition = new Vector3 (tempTouchPosition.x, tempTouchPosition.y, 0);
	}

	void OnMouseDrag ()
	{
		Vector2 tempTouchPosition = Input.GetTouch (0).position;
		targetPosition.x += (lastPosition.x - tempTouchPosition.x) * flipFractor;
		lastPosition = new Vector3 (tempTouchPosition.x, tempTouchPosition.y, 0);
	}

	void OnMouseUp ()
	{
		if (this.transform.position.x < minX) {
			targetPosition.x = minX;
		} else if (this.transform.position.x > maxX) {
			targetPosition.x = maxX;
		}
		mouseDown = false;
	}

	public void Init ()
	{
		int currentLevelNumber = DataCenter.Instance.CurrentLevelNumber;
		Vector3 position = MapRootManager.Instance.GetLevelPortalPosition (currentLevelNumber);
		this.transform.position = new Vector3 (position.x, 0, -16f);
		targetPosition.x = position.x;
		minX = MapRootManager.Instance.cameraRange.x;
		maxX = MapRootManager.Instance.cameraRange.y;
	}

	public void MoveToCurrentLevel ()
	{
		Vector3 position = MapRootManager.Instance.GetLevelPortalPosition (DataCenter.Instance.CurrentLevelNumber);
		targetPosition.x = position.x;
	}
}

/*
 * Moves this object from its position, and optionally its rotation, at the StartMove call to the
 * targets over Duration seconds, eased or linear, then runs an optional callback. RectTransforms
 * move by anchoredPosition3D, other objects by localPosition. A startTime of -1 means no move is
 * running.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (StartOnWake) {
			StartMove (null);
		}
	}

	private float startTime = -1;
	
	public bool StartOnWake;
	public Vector3 TargetPosition;
	public Vector3 TargetRotation;
	public float Duration;
	public bool Smooth;


	private bool doRotate = true;
	private bool doPosition = true;
	private Vector3 startPosition;
	private Quaternion startRotation;
	public delegate void endDelegate ();
	private endDelegate endCallback;

	private AnimationCurve ani;


	public void StartMove (Vector3 position, endDelegate end=null) {
		
		doPosition = true;
		doRotate = false;
		
		TargetPosition = position;

		StartMove (end);
	}
	
	public void StartMove (Vector3 position, Vector3 rotation, endDelegate end=null) {
		doPosition = true;
		doRotate = true;

		TargetPosition = position;
		TargetRotation = rotation;

		StartMove (end);
	}

	/// <summary>
	/// Keeps the position and rotation flags set by an earlier overload; both start out true.
	/// </summary>
	public void StartMove (endDelegate end=null) {	
		

		// The curve's time axis runs to Duration, so it is read with elapsed seconds rather than a
		// 0–1 fraction.
		ani = AnimationCurve.EaseInOut (0, 0, Duration, 1);
		
		endCallback = end;

		startTime = Time.time;
		
		RectTransform r = GetComponent<RectTransform> ();
		
		if (r != null) {
			startPosition = r.anchoredPosition3D;
		} else {
			startPosition = this.gameObject.transform.localPosition;
		}
		
		startRotation = this.gameObject.transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.startTime >= 0) {
			float t = Time.time - startTime;
			endDelegate end = null;
			// Clamping t to Duration makes the last frame land exactly on the target.
			if (t > Duration) {
				t = Duration;
				this.startTime = -1;

				// The callback runs after this frame applies the final position and rotation, so a
				// move it starts begins at this move's target.
				end = this.endCallback;
			} 

			if (Smooth) {
				t = ani.Evaluate (t);
			} else {
				// Linear mode uses the elapsed fraction, so 1 s into a 2 s move gives 0.5; a
				// Duration of zero or less jumps straight to the target.
				t = Duration > 0 ? t / Duration : 1;
			}

			if (doPosition) {
				Vector3 newPosition = Vector3.Lerp (startPosition, TargetPosition, t);
				
				RectTransform r = GetComponent<RectTransform> ();
				
				if (r != null) {
					r.anchoredPosition3D = newPosition;
				} else {
					this.gameObject.transform.localPosition = newPosition;
				}
			}

			if (doRotate) {

				Quaternion newRotation = Quaternion.Euler (TargetRotation);
				Quaternion interp = Quaternion.Lerp (startRotation, newRotation, t);
				this.gameObject.transform.localRotation = interp;
			}

			if (end != null) {
				end();
			}
		}
	}
}

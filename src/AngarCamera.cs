/*
 * Orbits a camera around a target and animates its orthographic size from a raycast. Each Update
 * casts a ray from the target. While the car is off the ground, a hit distance divided by koef
 * that lands between 6 and 30 starts a two-second size tween. Once the car is grounded again, the
 * size eases back to 6 over three seconds. When enabled, LateUpdate places the camera at a clamped
 * pitch and zoom distance from the target.
 */
using UnityEngine;
using DG.Tweening;
public class AngarCamera : MonoBehaviour {

	public Transform target;
	
	private float distance = 5.0f;

	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	float size;
	float tempSize;

	public bool isEnabled;
	public float koef = 1f;
	
	public float distanceMin = 5f;
	public float distanceMax = 15f;

	bool nap = true;

	protected bool IsInRotationMode;

	public bool IsEnabled {
		get {
			return isEnabled;
		}
		set {
			isEnabled = value;
		}
	}

	public void Init () {
		isEnabled = true;
		GetComponent<Camera> ().orthographicSize = 6f;
	}

	void Start () {
        cameraNumPos = 0;
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		distance = 2f;
		size = 0;
		tempSize = 0;
	}


	public bool CarIsGround {
		set {
			carIsGround = value;
		}
	}

	public bool carIsGround = true;


	void CameraSize () {
	}
	
	float posYTemp;
	float posYR;
	float posYS;
	bool flag;
	Tween sizeTween;
	void Update () {

		float val = 0;

		// The Vector2 (2,-2) becomes the Vector3 (2,-2,0), so the ray points diagonally down along
		// x. With no hit, val stays 0.
		if (Physics.Raycast ( target.position, new Vector2(2f,-2f), out hit)) {
			val = hit.distance;
		}

		if (!carIsGround) {
			posYS = val / koef;
			if (posYS >= 6f && posYS <= 30f) {
				// One size tween at a time: the new one replaces the last.
				if (sizeTween != null) sizeTween.Kill ();
				sizeTween = DOVirtual.Float (GetComponent<Camera> ().orthographicSize, posYS, 2f, UpdateSizeCamera).OnComplete (() => {});
				flag = true;
			}
		} else {
			
			// Because flag is cleared here, the tween back to 6 starts only once after each
			// airborne tween, not every frame.
			if(GetComponent<Camera>().orthographicSize != 6f && flag){
				flag = false;
				if (sizeTween != null) sizeTween.Kill ();
				sizeTween = DOVirtual.Float(GetComponent<Camera>().orthographicSize, 6f, 3f, UpdateSizeCamera).OnComplete(()=> {
					
				});
			}
		}
	}

	void UpdateSizeCamera (float val) {
		GetComponent<Camera> ().orthographicSize = val;
	}

	private RaycastHit hit;
	float sz = 0;
	float x = 0;
	float y = 0;

	int cameraNumPos;
	
	void LateUpdate () {
		if (isEnabled) {

			y = ClampAngle (y, yMinLimit, yMaxLimit);

			Quaternion rotation = Quaternion.Euler (y, x, 0);
			// Scrolling changes distance by 5 per axis unit. For example, an axis of 0.1 at
			// distance 7 gives 6.5, which is kept within distanceMin and distanceMax.
			distance = Mathf.Clamp (distance - Input.GetAxis ("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

			RaycastHit hit;
			if (Physics.Linecast (target.position, transform.position, out hit))
				distance -= hit.distance;
			Vector3 negDistance = new Vector3 (0.0f, 0.0f, -distance);
			Vector3 position = rotation * negDistance + target.position + offSetCamera;

			CameraSize ();

			transform.rotation = rotation;
			transform.position = position;
		}
	}

	public Vector3 offSetCamera = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// Wraps the angle by at most one turn before clamping. For example, 370 becomes 10, which is
	/// then clamped to min and max.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}



}

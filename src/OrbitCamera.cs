/*
 * Orbit camera around the world origin, driven by mouse or touch drags, pinch and the scroll
 * wheel. Each LateUpdate gathers input into yaw x, pitch and distance, clamps pitch and distance,
 * smooths the yaw, and rebuilds rotation and position from them. Drags count only while press is
 * set, which OnSelectPress turns on and OnSelectRelease turns off.
 */
#pragma warning disable 0108
using UnityEngine;

public class OrbitCamera : MonoBehaviour {

	/// <summary>
	/// When false, yaw and zoom input are ignored and the yaw snaps to 0, while pitch still follows
	/// drags.
	/// </summary>
	public bool enableCameraRotation = false;
    public float factor; 
    public float x;
    public float y;
    public bool stopRotation = false;

    public GameObject spawnPosition;

	public float xSpeed = 1.0f;
	public float rotationSpeed = 5.0f;
    public float stopAngle = 135f;
    public float pitchSpeed = 1.0f;


	public float pinchSpeed = 1.0f;
	
	float lastDist;
	float curDist;
	
	public float distance = 10.0f;
	public float minimumDistance = 5.0f;
	public float maximumDistance = 100.0f;

	float smoothTime = 0.3f;
	float xSmooth;
	float xVelocity;
	public float pitch;

	public float minimumPitch;
	public float maximumPitch;

	float smoothFactor = 1.0f;

	Vector3 vdistance;

	Quaternion targetRotation;
	Vector3 targetPosition;

	bool firstTime = true;

	bool press;
	public bool cameraOnPosition;
	float firstValue;

	void OnEnable () {
		targetRotation = Quaternion.Euler (pitch, x, 0);

		vdistance = new Vector3 (0, y, -distance);
		
		targetPosition = targetRotation * vdistance;

		cameraOnPosition = true;

		firstTime = true;
	}
	
	void OnSelectPress(){
		press = true;
	}

	void OnSelectRelease(){
		press = false;
	}

	void LateUpdate () 
	{
		if (Input.GetMouseButton (0) && Input.touchCount == 0 && press) {

            if (enableCameraRotation)
            {
                // Squaring the axis while keeping its sign damps small moves, so 0.5 gives 0.25
                // and -0.5 gives -0.25.
                this.x += Input.GetAxis("Mouse X") * Mathf.Abs (Input.GetAxis ("Mouse X")) * xSpeed;
            }

			this.pitch -= Input.GetAxis ("Mouse Y") * Mathf.Abs (Input.GetAxis ("Mouse Y")) * pitchSpeed;
		} 
        else if (Input.touchCount == 1 && press) {
            if (enableCameraRotation)
            {
                this.x += Input.GetTouch (0).deltaPosition.x * xSpeed;
            }
			this.pitch -= Input.GetTouch (0).deltaPosition.y * pitchSpeed;
		}

		this.pitch = Mathf.Clamp(pitch, minimumPitch, maximumPitch);

		bool pinched = false;
		if (Input.touchCount > 1) {
			if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (1).phase == TouchPhase.Moved) {
                if (enableCameraRotation)
                {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch (0);
                    Touch touchOne = Input.GetTouch (1);

                    // Fingers moving apart reduce distance, which zooms in. The step is the length
                    // between the two touch deltas times pinchSpeed times 0.01, so deltas (10,0)
                    // and (-10,0) give 20 × 0.01 = 0.2 at pinchSpeed 1.
                    curDist = Vector2.Distance (touchZero.position, touchOne.position);
                    lastDist = Vector2.Distance (touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);

                    if (curDist > lastDist) {
                        distance -= Vector2.Distance (touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
                    } else {
                        distance += Vector2.Distance (touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
                    }

                    lastDist = curDist;
                    pinched = true;
                }
                

			}	
		} 
        // Scroll applies only in frames without a pinch.
        if (!pinched && Input.GetAxis ("Mouse ScrollWheel") != 0 && enableCameraRotation) {
			distance += Input.GetAxis ("Mouse ScrollWheel");
		}

		distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
        if (enableCameraRotation)
        {
            // x is eased over about smoothTime seconds, so the yaw lags behind the drag.
            xSmooth = Mathf.SmoothDamp(xSmooth, x, ref xVelocity, smoothTime * smoothFactor);
        }
        else
        {
            xSmooth = 0;
        }

		targetRotation = Quaternion.Euler (pitch, xSmooth, 0);
		
		vdistance = new Vector3 (0, y, -distance);
		
		// The camera sits at (0, y, -distance) rotated about the world origin and faces along that
		// same rotation.
		targetPosition = targetRotation * vdistance;

		transform.rotation = targetRotation;

		transform.position = targetPosition;

		// spawnPosition must be assigned, since it is read every frame.
		Debug.DrawLine(transform.position, spawnPosition.transform.position);
	}
}

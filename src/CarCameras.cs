/*
 * Drives one Unity camera around a vehicle, switching between the modes in Types as configured by
 * each MyCamera entry. Start resolves the camera, walks up from the target to the Rigidbody root,
 * sums its collider sizes for auto-placed cameras, and restores the saved camera index. Each
 * LateUpdate applies mouse or touch orbit input, picks which transforms to look at and stand at,
 * calls SetCameraRotation and SetCameraPosition in a mode-dependent order, and finally pushes the
 * camera forward past any wall between it and the target. FixedUpdate steps a spring-damper head
 * model whose offsets the HeadPhysics camera reads. ChangeCamera cycles to the next selectable
 * entry, and ChangeCameraInternal carries over the previous pose and may persist the choice.
 */
using UnityEngine;

/// <summary>
/// Orbit offsets, veloDistance and the head offset persist between frames. A camera switch resets
/// only the orbit offsets.
/// </summary>
public class CarCameras : MonoBehaviour {

    // Camera options
    public enum Types {
        /// <summary>
        /// The values are explicit, so the ints serialized for MyCamera.type keep their meaning if
        /// the members are reordered.
        /// </summary>
        SmoothLookAt = 0,
        FreeOrbit = 1,
        FixedTo = 2,
        HeadPhysics = 3,
        StandStill = 4,
        Ariel = 5
    }

	/// <summary>
	/// Found once in Awake. It stays inactive except while a StandStill camera is active, and it is
	/// handed each newly chosen MyCamera.
	/// </summary>
	private ReplayCamManager replayCamManager;
	
	// Camera
	public Camera activeCamera;
	/// <summary>
	/// Read only in Start, and only when activeCamera is unset, to fall back to Camera.main.
	/// </summary>
	public bool useFirstMainCamera = true;
	/// <summary>
	/// Indexed by activeCameraIndex. ChangeCamera cycles through the entries whose isSelectable is
	/// set.
	/// </summary>
	public MyCamera[] cameras = new MyCamera[1];
	/// <summary>
	/// With this set, SmoothLookAt turns 180 degrees while reversing and loosens rotation damping
	/// during large drift angles.
	/// </summary>
	public bool driftCamera = false;
	[HideInInspector] public MyCamera myActiveCamera;
	// internal variables
	private Vector3 lastCameraPosition;
	/// <summary>
	/// Base orientation for FreeOrbit. It holds the levelled rotation at switch time when leaving
	/// camera 0, and identity otherwise.
	/// </summary>
	private Quaternion lastCameraRotation;
	private float lastPitchAngle;
	/// <summary>
	/// The previous camera's height, added to the point that StandStill looks at.
	/// </summary>
	private float lastHeight;
	// [Mouse control] -----------------------
	// MouseOrbit widget
	private float x = 0.0f;
	/// <summary>
	/// Orbit offsets in degrees: x is yaw and y is pitch. SmoothLookAt and the default rotation add
	/// them to the target's angles, while FreeOrbit uses them on their own.
	/// </summary>
	private float y = 0.0f;
	/// <summary>
	/// Starting offset of the Ariel camera from its target, before it is turned around the vertical
	/// axis.
	/// </summary>
	private Vector3 offset = new Vector3(9, 6, 9);	// for Ariel camera
	// rotation speed as mouse drags
	public float orbitSpeed = 10.0f;
	/// <summary>
	/// Accumulated Ariel orbit angle in degrees, wrapped into 0..360. orbitSpeed advances it per
	/// second.
	/// </summary>
	private float orbitAngle = 80.0f;
	private float xSpeed = 1f;
	private float ySpeed = 1f;
	private float pinchSpeed = 1f;
	// angle limits
	private float yMinLimit = -20f;
	/// <summary>
	/// These limits bound only y, through ClampAngle.
	/// </summary>
	private float yMaxLimit = 80f;
	// distance limits
	[HideInInspector] public float distanceMin = 4f;
	/// <summary>
	/// Clamp range for the FreeOrbit distance after wheel or pinch zoom.
	/// </summary>
	[HideInInspector] public float distanceMax = 30f;
	// ratio of rotation speed as camera moving
	private float orbitDamping = 10f;
	[HideInInspector] public int freeOrbitCameraIndex = 5;
    // [Head physics camera] ---------------------
    private float m_smooth = 0.2f;
    private float m_linearity = 0.6f;
    /// <summary>
    /// Neck stiffness per local axis of the car (x sideways, y up, z forward), multiplied by
    /// deltaMovement in FixedUpdate.
    /// </summary>
    private Vector3 springRate = new Vector3(15000, 5000, 5000);
    /// <summary>
    /// Damping per local axis, multiplied by the velocity change of one physics step.
    /// </summary>
    private Vector3 dampRate = new Vector3(500, 225, 225);
    /// <summary>
    /// Extra pitch from head motion, limited to plus or minus 5 degrees and added in SmoothLookAt
    /// and the default rotation branch.
    /// </summary>
    private float deltaPitchAngle = 0;
    private float lastDist = 0;
    private float curDist = 0;
    /// <summary>
    /// Head offset in the car's local axes. FixedUpdate clamps it per axis, and the HeadPhysics
    /// position subtracts it.
    /// </summary>
    private Vector3 deltaMovement = Vector3.zero;
    private Vector3 oldVelocity = Vector3.zero;
    private Vector3 deltaVelocity = Vector3.zero;
    private Vector3 velocity = Vector3.zero;
    private CarDynamics cardynamics;
    private Drivetrain drivetrain;
    /// <summary>
    /// Per-axis sums of collider bounds, filled by FindMaxBoundingSize.
    /// </summary>
    private float sizex, sizey, sizez;
    /// <summary>
    /// Added to the summed collider sizes before the largest axis is taken.
    /// </summary>
    [HideInInspector] public float externalSizex, externalSizey, externalSizez;
    private float maxBoundingSize;
    public int activeCameraIndex, oldCameraIndex;
    /// <summary>
    /// Extra pull-back distance that follows speed. It is shared by every camera that uses it, so
    /// it carries over between switches.
    /// </summary>
    private float veloDistance = 0;
    /// <summary>
    /// How far the camera is moved forward this frame to clear an obstacle.
    /// </summary>
    private float hitWallDistance = 0;
    private bool hitWall = false;
    private Transform parentTarget;
    private Transform activeCameraTransform;
    private Quaternion rotation;
    private RaycastHit hitInfo;
    private float m_currentTilt, m_tiltVelocity;
    /// <summary>
    /// Yaw added in SmoothLookAt: 180 while reversing with driftCamera on, 0 otherwise.
    /// </summary>
    private float reverse = 0;
    private Vector3 accel, accel2, compression, springForce, damperForce, totalForce;

    /// <summary>
    /// Disables the replay camera manager before Start runs. LateUpdate re-enables it only for
    /// StandStill cameras.
    /// </summary>
    void Awake () {
	    replayCamManager = FindObjectOfType( typeof(ReplayCamManager) ) as ReplayCamManager;
	    if ( replayCamManager ) {
		    replayCamManager.gameObject.SetActive( false );
	    }
	}
	
    // Use this for initialization
	void Start () {
        // Active camera
        if ( activeCamera == null && useFirstMainCamera ) {
            // A Rigidbody must exist on the target or one of its parents, because parentTarget is
            // read right after ChangeParentTarget. If the saved index points at an entry whose
            // isForRaceStart is false, entry 0 is used instead.
            Debug.Log("UnityCar: active camera not assigned. Using first main camera (" + transform.name + ")");
            activeCamera = Camera.main;
        }
        
        if ( activeCamera != null )
		    activeCameraTransform = activeCamera.transform;

        if ( activeCameraTransform != null )
		    lastCameraPosition = activeCameraTransform.position;
		// Use transform as target if the inspector forgot to
        if ( cameras[activeCameraIndex].target == null )
            cameras[activeCameraIndex].target = transform;
        ChangeParentTarget( cameras[activeCameraIndex].target );

        Collider[] colls = parentTarget.gameObject.GetComponentsInChildren<Collider>();
        // Example: a single body collider measuring 2 x 1.4 x 4.5 with no external sizes gives
        // 4.5.
        maxBoundingSize = FindMaxBoundingSize( colls );
        
        // The saved index is read after the target and size lookups above, which use the
        // inspector's activeCameraIndex.
        activeCameraIndex = oldCameraIndex = PersistentData.Instance.activeCameraIndex;

		// if the saved camera is not meant for the race start, use the first camera
		if (!cameras[activeCameraIndex].isForRaceStart) {
			activeCameraIndex = 0;
		}	
		// Only the near clip plane is restored here. The shadow distance is set only on a camera
		// switch.
		activeCamera.nearClipPlane = cameras[activeCameraIndex].nearClipPlane;

		myActiveCamera = cameras[ activeCameraIndex ];		
		if ( replayCamManager ) {
			replayCamManager.activeCamera = myActiveCamera;
		}
    }

    /// <summary>
    /// Climbs the parents until a transform with a Rigidbody is found. That root supplies
    /// CarDynamics and Drivetrain. A null target, or no Rigidbody in the chain, leaves all three
    /// fields unchanged.
    /// </summary>
    public void ChangeParentTarget( Transform target ) {
        if ( target != null ) {
            Transform root = target;
            while ( root != null && root.GetComponent<Rigidbody>() == null )
                root = root.parent;
            if ( root != null ) {
                parentTarget = root;
                cardynamics = parentTarget.GetComponent<CarDynamics>();
                drivetrain = parentTarget.GetComponent<Drivetrain>();
            }
        }
    }

    // Find the size of the vehicle
    private float FindMaxBoundingSize( Collider[] colliders ) {
        // Sums the world-space bounds of each collider that is neither on the Wheel layer nor
        // carrying a FuelTank, adds the external sizes, and returns the largest axis. Bounds are
        // added, not merged, so two 4-unit colliders along z give 8.
        sizex = 0;
        sizey = 0;
        sizez = 0;

        if ( colliders.Length > 0 ) {
            foreach ( Collider col in colliders ) {
                if ( col.gameObject.layer != LayerMask.NameToLayer( "Wheel" ) && col.transform.GetComponent<FuelTank>() == null ) {
                    sizex += col.bounds.size.x;
                    sizey += col.bounds.size.y;
                    sizez += col.bounds.size.z;
                }
            }
        }
        return Mathf.Max( new float[] { sizex + externalSizex, sizey + externalSizey, sizez + externalSizez } );
    }

    /// <summary>
    /// Editor gizmo for the wall check: a sphere at the target's x and z at camera height, with a
    /// ray from it to the camera, matching the ray cast in LateUpdate.
    /// </summary>
    void OnDrawGizmos () {
        if ( activeCameraTransform != null ) {
            Vector3 newPosition = new Vector3( myActiveCamera.target.position.x, activeCameraTransform.position.y, myActiveCamera.target.position.z );
            Vector3 oldPosition = activeCameraTransform.position;
            Vector3 direction = oldPosition - newPosition;

            Gizmos.color = Color.black;
            Gizmos.DrawSphere( newPosition, 0.1f );
            Gizmos.DrawRay( newPosition, direction );
        }
    }

    // Update is called once per frame
    void LateUpdate () {
        // Runs after all Update calls, so it sees the target pose for this frame.
        if ( activeCamera == null )
            return;
			
		// A missing target falls back to the Rigidbody root found in Start.
		if ( myActiveCamera.target == null ) {
			myActiveCamera.target = parentTarget;
		}
        // Set other camera properties if non-zero
        if ( myActiveCamera.fieldOfView > 0 )
            activeCamera.fieldOfView = myActiveCamera.fieldOfView;
        // Damping of zero or less becomes 1, since rotation damping scales the slerp fraction and
        // distance damping divides speed in SetCameraPosition.
        if ( myActiveCamera.rotationDamping <= 0 )
            myActiveCamera.rotationDamping = 1;
        if ( myActiveCamera.distanceDamping <= 0 )
            myActiveCamera.distanceDamping = 1;

        // FreeOrbit
        if ( myActiveCamera.type == Types.FreeOrbit ) {
			
            // A right-button mouse drag orbits only when no finger is down, with mouse deltas
            // scaled by 10. A one-finger drag uses raw pixel deltas.
            if ( Input.GetMouseButton( 1 ) && Input.touchCount == 0 )
            {
                x += Input.GetAxis("Mouse X") * xSpeed * 10.0f;
                y -= Input.GetAxis("Mouse Y") * ySpeed * 10.0f;
            }
            else if ( Input.touchCount == 1 )
            {
                x += Input.GetTouch(0).deltaPosition.x * xSpeed;
                y -= Input.GetTouch(0).deltaPosition.y * ySpeed;
            }
            y = ClampAngle(y, yMinLimit, yMaxLimit);

            // Orbit rotation is relative to lastCameraRotation. The slerp fraction is 0.02 times
            // orbitDamping, so at 10 the camera closes 20% of the remaining gap each frame.
            rotation = Quaternion.Slerp( activeCameraTransform.rotation, lastCameraRotation * Quaternion.Euler(y, x, 0), 0.02f * orbitDamping );
            
            // Two fingers zoom when either of them moved. Otherwise the scroll wheel zooms.
            if(Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                curDist = Vector2.Distance (touchZero.position, touchOne.position);
                // The pinch compares the finger distance with where the fingers were last frame.
                lastDist = Vector2.Distance (touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
                // Fingers moving apart lower the distance and bring the camera closer. Example:
                // delta positions 20 pixels apart change the distance by 0.2.
                if (curDist > lastDist) // Zoom out
                {
                    myActiveCamera.distance -= Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
                }
                else // Zoom in
                {
                    myActiveCamera.distance += Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
                }
                lastDist = curDist;
            }
            // affect the desired Zoom distance if we roll the scrollwheel
            else if (Input.GetAxis("Mouse ScrollWheel") != 0f) {
                myActiveCamera.distance += Input.GetAxis("Mouse ScrollWheel");
            }
            // set camera zoom limit
            myActiveCamera.distance = Mathf.Clamp(myActiveCamera.distance, distanceMin, distanceMax);

            // calculate position based on the new currentDistance.
            Vector3 negDistance = new Vector3(0.0f, 0.0f, -myActiveCamera.distance);
            // Places the camera distance units behind the target, along the back axis of the orbit
            // rotation.
            Vector3 position = rotation * negDistance + myActiveCamera.target.position;

            activeCameraTransform.rotation = rotation;
            activeCameraTransform.position = position;
        }
        else {
            // cameraPositionFromTargetDimension set
            if ( myActiveCamera.cameraPositionFromTargetDimension ) {
            	
		// Auto placement from vehicle size: distance is 1.5 times the largest axis, at least 4,
		// and height is a quarter of that, reused as pitch in degrees. A 4.5 size gives distance
		// 6.75 and height and pitch of about 1.69.
		myActiveCamera.distance = maxBoundingSize * 1.5f;
		if ( myActiveCamera.distance < 4 )
		    myActiveCamera.distance = 4;
		myActiveCamera.height = myActiveCamera.distance * 0.25f;
		myActiveCamera.pitchAngle = myActiveCamera.height;
	    }
    
            // Here orbit offsets are added to the normal follow angles. The mouse uses unscaled
            // deltas and touch uses a 0.1 scale.
            if ( myActiveCamera.onClickMouseOrbit ) {
                if ( Input.GetMouseButton( 1 ) && Input.touchCount == 0 )
                {
                    x += Input.GetAxis("Mouse X") * xSpeed;
                    y -= Input.GetAxis("Mouse Y") * ySpeed;
                    y = ClampAngle(y, yMinLimit, yMaxLimit);
                }
                else if( Input.touchCount == 1 )
                {
                    x += Input.GetTouch(0).deltaPosition.x * xSpeed * 0.1f;
                    y -= Input.GetTouch(0).deltaPosition.y * ySpeed * 0.1f;
                    y = ClampAngle(y, yMinLimit, yMaxLimit);
                } else {
                    // With no input, each offset decays by 10 times its value times deltaTime and
                    // snaps to 0 within 1 degree. Example: x at 30 with deltaTime 0.02 drops to
                    // 24.
                    if ( Mathf.Abs( x ) > 1 ) {
                        x -= 10 * Mathf.Abs( x ) * Time.deltaTime * Mathf.Sign( x );
                    } else {
                        x = 0;
                    }
                    if ( Mathf.Abs( y ) > 1 ) {
                        y -= 10 * Mathf.Abs( y ) * Time.deltaTime * Mathf.Sign( y );
                    } else {
                        y = 0;
                    }
                }
            } else {
                // Without orbit-on-click the offsets are zeroed, so SmoothLookAt always uses its
                // configured damping.
                x = y = 0;
            }

            // Make the camera transition smooth if current orbit is 0,0 and camera type is not ariel
            float rotationDamping = 500;
            // 500 acts as near-instant damping: 500 times deltaTime exceeds 1 at normal frame
            // rates, so the slerp reaches its target in one frame. SmoothLookAt switches to its
            // own damping only once both offsets are back at 0, and the other types always use
            // 500.
            float distanceDamping = 500;
            // myTransform is what the camera looks at, and myTransform2 is where it is placed
            // from.
            Transform myTransform = myActiveCamera.target;
            Transform myTransform2 = myActiveCamera.target;

            // The replay manager is active only while a StandStill camera is in use.
            if (replayCamManager)
		    replayCamManager.gameObject.SetActive(myActiveCamera.type == CarCameras.Types.StandStill);
            
            if ( myActiveCamera.type == Types.SmoothLookAt ) {

                if ( x == 0 && y == 0 ) {
                    rotationDamping = myActiveCamera.rotationDamping;
                    distanceDamping = myActiveCamera.distanceDamping;
                }
                myTransform = myActiveCamera.target;
                myTransform2 = myActiveCamera.target;
            }
            else if ( myActiveCamera.type == Types.FixedTo ) {
                myTransform = myActiveCamera.position;
                myTransform2 = myActiveCamera.position;
            }
            else if ( myActiveCamera.type == Types.HeadPhysics ) {
                myTransform = myActiveCamera.position;
                myTransform2 = myActiveCamera.position;
            }
            else if ( myActiveCamera.type == Types.StandStill ) {
                // lastHeight is cleared only when a replay manager exists. In that case StandStill
                // aims at the target's own position.
                if (replayCamManager)
			lastHeight = 0;
                myTransform = myActiveCamera.target;
                // StandStill stands at the position transform and looks at the target. With no
                // position transform, SetCameraPosition uses the pose saved at the switch.
                myTransform2 = myActiveCamera.position;
            }
            else if ( myActiveCamera.type == Types.Ariel ) {
                myTransform = myActiveCamera.target;
                myTransform2 = myActiveCamera.target;
            }

            // Adjust rotation then position if camera type is standstill
            if ( myActiveCamera.type == Types.StandStill ) {
                // StandStill moves first so that LookAt aims from the new spot. The other types
                // rotate first because their position is derived from the new forward vector.
                SetCameraPosition( myTransform2, distanceDamping, myActiveCamera.type );
                SetCameraRotation( myTransform, rotationDamping, myActiveCamera.type );
            }

            // Adjust positon then rotation if camera type is not standstill
            else {
                SetCameraRotation( myTransform, rotationDamping, myActiveCamera.type );
                SetCameraPosition( myTransform2, distanceDamping, myActiveCamera.type );
            }
        }
        // Adjust forward depending if there are walls
        Vector3 newPosition2 = new Vector3( myActiveCamera.target.position.x, activeCameraTransform.position.y, myActiveCamera.target.position.z );
        // The wall ray runs from the target, raised to camera height, toward the camera.
        Vector3 oldPosition = activeCameraTransform.position;
        Vector3 direction = oldPosition - newPosition2;
        float distance = direction.magnitude;

        hitWall = Physics.Raycast( newPosition2, direction, out hitInfo, distance );

        // Triggers and the target itself do not count as walls.
        if ( hitWall == true && hitInfo.collider.isTrigger == false && hitInfo.transform != myActiveCamera.target ) {
            // The camera moves forward by the part of the ray beyond the hit. Example: camera 8
            // away and wall at 5 gives 3.
            hitWallDistance = distance - hitInfo.distance;
        } else {
            hitWallDistance = 0;
        }

        // Never moves backward, and never further than the camera's configured distance.
        hitWallDistance = Mathf.Clamp( hitWallDistance, 0, myActiveCamera.distance );

        // Visual
        Debug.DrawRay( newPosition2, direction );
        activeCameraTransform.position = activeCameraTransform.position + activeCameraTransform.forward * hitWallDistance;
    }

    //////// Cameras
    // Set rotation and add damping to the camera, set damping to 1 for instant transition
    private void SetCameraRotation( Transform myTransform, float m_rotationDamping, Types cameraType ) {

        // Branches on the active camera's type. A null look transform leaves the rotation
        // untouched.
        if ( myTransform != null ) {
            // StandStill
            if ( myActiveCamera.type == Types.StandStill ) {
                activeCameraTransform.LookAt( new Vector3( myTransform.position.x, myTransform.position.y + lastHeight, myTransform.position.z ) );
            }

            // SmoothLookAt
            else if ( myActiveCamera.type == Types.SmoothLookAt ) {

                // Reversing has hysteresis: yaw flips to 180 below -5 forward velocity and back to
                // 0 above -1, keeping its value in between.
                if ( driftCamera ) {
                if ( drivetrain.forwardVelo < -5 ) {
                    reverse = 180;
                }
                else if ( drivetrain.forwardVelo > -1 ) {
                    reverse = 0;
                }
                // In a forward or neutral gear beyond 30 degrees of drift, damping is scaled by
                // clamp01(2 - angle/30). 45 degrees gives 0.5 and 60 or more gives 0, which
                // freezes the rotation. A negative angle gives a factor that clamps to 1.
                if ( Mathf.Abs( cardynamics.driftAngle ) > 30 && drivetrain.ratio >= 0 ) {
                    m_rotationDamping = myActiveCamera.rotationDamping * Mathf.Clamp01( 2 - cardynamics.driftAngle / 30 );
                } else {
                    m_rotationDamping = myActiveCamera.rotationDamping;
                }
                } else {
                m_rotationDamping = myActiveCamera.rotationDamping;
                reverse = 0;
                }

                // The target angles stack the orbit offset, the target's pitch and yaw, the
                // configured angles, head pitch and the reverse yaw. Roll is zero, so the view
                // stays level.
                Quaternion targetRotation = Quaternion.Euler(y + myTransform.eulerAngles.x + myActiveCamera.pitchAngle + deltaPitchAngle,
            	    x + myTransform.eulerAngles.y + myActiveCamera.yawAngle + reverse, 0);
                rotation = Quaternion.Slerp( activeCameraTransform.rotation, targetRotation, Time.deltaTime * m_rotationDamping );
                activeCameraTransform.rotation = rotation;
            }

            // Ariel
            else if ( myActiveCamera.type == Types.Ariel ) {
                // Each frame the camera is reset to target plus offset and then turned about the
                // target's vertical axis by the accumulated angle, so the orbit cannot drift
                // before it is aimed at the target.
                orbitAngle += orbitSpeed * Time.deltaTime;
                if ( orbitAngle > 360 ) {
                    orbitAngle -= 360;
                } else if ( orbitAngle < 0 ) {
                    orbitAngle += 360;
                }
                activeCameraTransform.position = myTransform.position + offset;
                activeCameraTransform.RotateAround( myTransform.position, Vector3.up, orbitAngle );
                Quaternion q = new Quaternion();
                q.SetLookRotation( myTransform.position - activeCameraTransform.position );
                activeCameraTransform.rotation = q;
            }

            // Else
            else {
                // Used by FixedTo and HeadPhysics. Unlike SmoothLookAt it keeps the transform's
                // roll, so the view banks with that transform.
                Quaternion targetRotation = Quaternion.Euler(y + myTransform.eulerAngles.x + myActiveCamera.pitchAngle + deltaPitchAngle,
                    x + myTransform.eulerAngles.y + myActiveCamera.yawAngle, myTransform.eulerAngles.z);
                rotation = Quaternion.Slerp( activeCameraTransform.rotation, targetRotation, Time.deltaTime * m_rotationDamping );

                activeCameraTransform.rotation = rotation;
            }
        }
    }

    // Set position of camera using its target
    private void SetCameraPosition( Transform myTransform, float m_distanceDamping, Types cameraType ) {
        // StandStill
        if ( myActiveCamera.type == Types.StandStill && myTransform != null ) {
            // Ariel is positioned inside SetCameraRotation, so there is no Ariel branch here.
            activeCameraTransform.position = myTransform.position;
        }
        else if ( myActiveCamera.type == Types.StandStill && myTransform == null ) {

            // veloDistance moves toward velo divided by damping, by at most 1/damping per call. At
            // damping 500 and velo 50 it approaches 0.1 in steps of 0.002.
            veloDistance += Mathf.Clamp( drivetrain.velo / m_distanceDamping - veloDistance, -1f / m_distanceDamping, 1f / m_distanceDamping );
            // Backs off from the pose saved at switch time along the current view direction, then
            // rises by height.
            Vector3 endPosition = lastCameraPosition -
                activeCameraTransform.forward * (myActiveCamera.distance + veloDistance) + Vector3.up * myActiveCamera.height;
            Vector3 finalPosition = endPosition;
            activeCameraTransform.position = finalPosition;
        }
        // headPhysics
        else if ( myActiveCamera.type == Types.HeadPhysics ) {

            // HeadPhysics reads myActiveCamera.position directly. It sits distance behind that
            // anchor along the view, raised by height, then shifted opposite to deltaMovement in
            // the anchor's axes: a forward head offset of 0.1 moves the camera 0.1 back.
            Vector3 endPosition = - activeCameraTransform.forward * myActiveCamera.distance -
            (deltaMovement.z * myActiveCamera.position.forward + deltaMovement.y * myActiveCamera.position.up + deltaMovement.x * myActiveCamera.position.right);
            Vector3 finalPosition = new Vector3 (myActiveCamera.position.position.x, 
                    myActiveCamera.position.position.y + myActiveCamera.height, myActiveCamera.position.position.z) + endPosition;
            activeCameraTransform.position = finalPosition;

        }

        // else
        else if ( myActiveCamera.type != Types.Ariel ) {
            if ( myTransform != null ) {
                
                // FixedTo keeps a constant distance, while the other types pull back with speed.
                if ( myActiveCamera.type != Types.FixedTo ) {
                    veloDistance += Mathf.Clamp( drivetrain.velo / m_distanceDamping - veloDistance, -1f / m_distanceDamping, 1f / m_distanceDamping );
                } else {
                    veloDistance = 0;
                }

                Vector3 endPosition = myTransform.position - activeCameraTransform.forward * (myActiveCamera.distance + veloDistance) + Vector3.up * myActiveCamera.height;
                Vector3 finalPosition = endPosition;

                activeCameraTransform.position = finalPosition;
            }
        }
    }

/// <summary>
/// Clears the orbit offsets, saves the outgoing pose and height, and levels the camera to yaw only.
/// Only when leaving index 0 does that levelled rotation become the FreeOrbit base.
/// </summary>
public void ChangeCameraInternal( int _newCameraIndex, int _oldCameraIndex, bool saveIndex = true ) {
        x = y = 0;
        lastCameraPosition = activeCameraTransform.position;
        lastPitchAngle = cameras[_oldCameraIndex].pitchAngle;
        lastHeight = cameras[_oldCameraIndex].height;
        activeCameraTransform.localEulerAngles = new Vector3( 0, activeCameraTransform.localEulerAngles.y, 0 );
        if ( _oldCameraIndex == 0 ) {
            lastCameraRotation = activeCameraTransform.rotation;
        } else {
            lastCameraRotation = Quaternion.identity;
        }

        activeCameraIndex = _newCameraIndex;
        oldCameraIndex = _oldCameraIndex;

        Debug.Log ( "activeCameraIndex: " + activeCameraIndex );
        
        // FreeOrbit always starts pitched 15 degrees at distance 4.5.
        if ( cameras[ activeCameraIndex ].type == Types.FreeOrbit ) {
            y = 15;
            cameras[ activeCameraIndex ].distance = 4.5f;
        }
        activeCamera.nearClipPlane = cameras[ activeCameraIndex ].nearClipPlane;

		// The shadow distance is a global quality setting, and it follows each camera's value.
		QualitySettings.shadowDistance = cameras [activeCameraIndex].shadowDistance;
		
        myActiveCamera = cameras[ activeCameraIndex ];
        
        if ( replayCamManager ) {
            replayCamManager.activeCamera = myActiveCamera;
        }
        
        // The index is persisted only when saveIndex is true, the camera is not a replay camera,
        // and an OptionsManager exists.
        if ( saveIndex && !cameras[activeCameraIndex].isReplay ) {
            if( OptionsManager.Instance != null && !(cameras[_newCameraIndex].isReplay))
	    {
                PersistentData.Instance.activeCameraIndex = activeCameraIndex;
                OptionsManager.Instance.SaveOptionsToPlayerPrefsObscured();
	    }
        }
    }

    /// <summary>
    /// Advances with wraparound and skips entries whose isSelectable is false. At least one entry
    /// must be selectable, or the search never ends. Example: three entries, active 2, entry 0
    /// unselectable: 2 wraps to 0, then goes to 1.
    /// </summary>
    public void ChangeCamera() {
        oldCameraIndex = activeCameraIndex;
        activeCameraIndex++;

        if ( activeCameraIndex >= cameras.Length ) {
            activeCameraIndex = 0;
        }

        while ( !cameras[activeCameraIndex].isSelectable ) {
            activeCameraIndex++;

            if ( activeCameraIndex >= cameras.Length ) {
                activeCameraIndex = 0;
            }
        }
        
        ChangeCameraInternal( activeCameraIndex, oldCameraIndex );
    }

    void FixedUpdate () {
        // Steps the head model at the physics rate, except in replay mode. For every other type
        // the near clip plane is reset to 0.3 each step.
        if ( myActiveCamera.type == CarCameras.Types.HeadPhysics ) {
            if ( !cardynamics.replayMode ) {
                oldVelocity = velocity;
                // Local axes, so x is sideways, y up and z forward.
                velocity = parentTarget.InverseTransformDirection( parentTarget.GetComponent<Rigidbody>().velocity );
                // When the previous velocity is exactly zero, deltaVelocity keeps its last value
                // instead of jumping by the whole velocity.
                if ( oldVelocity != Vector3.zero )
                    deltaVelocity = velocity - oldVelocity;
                
                // Calculate the camera position if angular camera method is selected
                accel = deltaVelocity / Time.deltaTime;

                compression = deltaMovement;
                // The head offset acts as spring compression and the damper opposes the velocity
                // change. The sum is doubled and divided by a mass of 6 to give the neck's
                // acceleration.
                springForce = new Vector3( springRate.x * compression.x, springRate.y * compression.y, springRate.z * compression.z );
                damperForce = -new Vector3( deltaVelocity.x * dampRate.x, deltaVelocity.y * dampRate.y, deltaVelocity.z * dampRate.z );
                float weightFactor = 2f; // Neck relaxed compared to being tensioned
                totalForce = ( springForce + damperForce ) * weightFactor;
                float headMass = 6;

                accel2 = totalForce / headMass;

                // Only sideways acceleration is capped, keeping its direction.
                if ( Mathf.Abs( accel2.x ) > 100 ) {
                    // Example: -250 becomes -100.
                    accel2.x = 100 * Mathf.Sign( accel2.x );
                }

                // Let the bounciness reduce at higher speed-practical but not real life
                deltaMovement += ( accel - accel2 ) * Time.deltaTime * Time.deltaTime * 0.5f * cardynamics.fixedTimeStepScalar;
                deltaMovement.x = Mathf.Clamp( deltaMovement.x, -0.01f, 0.01f );
                deltaMovement.y = Mathf.Clamp( deltaMovement.y, -0.1f, 0.1f );
                deltaMovement.z = Mathf.Clamp( deltaMovement.z, -0.2f, 0.2f );
                // 20 degrees per unit of vertical minus fore-aft offset. Example: y 0.1 and z -0.1
                // give 4 degrees.
                deltaPitchAngle = deltaMovement.y * 20 - deltaMovement.z * 20;
                deltaPitchAngle = Mathf.Clamp( deltaPitchAngle, -5, 5 );
                // Drift beyond 5 degrees gives half as much angle, with the drift's sign. Example:
                // 25 degrees gives 10, with a cap of 40.
                float deltaRoll = Mathf.Abs( cardynamics.carController.driftAngle ) - 5;
                if ( deltaRoll < 0 )
                    deltaRoll = 0;
                deltaRoll *= Mathf.Sign( cardynamics.carController.driftAngle ) * 0.5f;
                deltaRoll = Mathf.Clamp( deltaRoll, -40, 40 );

                // Reduce head banking at low speeds
                if ( drivetrain.velo < 10 ) {
                    // Below speed 10 the angle scales linearly: at 4 it keeps 40%.
                    deltaRoll *= drivetrain.velo * 0.1f;
                }

                // Flipped when moving backward, then written as the anchor's local y angle.
                deltaRoll *= Mathf.Sign( drivetrain.forwardVelo );
                myActiveCamera.position.transform.localEulerAngles = new Vector3( myActiveCamera.position.transform.localEulerAngles.x,
                    deltaRoll, myActiveCamera.position.transform.localEulerAngles.z );
            }
        } else {
            activeCamera.nearClipPlane = .3f;
        }
    }

    /// <summary>
    /// Wraps once by 360, then clamps. Example: 400 becomes 40 and is then clamped to the limits.
    /// </summary>
    private static float ClampAngle(float angle, float min, float max) {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
	}

/// <summary>
/// Per-camera settings edited in the inspector. target is what the camera follows or looks at, and
/// position is the anchor used by FixedTo, HeadPhysics and StandStill.
/// </summary>
[System.Serializable]
public class MyCamera {
    public CarCameras.Types type;
    public Transform target;
    public Transform position;
    /// <summary>
    /// Applied each LateUpdate only when above zero.
    /// </summary>
    public int fieldOfView = 60;
    public float yawAngle = 0;
    public float pitchAngle = 0;
    /// <summary>
    /// Overwritten by auto placement, by FreeOrbit zoom, and on switching to FreeOrbit.
    /// </summary>
    public float distance = 10;
    public float height = 2.5f;
    public float rotationDamping = 3;
    /// <summary>
    /// Divides speed in the pull-back calculation, so larger values give a smaller and slower speed
    /// offset.
    /// </summary>
    public float distanceDamping = 500;
    public bool onClickMouseOrbit;
    public float nearClipPlane = 0.3f;
    public float shadowDistance = 30;
    public bool cameraPositionFromTargetDimension = false;	//defines camera distance and pitchangle
    public bool isSelectable = true;
    public bool isForRaceStart = true; // if false, Start falls back to the first camera
    public bool isReplay = false; // avoids saving a replay camera as the default camera
}

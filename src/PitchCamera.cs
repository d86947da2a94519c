/*
 * Orbits a camera around currentTarget with mouse or touch drag and pinch or scroll-wheel zoom,
 * and flies it between preset CameraLocation poses. SetTarget computes targetRotation and
 * targetPosition for the chosen location and clears cameraOnPosition. LateUpdate then calls
 * MoveCameraTowardsTarget every frame until the camera is within 0.1 degrees and 0.01 units of
 * that pose. On arrival, x, y and distance are reseeded from the camera's actual pose and
 * currentTarget is moved, so orbiting starts where the flight ended without a jump. Dragging only
 * happens while pressed is set, which OnRotatePress sets and OnRotateRelease clears.
 */
using UnityEngine;
 
 public class PitchCamera : MonoBehaviour {
     public Quaternion targetRotation;
     public Vector3 targetPosition;
     public float yawSpeed = 1.0f;
     public float pitchSpeed = 1.0f;
     public float pinchSpeed = 1.0f;
     /// <summary>
     /// Drag sensitivity: mouse input is multiplied by this and by 10 (2.5 at the default), while
     /// touch pixel deltas are multiplied by this alone.
     /// </summary>
     private float xSpeed = 0.25f;
     private float ySpeed = 0.25f;
 
     [HideInInspector] public float smoothTime = 0.3f;
 
     public float yMax = 80f;
     public float yMin;
     
     public float distanceMin = 4.0f;
     public float distanceMax = 30.0f;
     
     public float orbitDamping = 10.0f;
     [HideInInspector] public bool pressed = false;
 
     /// <summary>
     /// Added to the location's yaw in SetTarget by way of yawSmoothed, which only takes this value
     /// while a flight is running.
     /// </summary>
     public float yaw;
     private float lastDist;
     private float curDist;
 
     public GameObject currentTarget;
     public bool enableCameraRotation;
 
     public float startX = -24f;
     public float startY = 24f;
     public float startDistance = 4f;
     /// <summary>
     /// Orbit yaw (x) and pitch (y) in degrees, fed to Quaternion.Euler(y, x, 0) while the camera
     /// is on position.
     /// </summary>
     public float x = 0f;
     public float y = 0f;
     private float yawSmoothed;
     private float pitchSmoothed;
     [HideInInspector] public float yawVelocity;
     private float pitchVelocity;
 
     public float distance;
     public int activeLocation = 0;
     public float positionShiftZ = 0f;
     public float positionShiftY = 0f;
 
     public CameraLocation[] cameraLocations;
 
     /// <summary>
     /// False while the camera flies to a location, and true once it has arrived and orbiting input
     /// is handled.
     /// </summary>
     public bool cameraOnPosition = true;
 
     Quaternion myRotation;
     Transform activeCameraTransform;
 
     /// <summary>
     /// Wraps at most once by 360 before clamping, so 370 becomes 10 and then stays 10 within
     /// 0..80, while 800 only becomes 440 and is then clamped to the maximum.
     /// </summary>
     static float ClampAngle (float angle, float min, float max) {
         if (angle < -360F) angle += 360F;
         else if (angle > 360F) angle -= 360F;
         return Mathf.Clamp (angle, min, max);
     }
 
     [HideInInspector] public bool isActive = true;
     bool firstTime = true;
 
     /// <summary>
     /// Seeds the orbit angles from the camera's current pose so the first LateUpdate does not snap
     /// the rotation.
     /// </summary>
     void Start () {
         activeCameraTransform = transform;
 
         startX = activeCameraTransform.eulerAngles.y;
         startY = activeCameraTransform.eulerAngles.x;
         // eulerAngles.x is 0 to 360; a slight upward pitch maps to a small negative angle.
         if(startY > 180f)
             startY -= 360f;
 
         x = startX;
         y = startY;
 
         distance = startDistance;
     }
 
 
     /// <summary>
     /// Switches to another preset: the old location is deactivated and its arrival flag is
     /// cleared, and the new one has its pitch and distance offset reset to 0. A given CameraPosRot
     /// overrides the location's pose, with its height raised by 1. The offset vector is built in
     /// the location's frame and rotated by targetRotation. For example, position (0,1,5) with
     /// shifts Z 2 and Y 0.5 gives (0,1.5,-7) before rotation. Setting firstTime makes the next
     /// flight record a new starting gap.
     /// </summary>
     public void SetTarget(int myActiveLocation, bool useEulerAngles = true, CameraPosRot myCameraPosRot = null , float mpositionShiftZ = 0, float mpositionShiftY = 0) {
 
         if(activeLocation != myActiveLocation) {
             cameraLocations[activeLocation].isActive = false;
             cameraLocations[activeLocation].carHasReachedPosition = false;
         }
 
         activeLocation = myActiveLocation;
         cameraLocations[activeLocation].isActive = true;
 
         cameraLocations[activeLocation].pitch = 0;
         cameraLocations[activeLocation].distance = 0;
 
         if(myCameraPosRot != null) {
             cameraLocations[activeLocation].position = new Vector3( myCameraPosRot.cameraPosition.x, myCameraPosRot.cameraPosition.y + 1f, myCameraPosRot.cameraPosition.z);
 
             cameraLocations[activeLocation].eulerAngles = new Vector3( myCameraPosRot.cameraEulerAngles.x, myCameraPosRot.cameraEulerAngles.y, myCameraPosRot.cameraEulerAngles.z);
         }
 
         positionShiftZ = mpositionShiftZ;
         positionShiftY = mpositionShiftY;
 
         if(useEulerAngles) {
             targetRotation = Quaternion.Euler(cameraLocations[activeLocation].eulerAngles.x + cameraLocations[activeLocation].pitch, cameraLocations[activeLocation].eulerAngles.y + yawSmoothed, cameraLocations[activeLocation].eulerAngles.z);
         }
         else {
             // Without euler angles the camera keeps its own yaw and roll, and pitch is set to
             // zero.
             targetRotation = Quaternion.Euler(0, activeCameraTransform.eulerAngles.y, activeCameraTransform.eulerAngles.z);
         }
 
         Vector3 dist = new Vector3(cameraLocations[activeLocation].position.x,  cameraLocations[activeLocation].position.y + positionShiftY, -(cameraLocations[activeLocation].distance + cameraLocations[activeLocation].position.z + positionShiftZ));
 
         targetPosition = targetRotation * dist;
 
         cameraOnPosition = false;
         firstTime = true;
     }
 
     void OnRotatePress ()
     {
         this.pressed = true;
     }
 
     void OnRotateRelease ()
     {
         this.pressed = false;
     }
    
     void LateUpdate () {
 
         if(!isActive)
             return;
 
         if(cameraOnPosition) {
             if(cameraLocations[activeLocation].isDraggingEnabled) {
                 // Mouse orbiting needs the press flag, a held right button and no touches, so a
                 // touch on a device that also reports mouse input is not counted twice.
                 if(pressed && Input.GetMouseButton(1) && Input.touchCount==0) {
                     // Horizontal change is capped at 10 degrees per frame. Vertical change is
                     // only bounded afterwards by yMin..yMax.
                     x += Mathf.Clamp(Input.GetAxis( "Mouse X" ) * xSpeed * 10, -10, 10);
                     y -= Input.GetAxis( "Mouse Y" ) * ySpeed * 10;
                 }
                 else if(pressed && Input.touchCount==1) {
                     x += Mathf.Clamp(Input.GetTouch(0).deltaPosition.x * xSpeed, -10, 10);
                     y -= Input.GetTouch(0).deltaPosition.y * ySpeed;
                 }
 
                 y = ClampAngle (y, yMin, yMax);
 
                 // A fixed step of 0.02*orbitDamping (0.2 by default) moves the camera a fifth of
                 // the remaining rotation each frame, whatever the frame time.
                 myRotation = Quaternion.Slerp(activeCameraTransform.rotation, Quaternion.Euler(y, x, 0), 0.02f * orbitDamping);
 
                 // The pinch zoom counts on each frame where one of the two touches moves.
                 if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
                 {
                       
                         Touch t1 = Input.GetTouch(0);
                         Touch t2 = Input.GetTouch(1);
 
                         // The previous finger spread is rebuilt from position minus
                         // deltaPosition. A growing spread zooms in: deltas (10,0) and (-10,0)
                         // change distance by 20*pinchSpeed*0.01, which is 0.2 at the default.
                         curDist = Vector2.Distance(t1.position, t2.position);
                         lastDist = Vector2.Distance(t1.position - t1.deltaPosition, t2.position - t2.deltaPosition);
                         if (curDist > lastDist)
                             distance -= Vector2.Distance(t1.deltaPosition, t2.deltaPosition) * pinchSpeed * .01f;
                         else
                             distance += Vector2.Distance(t1.deltaPosition, t2.deltaPosition) * pinchSpeed * .01f;
                         lastDist = curDist;
 
                 } else if (Input.GetAxis("Mouse ScrollWheel") != 0) {//ipad pencil
                     // A positive scroll value moves the camera farther away, with no scaling.
                     distance += Input.GetAxis("Mouse ScrollWheel");
                 }
                     
                 // Every zoom source is bounded here, between 4 and 30 by default.
                 distance = Mathf.Clamp (distance, distanceMin, distanceMax);
 
                 Vector3 distance2 = new Vector3(0.0f, 0.0f, -distance);
                 // The camera sits distance units behind the target along its own forward axis, so
                 // it keeps facing the target.
                 Vector3 position = myRotation * distance2 + currentTarget.transform.position;
 
                 activeCameraTransform.rotation = myRotation;
                 activeCameraTransform.position = position;
 
             }
             else if(cameraLocations[activeLocation].attractorAroundX && cameraLocations[activeLocation].pitch != 0) {
                 // factor keeps its value between frames, so the pull toward zero pitch grows each
                 // frame. At 60 fps and strength 1 it gains about 0.17 per frame, and pitch
                 // reaches exactly 0 once factor is at least 1.
                 factor += (Time.deltaTime*10f)*cameraLocations[activeLocation].attractorStrength;
                 cameraLocations[activeLocation].pitch = Mathf.Lerp(cameraLocations[activeLocation].pitch, 0, factor); ;
             }
 
             // Runs in both the drag and the attractor cases while on position, keeping the
             // location's pitch inside its own limits.
             cameraLocations[activeLocation].pitch = Mathf.Clamp(cameraLocations[activeLocation].pitch, cameraLocations[activeLocation].minimumPitch, cameraLocations[activeLocation].maximumPitch);
 
         }
         else {
 
             MoveCameraTowardsTarget();
         }
     }
 
     /// <summary>
     /// Eases the camera toward targetRotation and targetPosition. The speed is
     /// Time.deltaTime*(2+5*fact), where fact stays 0 until the gap falls below 20% of the starting
     /// gap and then rises linearly to 1. For example, with a starting gap of 10 and a current gap
     /// of 1, fact = (2-1)/2 = 0.5 and the rate is 4.5. The startPosDiff check avoids dividing by
     /// zero when the camera started on the target.
     /// </summary>
     void MoveCameraTowardsTarget() {
         yawSmoothed = yaw;
 
         posDiff = (activeCameraTransform.position - targetPosition).magnitude;
 
         if(firstTime) {
             startPosDiff = posDiff;
             firstTime = false;
         }
         angleDiff = Quaternion.Angle(activeCameraTransform.rotation, targetRotation);
         float fact = startPosDiff * 0.2f - posDiff;
         if(fact < 0)
             fact = 0;
 
         if(startPosDiff != 0)
             fact /= startPosDiff * 0.2f;
 
         activeCameraTransform.rotation = Quaternion.Slerp(activeCameraTransform.rotation, targetRotation, Time.deltaTime * (2f + fact * 5));
         // Vector3.Slerp interpolates direction and length about the world origin, so the path
         // arcs around it instead of running straight.
         activeCameraTransform.position = Vector3.Slerp(activeCameraTransform.position, targetPosition, Time.deltaTime * (2f + fact * 5));
 
         // Arrival test: once it passes, the orbit state is rebuilt from the final pose.
         if(angleDiff < 0.1f && posDiff < 0.01f) {
 
             startX = activeCameraTransform.eulerAngles.y;
             startY = activeCameraTransform.eulerAngles.x;
 
             if(startY > 180f)
                 startY -= 360f;
 
             x = startX;
             y = startY;
 
             startDistance = cameraLocations[activeLocation].startDistance + positionShiftZ;
             distance = startDistance;
 
             // Equals |location.startDistance - location.position.z| * 0.1. For example, 8 and 3
             // lift the target by 0.5.
             float targetLift = Mathf.Abs(startDistance - positionShiftZ - cameraLocations[activeLocation].position.z) * 0.1f;
 
             // The target's x is the negated location x, its height includes the lift and the Y
             // shift, and its z is unchanged.
             currentTarget.transform.position = new Vector3(-cameraLocations[activeLocation].position.x, cameraLocations[activeLocation].position.y + targetLift + positionShiftY, currentTarget.transform.position.z);
 
             cameraOnPosition = true;
         }
     }
     [HideInInspector] public bool firstTouch = false;
     private float startPosDiff;
     private float factor = 0;
     private float deltaYaw;
     private float deltaPitch;
     public float posDiff;
     public float angleDiff;
 }
 
 
 /// <summary>
 /// Per-location settings. Being serializable, an array of them can be edited in the Inspector.
 /// </summary>
 [System.Serializable]
 public class CameraLocation{
     public bool isActive = false;
     public string name;
 
     public Vector3 position;    //Current position of camera
     public Vector3 eulerAngles;
 
     public float startDistance;
     public float carEulerAngleY = 0f;
 
     [HideInInspector] public Quaternion rotation;
 
     public bool attractorAroundY = false; // Attract to restore original rotation
     public bool attractorAroundX = false; // Attract to restore original rotation
     public bool stopCarRotation = false;
     public bool carHasReachedPosition = false;
 
     public bool isDraggingEnabled = true;
 
     /// <summary>
     /// SetTarget resets this to 0 and adds it to the depth offset.
     /// </summary>
     public float distance = 0;   //Current position of offset
     public float minimumDistance;   //Minimum distance
     public float maximumDistance;   //Maximum distance
     public float attractorStrength = 1f; // Attractor smoothing
 
     public float pitch = 0;    //Current angle of camera around the X axis
     public float minimumPitch;  //Minimum angle allowed
     public float maximumPitch;   //Maximum angle allowed
     public float rotateFactor = 1f;  //Angle speed multiplier
 }

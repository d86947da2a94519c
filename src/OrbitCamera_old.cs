/*
 * Orbits the view camera around a centre point that shifts toward orbitMin or orbitMax as the
 * azimuth changes. Update turns mouse drags into a smoothed delta that coasts after release, and
 * it handles zoom. LateUpdate then turns that delta and any queued additionalRotation into azimuth
 * and tilt and places the camera, keeping it above minHeight.
 */
#pragma warning disable 0108
using UnityEngine;


public class OrbitCamera_old : MonoBehaviour
{
    public Vector2 tiltAngleMinMax = new Vector2(-20,20);

    public float initDistance = 5f;
    public Vector2 distanceMinMax = new Vector2(1f, 10f);

    public Vector2 centerDistanceEffectMinMax= new Vector2(1f, 5f);

    public float rotationSpeed = 1f;

    public float dampening = 0.95f;

    public float minHeight = .1f; // min distance from ground

    private Vector3 _orbitCenter = Vector3.zero;

    public Transform orbitCenter;
    public Transform orbitMin;
    public Transform orbitMax;

    public float distance = 1.0f;

    public float dofDistMin = 1f; // depth of field 
    public float dofDistMax = 2f;
    public float dofFocalMin = 1f;
    public float dofFocalMax = 2f;

    public Vector2 initAngles;
    public float azimuthAngle;
    private float tiltAngle;

    public float ler;

    private Vector3 _storedMouseDelta = Vector2.zero;
    public Camera view;
    public Vector2 additionalRotation;

    private bool _captureOrbit = false;
    private Vector3 _previousMousePosition;


	private void Start()
    {
        if (view == null)
        {
            view = Camera.main;
        }
        Init();
    }

    private void Init()
    {
        distance = initDistance;
        azimuthAngle = initAngles.x;
        tiltAngle = initAngles.y;
        _storedMouseDelta = Vector2.zero;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _captureOrbit = true;
            _storedMouseDelta = Vector2.zero;
            _previousMousePosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _captureOrbit = false;
        }

        if (_captureOrbit)
        {
            // Averages half the previous delta with half of this frame's movement. After release
            // the delta shrinks by dampening each frame, so at 0.95 the spin fades out.
            _storedMouseDelta = _storedMouseDelta * 0.5f + 0.5f * (Input.mousePosition - _previousMousePosition);
            _previousMousePosition = Input.mousePosition;
        }
        else
        {
			_storedMouseDelta *= dampening;            
        }

        float zoomAmount = Input.GetAxis("Mouse ScrollWheel");

        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Arrow keys replace the scroll value, and Down wins if both are held.
            zoomAmount = Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            zoomAmount = -Time.deltaTime;
        }

        if (Mathf.Abs(zoomAmount) > 0f)
        {
            // Zoom scales the distance, e.g. 5 × (1 - 0.1) = 4.5, then clamps it to
            // distanceMinMax.
            distance = Mathf.Clamp(distance * (1f - zoomAmount), distanceMinMax.x, distanceMinMax.y);
        }
    }

    private void LateUpdate()
    {
        UpdatePosition();
        UpdateView();
    }
        
    private void UpdatePosition()
    {
        // Skips all updates once the drag delta and the queued rotation have decayed below small
        // thresholds.
        if (_storedMouseDelta.sqrMagnitude > 0.0001f || Vector2.SqrMagnitude(additionalRotation) > 0.00001f)
        {
            // Consumes a fraction of the queued rotation each frame: about 0.083 of what remains
            // at 60 fps, and all of it once a frame takes 0.2 s or more.
            float deltaTimeMulti = Mathf.Min(Time.deltaTime * 5f, 1f);
            float rotationH = additionalRotation.x * deltaTimeMulti; 
            additionalRotation.x -= rotationH;           
            float rotationV = additionalRotation.y * deltaTimeMulti;
            additionalRotation.y -= rotationV;

            // A drag of one screen width in a frame turns rotationSpeed degrees, and the azimuth
            // is then wrapped into -180..180.
            azimuthAngle += rotationH + (_storedMouseDelta.x) / Screen.width * rotationSpeed;

            while (azimuthAngle > 180)
            {
                azimuthAngle -= 360;
            }
            while (azimuthAngle < -180)
            {
                azimuthAngle += 360;
            }

            tiltAngle = Mathf.Clamp(tiltAngle + rotationV - (_storedMouseDelta.y) / Screen.height * rotationSpeed, tiltAngleMinMax.x, tiltAngleMinMax.y);
		}
	}

    private void UpdateView()
    {
        if (azimuthAngle >= 0)
        {
                            // ler peaks at 1 when the azimuth is 90, putting the centre fully at
                            // orbitMin, and falls to 0 at 0 or 180, so 45 gives 0.5. The negative
                            // side mirrors this toward orbitMax at -90.
                            ler = 1 - Mathf.Abs(90 - azimuthAngle) / 90;

            _orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMin.position, ler);
        }
        else
        {
                            ler = 1 - Mathf.Abs(-90 - azimuthAngle) / 90;

            _orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMax.position, ler);
        }

        // Zooming out pulls the centre back to orbitCenter. Lerp clamps t, so with the default
        // range the shift stays whole at distance 1 or less, halves at 3, and is gone at 5 or
        // more.
        _orbitCenter = Vector3.Lerp(_orbitCenter, orbitCenter.position, (distance - centerDistanceEffectMinMax.x)/(centerDistanceEffectMinMax.y- centerDistanceEffectMinMax.x));

        // Update view
        view.transform.position = _orbitCenter;
        // Resets the camera to face world forward, then yaws it about the centre and tilts it
        // about its own right axis before backing off by distance.
        view.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        view.transform.RotateAround(_orbitCenter, Vector3.up, azimuthAngle);
        view.transform.RotateAround(_orbitCenter, view.transform.right, tiltAngle);

        view.transform.Translate(0, 0, -distance);

        // Below minHeight the camera is lifted and re-aimed at the centre, which overrides the
        // tilt.
        if (view.transform.position.y < minHeight)
        {

            // Limit height
            Vector3 newViewPosition = view.transform.position;
            newViewPosition.y = minHeight;
            view.transform.position = newViewPosition;

            // Point towards orbit center
            view.transform.LookAt(_orbitCenter);
        }
    }



}

using UnityEngine;

public class TiltHorizon : MonoBehaviour
{
    private Transform myTransform;
    private float currentTilt;
    private float tiltVelocity;
    public float smooth = 0.2f;
    public float linearity = 0.6f;
    public float tiltSensivity = 2;

    void Awake()
    {
        myTransform = transform;
    }

    void LateUpdate()
    {
        // Skipped when paused (timeScale 0) so SmoothDamp never divides by a zero time step.
        if (Time.deltaTime == 0)
            return;

        // Negated so that tilting the device one way rolls the horizon the other way.
        float acc = -Input.acceleration.x;
        // linearity blends a squared response (0) with a linear one (1); e.g. acc 0.5 at 0.6 gives
        // lerp(0.25, 0.5, 0.6) = 0.4, and Sign restores the direction lost by squaring.
        float targetTilt = Mathf.Lerp(acc * acc, Mathf.Abs(acc), linearity) * Mathf.Sign(acc);
        currentTilt = Mathf.SmoothDamp(currentTilt, targetTilt, ref tiltVelocity, smooth);

        // The roll is set from the smoothed tilt, keeping the view's pitch and heading, so it does
        // not add up frame by frame.
        myTransform.rotation = Quaternion.Euler(myTransform.eulerAngles.x, myTransform.eulerAngles.y, currentTilt * tiltSensivity);
    }
}

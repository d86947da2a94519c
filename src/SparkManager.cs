/*
 * Drives left and right spark particle systems from collisions with colliders whose shared physic
 * material is the same reference as wallMaterial. OnCollisionEnter arms a side from where the
 * contact lies in local space. OnCollisionStay then plays the armed sides or stops both on each
 * contact step, depending on impact strength. OnCollisionExit stops both and disarms them, so a
 * side must be armed again by a new contact before it can spark.
 */
using UnityEngine;

public class SparkManager : MonoBehaviour
{

    public ParticleSystem leftSparkles;
    public ParticleSystem rightSparkles;

    private bool leftSparklesOn;
    private bool rightSparklesOn;

    private PhysicMaterial wallMaterial;

    // Use this for initialization
    void Start()
    {

        StopSparkles();

    }

    void PlaySparkles()
    {

        if (rightSparklesOn)
        {
            rightSparkles.Play();
        }

        if (leftSparklesOn)
            leftSparkles.Play();

    }

    void StopSparkles()
    {

        rightSparkles.Stop();
        leftSparkles.Stop();

    }

    void OnCollisionEnter(Collision collInfo)
    {

        // Moves the first contact point into this object's local space so its x tells which side
        // of the body was hit.
        UnityEngine.Vector3 localPoint = transform.InverseTransformPoint(collInfo.contacts[0].point);

        // Local x above 0.5 arms the right side and x at or below -0.5 arms the left; a contact at
        // x = 0.2 arms neither.
        if (collInfo.collider.sharedMaterial == wallMaterial && localPoint.x > .5f)
            rightSparklesOn = true;
        else if (collInfo.contacts.Length > 0
                 && collInfo.collider.sharedMaterial == wallMaterial
                && localPoint.x <= -.5f)
            leftSparklesOn = true;

    }

    void OnCollisionExit(Collision collInfo)
    {

        if (collInfo.collider != null &&
            collInfo.collider.sharedMaterial == wallMaterial)
        {

            // Both systems are stopped before the flags are cleared, so nothing keeps playing
            // after the wall contact ends.
            StopSparkles();
            rightSparklesOn = false;
            leftSparklesOn = false;
        }

    }

    void OnCollisionStay(Collision collInfo)
    {
        if (collInfo.collider != null &&
            collInfo.collider.sharedMaterial == wallMaterial)
        {
            UpdateSparkles(collInfo, 10);
        }

    }


    float UpdateSparkles(Collision collInfo, float factor)
    {

        float dot = 0;
        if (collInfo.contacts.Length > 0)
        {
            // The result is near 0 for a head-on hit, where velocity runs along the contact
            // normal, and near 1 for a scrape along the wall.
            dot = 1 - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
        }

        // With factor 10, a relative speed of 6 and dot 0.8 give 0.48, above 0.3, so sparks play;
        // a speed of 3 gives 0.24 and they stop.
        float strength = Mathf.Clamp01(collInfo.relativeVelocity.magnitude / factor * dot);

        if (strength > .3f)
        {
            PlaySparkles();
        }
        else
        {
            StopSparkles();
        }

        return strength;

    }

}

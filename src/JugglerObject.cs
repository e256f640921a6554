/*
 * Drives one juggled prop. It eases into a hand through a short local interpolation, and release
 * launches it as a free rigid body under the reference transform. It ends the game when it touches
 * ground-tagged colliders or leaves the bounds trigger. The dropped flag is cleared on each
 * release and keeps a ground hit from repeating the drop sound and game over. Grip transforms and
 * the throw config are resolved by initTransforms, which needs the juggler from GameManager.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
public class JugglerObject : MonoBehaviour
{
    public enum Type
    {
        BALL, RING, CLUB, UNDEFINED
    }
    public Type type;
    public Vector3 com;
    /// <summary>
    /// Rate at which lerpPosition rises per second; at 10 the move into the hand takes 0.1 s.
    /// </summary>
    float lerpSpeed = 10f;
    [HideInInspector]
    public Transform leftGrip;
    [HideInInspector]
    public Transform rightGrip;
    public Vector3 dynamicRotationOffset = Vector3.zero;
    [HideInInspector]
    public Rigidbody rb;
    List<Collider> colliders = new List<Collider>();
    AudioSource sound;
    public AudioClip hitSound;
    Transform myTransform;
    public bool rotating;
    public float heightMultiplier = 1f;
    public Transform configParent;
    public string configPath;
    [HideInInspector]
    public ThrowConfig config;
    public string leftGripPath;
    public string rightGripPath;
    const string boundsTag = "Finish";
    const string groundTag = "Ground";
    const string enableColliderDelayedId = "enableColliderDelayed";
    /// <summary>
    /// Set on the first ground hit after a release, so later ground contacts only raise angular
    /// drag.
    /// </summary>
    bool dropped;
    public float targetPosition;
    public MirrorTransform catchIdle;
    public float height;
    public DefaultThrow lastThrow;

    void Awake()
    {
        sound = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = com;
        // Raised cap on spin rate, in radians per second, so the torque applied at release is not
        // clipped.
        rb.maxAngularVelocity = 200f;
        myTransform = gameObject.transform;
        findColliders();
    }

    void OnEnable()
    {
        sound.mute = !GameManager.soundEnabled();
        // Enabling treats any unfinished interpolation as finished.
        lerpPosition = 1f;
    }

    float lerpPosition = 1f;
    Quaternion startRotation;
    Vector3 startPosition;
    public bool catchWithLeft;

    /// <summary>
    /// The pose is local, so it is measured against whatever parent the object has at this call;
    /// lerp then moves from it toward the parent's origin.
    /// </summary>
    public void startLerp()
    {
        lerpPosition = 0f;
        startRotation = myTransform.localRotation;
        startPosition = myTransform.localPosition;
    }

    public void stopLerp()
    {
        lerpPosition = 1f;
        myTransform.localPosition = Vector3.zero;
        myTransform.localRotation = Quaternion.identity;
    }

    public void lerp()
    {
        // Meant to be called each frame; it does nothing once the interpolation has finished or
        // was never started.
        if (lerpPosition >= 1f)
            return;

        // lerpPosition can pass 1 on the last step; the Lerp calls clamp it, so the pose lands
        // exactly at zero and identity.
        lerpPosition += lerpSpeed * Time.deltaTime;
        myTransform.localRotation = Quaternion.Lerp(startRotation, Quaternion.identity, lerpPosition);
        myTransform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, lerpPosition);
    }

    public void initTransforms(bool reset, ThrowConfig throwConfig)
    {
        // An explicit config takes precedence; otherwise it is looked up by path under
        // configParent, and a failed lookup keeps the previous config.
        if (throwConfig)
            config = throwConfig;
        else
        {
            Transform t = configParent.Find(configPath);
            if (t)
                config = t.GetComponent<ThrowConfig>();
        }
        if (config)
            config.initTransforms(reset);

        Juggler juggler = GameManager.getJuggler();
        // Grips stay unchanged when the juggler has no animator; otherwise they are found under
        // the hand bones by the stored paths.
        if (juggler.animator)
        {
            leftGrip = juggler.animator.GetBoneTransform(HumanBodyBones.LeftHand).Find(leftGripPath);
            rightGrip = juggler.animator.GetBoneTransform(HumanBodyBones.RightHand).Find(rightGripPath);
        }
    }

    void findColliders()
    {
        // Includes inactive children; triggers are left out, so enableCollider never switches
        // trigger colliders.
        Collider[] cols = GetComponentsInChildren<Collider>(true);
        foreach (Collider c in cols)
        {
            if (!c.isTrigger)
                colliders.Add(c);
        }
    }

    public void enableCollider(bool enable)
    {
        foreach (Collider c in colliders)
        {
            c.enabled = enable;
        }
    }

    public bool shouldCatch(bool leftHand) {
        // True when the asking hand is the one chosen at the last release.
        return leftHand == catchWithLeft;
    }

    public void release(Vector3 force, Vector3 torque, bool catchWithLeft)
    {
        this.catchWithLeft = catchWithLeft;
        dropped = false;
        // Low drag for flight; gameOver raises it to 5 so a dropped prop stops spinning.
        rb.angularDrag = 0.05f;
        rb.isKinematic = false;
        myTransform.parent = GameManager.referenceTransform;
        // VelocityChange ignores mass, so force is added directly to the body's velocity.
        rb.AddForce(force, ForceMode.VelocityChange);
        // Torque applies only to props marked rotating, again as a direct angular velocity change.
        if (rotating)
            rb.AddRelativeTorque(torque, ForceMode.VelocityChange);
        enableCollider(true);
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving the bounds trigger ends the game on every exit, with no dropped check.
        if (other.CompareTag(boundsTag))
        {
            Juggler juggler = GameManager.getJuggler();
            juggler.clearHands(0);
            juggler.gameOver();
            enableCollider(true);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact point decides; anything not tagged ground just plays the hit
        // sound at half volume.
        Collider collider = collision.contacts[0].otherCollider;
        if (!collider.CompareTag(groundTag))
            playSound(hitSound, 0.5f);
        else
            gameOver(collider);
    }

    void gameOver(Collider c)
    {
        rb.angularDrag = 5f;
        if (!dropped)
        {
            Juggler juggler = GameManager.getJuggler();
            dropped = true;
            // The ground collider must carry an AudioSource whose clip is the landing sound.
            AudioClip clip = c.GetComponent<AudioSource>().clip;
            playSound(clip, 1f);
            // Ends the game only while juggling, so a drop after play has stopped only makes a
            // sound.
            if (juggler.isJuggling())
            {
                juggler.clearHands(0);
                juggler.gameOver();
            }
        }
    }

    public void playSound(AudioClip clip, float volume)
    {
        // Pitch follows the time scale, so slow motion lowers the sound to match.
        sound.pitch = Time.timeScale;
        sound.PlayOneShot(clip, volume);
    }
}

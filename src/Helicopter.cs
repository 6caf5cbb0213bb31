/*
 * Flies a model helicopter from control messages. The arrow and pedal handlers store how long each
 * input is held, send stick and pedal positions to linked parts via OnLinkedRotation, and set
 * acceleration, steer and tilt. A forward press or a positive collective starts the propellers,
 * and FixedUpdate marks the state Started once every rotor Motor reaches half its speed. While
 * Started and without a Rigidbody, FixedUpdate moves the transform directly: it climbs within
 * minHeight and maxHeight, banks, pitches and yaws. A Rigidbody or any disassembled prerequisite
 * disables control.
 */
using UnityEngine;

[AddComponentMenu("Objects/Helicopter")]
public class Helicopter : MonoBehaviour
{
    public float topSpeed;
    public float accelerationMultiplier = 1f;
    public float turnRadiusMultiplier = 1f;
    public float turnSpeedMultiplier = 1f;
    public float dragMultiplier = 0.01f;
    public Vector3 forwardDirection = Vector3.zero;
    public float steerMultiplier;
    public Disassemble[] prerequisites;
    public Vector3 carUpAxis = Vector3.zero;
    public Vector3 steerAxis = Vector3.zero;
    /// <summary>
    /// Limit in degrees for both tempSteer (roll) and flyPitch; any update that would reach
    /// it is dropped.
    /// </summary>
    public float flyAngle = 45f;
    /// <summary>
    /// Scales held input time into the angle sent to linked controls, which is then clamped to
    /// ±cyclicLimit.
    /// </summary>
    public float cyclicMultiplier;
    public float cyclicLimit;
    public GameObject[] cyclicX;
    public GameObject[] cyclicZ;
    public GameObject[] collectives;
    public GameObject[] propellers;
    public GameObject[] tailControls;
    /// <summary>
    /// minHeight is the lowest position allowed; being more than 0.2 above it counts as flying.
    /// </summary>
    public float minHeight;
    public float maxHeight;

    /// <summary>
    /// Goes from Stopped to Starting on a forward press or positive collective, from Starting to
    /// Started when the rotors are up to speed, and back to Stopped when landed with no arrow held.
    /// </summary>
    HelicopterState state;
    float steer;
    /// <summary>
    /// Accumulated roll input, changed in steps of 5 × deltatime by the side arrows.
    /// </summary>
    float tempSteer;
    float acceleration;
    /// <summary>
    /// The direct fields hold analog positions from OnCyclic, OnCollective and the pedal-direct
    /// handlers. They only apply while the matching arrow or pedal is released, and pressing that
    /// input clears them.
    /// </summary>
    float directCollective;
    float directCyclicX;
    float directCyclicY;
    float directRudderLeft;
    float directRudderRight;
    Vector3 relativeVelocity;
    float forwardTime, backTime, forwardCyclicTime, backCyclicTime, leftCyclicTime, rightCyclicTime, leftPedalTime, rightPedalTime;
    /// <summary>
    /// Accumulated pitch input; it tilts the body and drives the forward drift.
    /// </summary>
    float flyPitch;
    /// <summary>
    /// Subtracted from forwardTime so that time held before spin-up finished does not count toward
    /// pitch; it is reset to 0 on release.
    /// </summary>
    float forwardModifier;
    /// <summary>
    /// Rest rotation the model turns back toward while Stopped.
    /// </summary>
    Quaternion originalRotation;
    bool isFlying = false;

    // Use this for initialization
    protected void Start()
    {
        originalRotation = transform.rotation;

    }

    public void OnRightPedal(float deltatime)
    {
        if (deltatime > 0)
        {
            directRudderLeft = directRudderRight = 0;
        }
        // Example: a pedal held 0.4 s with no direct rudder gives 0.4; with cyclicMultiplier 10
        // and the left pedal at 0, the tail controls receive 4, clamped to cyclicLimit. Only this
        // handler sends to tailControls.
        rightPedalTime = deltatime + directRudderRight;
        foreach (GameObject go in tailControls)
        {
            if (go)
            {
                go.SendMessage("OnLinkedRotation", Mathf.Clamp(cyclicMultiplier * (rightPedalTime-leftPedalTime), -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
            }
        }

        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
            return;
        //states
        if (state != HelicopterState.Started)
            return;
    }

    public void OnLeftPedal(float deltatime)
    {
        if (deltatime > 0)
        {
            directRudderLeft = directRudderRight = 0;
        }
        leftPedalTime = deltatime + directRudderLeft;
        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
            return;
        //states
        if (state != HelicopterState.Started)
            return;


    }


    public void OnRightArrow(float deltatime)
    {
        rightCyclicTime = deltatime;
        foreach (GameObject go in cyclicZ)
        {
            if (go)
            {
                go.SendMessage("OnLinkedRotation", Mathf.Clamp(cyclicMultiplier * (rightCyclicTime - leftCyclicTime), -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
            }
        }

        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
            return;
        //states
        if (state != HelicopterState.Started)
            return;

        // Roll changes by 5 per held second. A step that would push |tempSteer| to flyAngle or
        // beyond is ignored: with flyAngle 45 and tempSteer 44, a step of 2 is dropped.
        float t = tempSteer + 5f * deltatime;
        if (deltatime > 0)
        {
            directCyclicX = 0;
            if (Mathf.Abs(t) < flyAngle)
            {
                tempSteer = t;
            }
        }
        else if (leftCyclicTime == 0f)
        {
            t = tempSteer + directCyclicX;
            if (Mathf.Abs(t) < flyAngle)
            {
                tempSteer = t;
            }
        }
    }
    public void OnLeftArrow(float deltatime)
    {
        leftCyclicTime = deltatime;
        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
            return;
        //states
        if (state != HelicopterState.Started)
            return;

        if (!CheckPrerequisites())
            return;
        float t = tempSteer - 5f * deltatime;
        if (deltatime > 0)
        {
            directCyclicX = 0;
            if (Mathf.Abs(t) < flyAngle)
            {
                tempSteer = t;
            }
        }
        else if (rightCyclicTime == 0f)
        {
            t = tempSteer + directCyclicX;
            if (Mathf.Abs(t) < flyAngle)
            {
                tempSteer = t;
            }
        }

    }

    public void OnForwardArrow(float deltatime)
    {
        forwardCyclicTime = deltatime;

        // Linked cyclic parts update only while back is released; OnBackArrow makes the mirror
        // check, so holding both arrows leaves them unchanged.
        if (backCyclicTime == 0f)
        {
            foreach (GameObject go in cyclicX)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedRotation", Mathf.Clamp(cyclicMultiplier * deltatime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // With a Rigidbody or a disassembled prerequisite, thrust is zeroed and the handler stops
        // after moving the linked controls.
        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
        {
            acceleration = 0;
            return;
        }
        if (deltatime > 0)
        {
            // The first forward press spins up the propellers; flight inputs take effect only
            // after FixedUpdate marks the state Started.
            if (state == HelicopterState.Stopped)
            {
                //start propellers up!
                foreach (GameObject go in propellers)
                {
                    if (go)
                    {
                        go.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
                    }
                }
                state = HelicopterState.Starting;
            }
            //states
            if (state == HelicopterState.Started)
            {


                acceleration = accelerationMultiplier;
                directCollective = 0.0f;
                steer = steerMultiplier * tempSteer;

                // steer must be non-zero because FixedUpdate runs its flight logic only while
                // |steer| > 0.
                if (steer == 0f) steer = 0.00001f;

                // Pitch grows by 5 times the previous call's forwardTime, staying within
                // ±flyAngle.
                if (Mathf.Abs(flyPitch + 5f * forwardTime) < flyAngle)
                {
                    flyPitch += 5f * forwardTime;
                }
            }
        }
        else if (backTime == 0f)
        {
            acceleration = directCollective;
            if (Mathf.Abs(flyPitch + directCyclicY) < flyAngle)
            {
                flyPitch += directCyclicY;
            }
        }
        if (deltatime == 0f)
        {
            forwardModifier = 0;
        }

        // Stored for the next call and for FixedUpdate, which reads zero here as forward released.
        forwardTime = deltatime - forwardModifier;

        if (backTime == 0f)
        {
            foreach (GameObject go in collectives)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedRotation", Mathf.Clamp(cyclicMultiplier * (deltatime), -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void OnBackArrow(float deltatime)
    {
        backCyclicTime = deltatime;

        if (forwardCyclicTime == 0f)
        {
            foreach (GameObject go in cyclicX)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedRotation", Mathf.Clamp(-cyclicMultiplier * deltatime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // Backward thrust needs the rotors fully started; unlike forward, this input cannot start
        // them.
        if (GetComponent<Rigidbody>() || !CheckPrerequisites() || state != HelicopterState.Started)
        {
            acceleration = 0;
            return;
        }

        if (deltatime > 0)
        {
            acceleration = -accelerationMultiplier;
            directCollective = 0.0f;
            steer = steerMultiplier * tempSteer;

            if (steer == 0f) steer = 0.00001f;

            // Uses backTime from the previous call, because backTime is only updated below.
            if (Mathf.Abs(flyPitch - 5f * backTime) < flyAngle)
            {
                flyPitch -= 5f * backTime;
            }
        }
        else if (forwardTime == 0f)
        {
            acceleration = directCollective;
        }
        backTime = deltatime;
        if (forwardTime == 0f)
        {
            foreach (GameObject go in collectives)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedRotation", Mathf.Clamp(cyclicMultiplier * backTime, -cyclicLimit, cyclicLimit), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void OnCyclic(Quaternion angle)
    {
        float tiltAngle;
        Vector3 tiltAxis;
        // Splits the stick rotation into parts about the forward and left axes, scaled so 15
        // degrees gives 1. For example, a 30-degree tilt purely about forward gives directCyclicX
        // 2 and directCyclicY 0.
        angle.ToAngleAxis(out tiltAngle, out tiltAxis);
        float forwardPart = Vector3.Dot(tiltAxis, Vector3.forward);
        float leftPart = Vector3.Dot(tiltAxis, Vector3.left);
        directCyclicX = forwardPart * tiltAngle / 15f;
        directCyclicY = leftPart * tiltAngle / 15f;
    }

    public void OnCollective(float angle)
    {
        if (GetComponent<Rigidbody>() || !CheckPrerequisites())
        {
            acceleration = 0;
            return;
        }
        // Uses the same 1-per-15-degrees scaling times accelerationMultiplier; a positive angle
        // also starts the rotors from Stopped.
        directCollective = (angle * accelerationMultiplier) / 15f;
        if (steer == 0f) steer = 0.00001f;

        if (angle > 0 && state == HelicopterState.Stopped)
        {
            //start propellers up!
            foreach (GameObject go in propellers)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
                }
            }
            state = HelicopterState.Starting;
        }
    }
    public void OnLeftPedalDirect(float angle)
    {
        // Scaled so a 40-degree pedal angle equals one second of held pedal.
        directRudderLeft = angle / 40f;
    }

    public void OnRightPedalDirect(float angle)
    {
        directRudderRight = angle / 40f;
    }

    public void OnLinkedCrash()
    {
        // Only reacts while there is no Rigidbody: it stops the propellers and calls OnDisassemble
        // twice on this object's Disassemble.
        if (GetComponent<Rigidbody>() == null)
        {
            foreach (GameObject go in propellers)
            {
                if (go)
                {
                    go.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
                }
            }
            Disassemble dis = GetComponent<Disassemble>();
            if (dis)
            {
                dis.OnDisassemble();
                dis.OnDisassemble();
            }
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        //forward the collision to the child part that was hit, so its own OnCollisionEnter gets called
        foreach (ContactPoint contact in collision.contacts)
        {
            // The search ends at the first contact on the root's own collider; only a child whose
            // Disassemble has a finite collisionThreshold receives the hit.
            if (contact.thisCollider.gameObject == gameObject)
                break;

            if (contact.thisCollider.transform.IsChildOf(transform))
            {
                if (contact.thisCollider.gameObject.GetComponent<Disassemble>() != null
                    && contact.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity)
                {
                    contact.thisCollider.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
                    return;
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Once a Rigidbody exists, the engine sound is removed the first time its pitch is exactly
        // 0.5, which is the value set below when the speed is zero.
        if (GetComponent<Rigidbody>() && GetComponent<AudioSource>())
        {
            if (GetComponent<AudioSource>().isPlaying)
            {
                if (GetComponent<AudioSource>().pitch == 0.5f)
                {
                    GetComponent<AudioSource>().Stop();
                    Destroy(GetComponent<AudioSource>());
                }
            }
        }

        // Losing a prerequisite while airborne calls OnDisassemble twice; FixedUpdate returns
        // early on every step while any prerequisite is disassembled.
        if (CheckPrerequisites() == false)
        {
            if (isFlying)
            {
                isFlying = false;
                Disassemble dis = GetComponent<Disassemble>();
                if (dis)
                {
                    dis.OnDisassemble();
                    dis.OnDisassemble();
                }
            }
            return;
        }

        if (state == HelicopterState.Starting)
        {
            // Spin-up completes when all rotor Motors reach half speed. The held forward time is
            // saved as forwardModifier and the pitch is reset, so the model starts level.
            if (CheckRotorRpm())
            {
                state = HelicopterState.Started;
                forwardModifier = forwardTime;
                forwardTime = 0.0001f;
                flyPitch = 0;
            }
        }

        // Flight logic needs a forward direction and a non-zero steer, which is set only after a
        // forward, back or collective input has arrived.
        if (forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0)
        {
            isFlying = transform.position.y > minHeight + 0.2f;

            // Drag applies only when not flying, and it doubles when there is a Rigidbody.
            float drag = dragMultiplier;
            if (isFlying == true)
                drag = 0;

            // Landing: on the ground with neither arrow held, the rotors stop, inputs reset, and
            // the rest rotation takes the current yaw.
            if (!isFlying && forwardTime == 0f && backTime == 0f && state == HelicopterState.Started)
            {
                //stop propellers!
                foreach (GameObject go in propellers)
                {
                    if (go)
                    {
                        go.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
                    }
                }
                state = HelicopterState.Stopped;
                flyPitch = 0;
                acceleration = 0f;
                tempSteer = 0;
                originalRotation = Quaternion.AngleAxis(transform.rotation.eulerAngles.y - originalRotation.eulerAngles.y, Vector3.up) * originalRotation;
            }

            if (GetComponent<Rigidbody>() != null)
            {
                drag = 2.0f * dragMultiplier;
            }

            // Climbs 0.1 per physics step while thrust is non-zero; with zero thrust there is no
            // climb and a 0.04 local sink once flying.
            float climb = 0.1f;
            float sink = 0f;
            if (acceleration == 0f)
            {
                climb = 0;
                sink = -0.04f;
            }

            // Clamps the step so the position stays between minHeight and maxHeight; e.g. at y
            // 2.95 with maxHeight 3, climb becomes 0.05.
            if (transform.position.y + climb < minHeight)
                climb = minHeight - transform.position.y;
            if (transform.position.y + climb > maxHeight)
                climb = maxHeight - transform.position.y;

            if (GetComponent<Rigidbody>() == null)
            {
                if (state == HelicopterState.Started)
                {
                    transform.Translate(0, climb, 0, Space.World);
                    if (isFlying == true)
                    {
                        transform.Translate(0, sink, 0, Space.Self);

                        // Roll (z) comes from tempSteer and pitch (x) from flyPitch, both scaled by
                        // 1.5 × steerMultiplier and flipped when forwardDirection points along
                        // negative z. Yaw adds 3 × steerMultiplier × the pedal difference each
                        // step.
                        float rollAngle = -1.5f * steerMultiplier * tempSteer * Mathf.Sign(forwardDirection.z);

                        if (rollAngle == 0)
                            rollAngle = 0.00001f;

                        float pitchAngle = 1.5f * steerMultiplier * flyPitch * Mathf.Sign(forwardDirection.z);
                        float yawStep = 3 * steerMultiplier * (rightPedalTime - leftPedalTime);
                        transform.localEulerAngles = new Vector3(pitchAngle, transform.localEulerAngles.y + yawStep, rollAngle);

                        // A pitch above 5 moves the body along forwardDirection by 0.2 ×
                        // sin(pitch), kept horizontal; e.g. flyPitch 30 gives a step of 0.1.
                        if (Mathf.Abs(flyPitch) > 5f)
                        {
                            Vector3 drift = transform.TransformDirection(0.2f * Mathf.Sin(Mathf.Deg2Rad * flyPitch) * forwardDirection);
                            transform.Translate(Vector3.ProjectOnPlane(drift, Vector3.up), Space.World);
                        }

                        // Banking also slides the body sideways in proportion to the roll angle.
                        if (Mathf.Abs(rollAngle) > 0.01f)
                        {
                            Vector3 slide = transform.TransformDirection(-0.1f * rollAngle * Time.deltaTime, 0, 0);
                            transform.Translate(Vector3.ProjectOnPlane(slide, Vector3.up), Space.World);
                        }
                    }

                }

            }

            // relativeVelocity is a per-step displacement: it gains acceleration along
            // forwardDirection and loses drag of itself. The new value is accepted only while its
            // per-second speed stays below topSpeed, and tiny speeds snap to zero.
            Vector3 newVelocity = relativeVelocity + acceleration * forwardDirection * Time.deltaTime - drag * relativeVelocity;
            if (newVelocity.magnitude / Time.deltaTime < topSpeed)
            {
                relativeVelocity = newVelocity;
            }
            if (relativeVelocity.magnitude / Time.deltaTime <= 0.01f)
            {
                relativeVelocity = Vector3.zero;
            }

            if (GetComponent<Rigidbody>() == null && state == HelicopterState.Stopped)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, originalRotation, 50f * Time.deltaTime);
            }
            if (GetComponent<AudioSource>())
            {

                //has motor now
                if (!GetComponent<AudioSource>().isPlaying)
                    GetComponent<AudioSource>().Play();
                // The engine pitch rises from 0.5 at rest to 2.5 at topSpeed.
                float pitch = 0.5f + 2 * (relativeVelocity.magnitude / Time.deltaTime) / topSpeed;
                if (GetComponent<AudioSource>().pitch != pitch)
                    GetComponent<AudioSource>().pitch = pitch;
            }

        }
    }
    /// <summary>
    /// False as soon as any prerequisite part is disassembled; an empty list counts as satisfied.
    /// </summary>
    bool CheckPrerequisites()
    {
        bool res = true;
        foreach (Disassemble prereq in prerequisites)
        {
            if (prereq.GetDisassembleState() == DisassembleState.Disassembled)
            {
                res = false;
                break;
            }
        }
        return res;
    }



    /// <summary>
    /// Propellers without a Motor are ignored, so a helicopter with none counts as up to speed at
    /// once.
    /// </summary>
    bool CheckRotorRpm()
    {
        bool res = true;
        foreach (GameObject go in propellers)
        {
            if (go == null)
                continue;
            Motor motor = go.GetComponent<Motor>();
            if (motor == null)
                continue;
            if (motor.GetVelocity() < (0.5f * motor.speed))
            {
                res = false;
            }
        }
        return res;
    }

    void CreateRigidbody()
    {
        PrepRigidbody prep = GetComponent<PrepRigidbody>();
        prep.CreateRigidbody();
    }

    enum HelicopterState
    {
        Stopped,
        Starting,
        Started,
    }
}

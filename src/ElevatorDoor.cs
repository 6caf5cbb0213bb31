/*
 * Animates the elevator door mechanism. A main gear turns between its closed rotation and one
 * openAngle degrees further, and two push rods are re-aimed at their nuts. OpenDoor and CloseDoor
 * record a start rotation, a start time and a duration, and Update slerps the gear along that path
 * until the measured angle reaches the end. An open door closes by itself after doorTimeout
 * seconds, and a collision while closing reopens it. Elevator reads doorState, calls OpenDoor on
 * landing, and routes the buttons through ProcessDoorButtons and ResetDoorButtons.
 */
using UnityEngine;

public enum ElevatorDoorState
{
    Closed,
    Opening,
    Open,
    Closing
};

[AddComponentMenu("Objects/Elevator Door")]
public class ElevatorDoor : MonoBehaviour
{
    /// <summary>
    /// doorTimeout is how long the door stays open; doorOpeningDuration is the time for a full
    /// swing, in seconds.
    /// </summary>
    public float doorTimeout = 5;
    public float doorOpeningDuration = 2f;

    public ButtonSwitch doorOpenButton;
    public ButtonSwitch doorCloseButton;

    // main gear
    public GameObject mainGear;
    /// <summary>
    /// Axis in the gear's local space for the opening turn; the push rods turn about its negative.
    /// </summary>
    public Vector3 gearRotationAxis;

    // pushrods for door
    public GameObject pushRod1;
    public GameObject pushRod1Nut;
    public GameObject pushRod2;
    public GameObject pushRod2Nut;

    /// <summary>
    /// Degrees from closed to open. It must stay at or below 180, since Quaternion.Angle never
    /// reports more and Opening ends only when the measured angle equals this value.
    /// </summary>
    public float openAngle = 125;

    public GameObject[] elevatorDoorListeners = new GameObject[0];
    /// <summary>
    /// Floor doors currently coupled to this door, set by Elevator; entries may be null.
    /// </summary>
    public GameObject[] elevatorOuterDoors = new GameObject[2];

    public ElevatorDoorState doorState;

    public AudioClip doorSound;

    /// <summary>
    /// Time the current swing or open period began, and the length of the current swing.
    /// </summary>
    private float doorCurrentTime;
    private float doorMoveDuration;

    private Quaternion doorCloseRotation;
    private Quaternion doorOpenRotation;
    private Quaternion doorStartRotation;

    /// <summary>
    /// Nut positions when closed, stored as offsets from the gear so they move along with it.
    /// </summary>
    private Vector3 pushRod1NutClosePos;
    private Vector3 pushRod2NutClosePos;

    private bool canOn = true;

    // Use this for initialization
    void Start()
    {
        // The closed pose is captured from the gear here, so the gear must start closed.
        doorCloseRotation = mainGear.transform.localRotation;
        doorOpenRotation = doorCloseRotation * Quaternion.AngleAxis(openAngle, gearRotationAxis);

        pushRod1NutClosePos = pushRod1Nut.transform.position - mainGear.transform.position;
        pushRod2NutClosePos = pushRod2Nut.transform.position - mainGear.transform.position;

        GetComponent<AudioSource>().clip = doorSound;
    }

    public void OpenDoor()
    {
        if (doorState == ElevatorDoorState.Closed || doorState == ElevatorDoorState.Closing)
        {
            // The duration is computed before the state changes, because CalculateMoveDuration
            // reads the current state to scale a partial swing.
            doorMoveDuration = CalculateMoveDuration(ElevatorDoorState.Opening);
            doorState = ElevatorDoorState.Opening;
            // Starting from the gear's present rotation lets a reversal continue from where the
            // door is.
            doorStartRotation = mainGear.transform.localRotation;
            doorCurrentTime = Time.time;

            GetComponent<AudioSource>().Play();
        }
    }

    public void CloseDoor()
    {
        if (doorState == ElevatorDoorState.Open || doorState == ElevatorDoorState.Opening)
        {
            // Reversing while opening at a gear angle of 50 of 125, with a 2 s swing, takes 2 ×
            // 50/125 = 0.8 s.
            doorMoveDuration = CalculateMoveDuration(ElevatorDoorState.Closing);
            doorState = ElevatorDoorState.Closing;
            doorStartRotation = mainGear.transform.localRotation;
            doorCurrentTime = Time.time;

            GetComponent<AudioSource>().Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!canOn)
        {
            return;
        }
        switch (doorState)
        {
            case ElevatorDoorState.Opening:
                // Slerp clamps its fraction at 1, so the gear rests exactly on the open rotation
                // once the duration has passed.
                mainGear.transform.localRotation = Quaternion.Slerp(doorStartRotation, doorOpenRotation, (Time.time - doorCurrentTime) / doorMoveDuration);

                // Both rods are re-aimed every frame at their nuts' closed spots, which follow the
                // gear.
                CalculatePushRodAngle(pushRod1, pushRod1Nut, pushRod1NutClosePos + mainGear.transform.position, Vector3.right);
                CalculatePushRodAngle(pushRod2, pushRod2Nut, pushRod2NutClosePos + mainGear.transform.position, Vector3.left);

                // Approximately matches only when the gear sits on the end rotation. The new time
                // stamp then starts the open timeout.
                if (Mathf.Approximately(CalculateGearAngle(), openAngle))
                {
                    doorCurrentTime = Time.time;
                    doorStartRotation = mainGear.transform.localRotation;
                    doorState = ElevatorDoorState.Open;
                }

                // Listeners receive how far nut 1 has moved from its closed spot, plus the current
                // gear angle.
                NotifyLinkedMovements((pushRod1Nut.transform.position - (pushRod1NutClosePos + mainGear.transform.position)).magnitude, CalculateGearAngle());
                break;

            case ElevatorDoorState.Closing:
                mainGear.transform.localRotation = Quaternion.Slerp(doorStartRotation, doorCloseRotation, (Time.time - doorCurrentTime) / doorMoveDuration);

                CalculatePushRodAngle(pushRod1, pushRod1Nut, pushRod1NutClosePos + mainGear.transform.position, Vector3.right);
                CalculatePushRodAngle(pushRod2, pushRod2Nut, pushRod2NutClosePos + mainGear.transform.position, Vector3.left);

                if (Mathf.Approximately(CalculateGearAngle(), 0))
                {
                    doorCurrentTime = Time.time;
                    doorStartRotation = mainGear.transform.localRotation;
                    doorState = ElevatorDoorState.Closed;
                }

                NotifyLinkedMovements((pushRod1Nut.transform.position - (pushRod1NutClosePos + mainGear.transform.position)).magnitude, CalculateGearAngle());
                break;

            case ElevatorDoorState.Open:
                // After doorTimeout seconds the door starts closing on its own with a full-length
                // swing.
                if (Time.time > doorCurrentTime + doorTimeout)
                {
                    doorMoveDuration = CalculateMoveDuration(ElevatorDoorState.Closing);
                    doorCurrentTime = Time.time;
                    doorStartRotation = mainGear.transform.localRotation;
                    doorState = ElevatorDoorState.Closing;

                    GetComponent<AudioSource>().Play();
                }
                break;
        }
    }

    public void ProcessDoorButtons()
    {
        // Called by Elevator only while it is stopped. A close press during opening clears the
        // open button and reverses the door; an open press during closing clears the close button
        // and reopens it.
        switch (doorState)
        {
            case ElevatorDoorState.Closed:
                // A close press on a closed door is simply cleared.
                if (doorCloseButton.isOn)
                {
                    doorCloseButton.OnTouch();
                }

                if (doorOpenButton.isOn)
                {
                    OpenDoor();
                }
                break;

            case ElevatorDoorState.Opening:
                if (doorCloseButton.isOn)
                {
                    if (doorOpenButton.isOn)
                    {
                        doorOpenButton.OnTouch();
                    }
                    CloseDoor();
                }
                break;

            case ElevatorDoorState.Closing:
                if (doorOpenButton.isOn)
                {
                    if (doorCloseButton.isOn)
                    {
                        doorCloseButton.OnTouch();
                    }
                    OpenDoor();
                }
                break;

            case ElevatorDoorState.Open:
                // The open button is cleared once the door is fully open; this does not restart
                // the timeout.
                if (doorOpenButton.isOn)
                {
                    doorOpenButton.OnTouch();
                }

                if (doorCloseButton.isOn)
                {
                    CloseDoor();
                }
                break;
        }
    }

    public void ResetDoorButtons()
    {
        // Called while the car moves or lands, so presses made then are dropped.
        if (doorOpenButton.isOn)
        {
            doorOpenButton.OnTouch();
        }

        if (doorCloseButton.isOn)
        {
            doorCloseButton.OnTouch();
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Anything touching the door while it closes reopens it and clears a held close button.
        if (doorState == ElevatorDoorState.Closing)
        {
            if (doorCloseButton.isOn)
            {
                doorCloseButton.OnTouch();
            }
            OpenDoor();
        }
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // Any state other than Assembled freezes the door; nothing here unfreezes it.
        if (distate != DisassembleState.Assembled)
        {
            canOn = false;
        }
    }

    void NotifyLinkedMovements(float dist, float angle)
    {
        // Both the fixed listeners and the floor's current outer doors get the same distance and
        // angle.
        foreach (GameObject go in elevatorDoorListeners)
        {
            if (go)
            {
                go.SendMessage("OnLinkedMovement", dist, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnLinkedRotation", angle, SendMessageOptions.DontRequireReceiver);
            }
        }

        foreach (GameObject go in elevatorOuterDoors)
        {
            if (go)
            {
                go.SendMessage("OnLinkedMovement", dist, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnLinkedRotation", angle, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    float CalculateGearAngle()
    {
        // Angle in degrees between the gear and its closed rotation, from 0 to 180.
        return Quaternion.Angle(mainGear.transform.localRotation, doorCloseRotation);
    }

    float CalculatePushRodAngle(GameObject pushRod, GameObject pushNut, Vector3 pushNutYPos, Vector3 dir)
    {
        // Aims a push rod from its pivot toward the nut's closed height at the nut's current
        // distance; the rotation is reset first so the measurement starts from the rod's rest
        // pose.
        pushRod.transform.localRotation = Quaternion.identity;
        float ang = 0.0f;
        Vector3 axis = -gearRotationAxis;

        float yDiff = (pushNutYPos - pushRod.transform.position).y;
        Vector3 toPushNut = pushNut.transform.position - pushRod.transform.position;

        // The two mirrored candidates share y = yDiff and the nut's z, with x = ±sqrt(|toPushNut|²
        // − yDiff²). Example: toPushNut (3, 4, 0) with yDiff 0 gives (5, 0, 0), an angle of about
        // 53.13°.
        Vector3 solution1 = new Vector3(Mathf.Sqrt(toPushNut.sqrMagnitude - Mathf.Pow(yDiff, 2)), yDiff, toPushNut.z);
        Vector3 solution2 = new Vector3(-solution1.x, solution1.y, solution1.z);

        Debug.DrawRay(pushRod.transform.position, toPushNut, Color.white);
        Debug.DrawRay(pushRod.transform.position, solution1, Color.red);
        Debug.DrawRay(pushRod.transform.position, solution2, Color.green);

        // dir picks the candidate on the rod's side. If yDiff² exceeds the squared distance, the
        // root is NaN, neither test passes, the error is logged and the angle stays 0.
        if (Vector3.Dot(solution1, dir) > 0)
        {
            ang = Vector3.Angle(toPushNut, solution1);
        }
        else if (Vector3.Dot(solution2, dir) > 0)
        {
            ang = Vector3.Angle(toPushNut, solution2);
        }
        else
        {
            Debug.LogError("CalculatePushRodAngle: no solution");
        }

        // Callers ignore the returned angle; only the applied rotation matters.
        pushRod.transform.localRotation = Quaternion.AngleAxis(ang, axis);
        return ang;
    }

    float CalculateMoveDuration(ElevatorDoorState nextState)
    {
        // From Closed or Open the swing takes the full doorOpeningDuration; a reversal mid-swing
        // scales with the gear angle. With 2 s and 125°, reopening while closing at 50° takes 2 ×
        // (1 − 50/125) = 1.2 s.
        float retDoorMoveDuration = doorOpeningDuration;
        switch (doorState)
        {
            case ElevatorDoorState.Closed:
                if (nextState == ElevatorDoorState.Opening)
                {
                    retDoorMoveDuration = doorOpeningDuration;
                }
                break;

            case ElevatorDoorState.Open:
                if (nextState == ElevatorDoorState.Closing)
                {
                    retDoorMoveDuration = doorOpeningDuration;
                }
                break;

            case ElevatorDoorState.Closing:
                if (nextState == ElevatorDoorState.Closed)
                {
                    retDoorMoveDuration = (doorOpeningDuration * CalculateGearAngle() / openAngle);
                }
                else if (nextState == ElevatorDoorState.Opening)
                {
                    retDoorMoveDuration = (doorOpeningDuration * (1 - CalculateGearAngle() / openAngle));
                }
                break;

            case ElevatorDoorState.Opening:
                if (nextState == ElevatorDoorState.Open)
                {
                    retDoorMoveDuration = (doorOpeningDuration * (1 - CalculateGearAngle() / openAngle));
                }
                else if (nextState == ElevatorDoorState.Closing)
                {
                    retDoorMoveDuration = (doorOpeningDuration * CalculateGearAngle() / openAngle);
                }
                break;
        }
        return retDoorMoveDuration;
    }
}

/*
 * Runs a three-floor elevator car and its counterweight, and hands both over to physics when their
 * supports break. Each frame Update turns the car's height into a floor-relative position.
 * CheckFreefall then looks at the shackles and the sheave. After that, the frame either lets the
 * car and counterweight copy their released masses or runs the ElevatorState machine. In that
 * machine, GetFloorRequestIndex picks the nearest lit button and ProcessFloorRequests turns it
 * into a moving or landing state while the door is closed. Landing clears the floor's buttons and
 * asks ElevatorDoor to open.
 */
using UnityEngine;

/// <summary>
/// Landing states are entered within landingZoneDistance of the target and last until the car is
/// aligned, because ProcessFloorRequests leaves them untouched.
/// </summary>
public enum ElevatorState
{
    Stopped,
    MovingUp,
    MovingDown,
    LandingUp,
    LandingDown
};

[AddComponentMenu("Objects/Elevator")]
public class Elevator : MonoBehaviour
{
    /// <summary>
    /// Button arrays hold one slot per floor, outerDoors two per floor, and the two display arrays
    /// one more than this.
    /// </summary>
    public const int MAX_FLOORS = 3;

    // rope ends
    public GameObject[] ropeStarts;
    /// <summary>
    /// In every movement path, rope starts are shifted by the car's step and rope ends by the
    /// opposite step, so the ends track the counterweight.
    /// </summary>
    public GameObject[] ropeEnds;

    // quick ropes
    public PrinoDex.QuickRopes.QuickRope[] ropes;

    /// <summary>
    /// Each car step sends these objects an OnLinkedMovement message carrying distanceOffset; empty
    /// entries are skipped.
    /// </summary>
    public GameObject[] elevatorListeners = new GameObject[0];

    // the elevator itself
    public GameObject elevator;

    // counterweight
    public GameObject counterweight;

    /// <summary>
    /// Floor f uses entries 2f and 2f+1, which are handed to the door only while the car is landed
    /// at that floor.
    /// </summary>
    public GameObject[] outerDoors = new GameObject[MAX_FLOORS * 2];
    public ElevatorDoor elevatorDoor;

    /// <summary>
    /// Its world height gives the car position; Start replaces this reference with a copy.
    /// </summary>
    public GameObject elevatorPosition;

    /// <summary>
    /// A floor counts as requested when its up, down or lift button is on; empty slots count as
    /// off.
    /// </summary>
    public ButtonSwitch[] upButtons = new ButtonSwitch[MAX_FLOORS];
    public ButtonSwitch[] downButtons = new ButtonSwitch[MAX_FLOORS];

    public ButtonSwitch[] liftButtons = new ButtonSwitch[MAX_FLOORS];
    /// <summary>
    /// Index 0 drives the car up and index 1 drives it down while on; at the end of travel the code
    /// calls OnTouch on the held button.
    /// </summary>
    public ButtonSwitch[] manualOverrideButtons = new ButtonSwitch[2];

    public ElevatorState elevatorState;

    public AudioClip motorStartSound;
    public AudioClip motorRunningSound;
    public AudioClip motorStopSound;

    public AudioClip dingDongSound;

    public AudioClip crashSound;

    /// <summary>
    /// Every entry is written each frame, so no slot may be left empty.
    /// </summary>
    public TextMesh[] floorDisplays = new TextMesh[MAX_FLOORS + 1];
    public TextMesh[] directionDisplays = new TextMesh[MAX_FLOORS + 1];
    /// <summary>
    /// Floors 0 and 1 set the unit of the relative position, and floor 2 is the reference for
    /// distanceOffset.
    /// </summary>
    public GameObject[] floorPositions = new GameObject[MAX_FLOORS];

    /// <summary>
    /// elevatorMaxVelocity caps speed and elevatorMoveTime is the SmoothDamp time while travelling;
    /// landingZoneDistance is measured in floor units and landingZoneTime is the SmoothDamp time
    /// inside the zone.
    /// </summary>
    public float elevatorMaxVelocity = 1;
    public float elevatorMoveTime = 1;
    public float landingZoneDistance = 0.25f;
    public float landingZoneTime = 1f;

    /// <summary>
    /// Floor-unit tolerance for counting the car as landed; for example 0.9995 counts as floor 1.
    /// </summary>
    public float landingAlignmentThreshold = 1e-3f;

    /// <summary>
    /// Once released, these become free rigidbodies that the car and counterweight follow. Each is
    /// set to null after it is destroyed in a crash.
    /// </summary>
    public GameObject elevatorMass;
    public GameObject counterweightMass;

    /// <summary>
    /// Every shackle of a side must be disassembled before that side falls, so an empty array
    /// counts as all broken.
    /// </summary>
    public GameObject[] elevatorShackles;
    public GameObject[] counterweightShackles;

    /// <summary>
    /// Disassembling the sheave drops both sides and the ropes at once.
    /// </summary>
    public GameObject sheave;

    /// <summary>
    /// These flags only ever go from false to true here. Once either side falls, the normal state
    /// machine stops running.
    /// </summary>
    private bool elevatorFreeFall = false;
    private bool counterweightFreeFall = false;
    private bool ropeFreeFall = false;

    /// <summary>
    /// SmoothDamp velocity kept across frames and shared by travel and landing, so the speed
    /// carries into the landing zone.
    /// </summary>
    private Vector3 elevatorVelocity = Vector3.zero;

    /// <summary>
    /// Mass positions from the previous frame, used to turn physics motion into per-frame deltas.
    /// </summary>
    private Vector3 elevatorPrevFallPos;
    private Vector3 counterweightPrevFallPos;

    /// <summary>
    /// Car height in floor units: 0 at floor 0, 1 at floor 1, 1.5 halfway between them.
    /// </summary>
    private float elevatorRelativePos;
    /// <summary>
    /// Car height relative to floor 2; this is the value sent to listeners.
    /// </summary>
    private float distanceOffset;
    /// <summary>
    /// -1 means no floor is requested.
    /// </summary>
    private int floorRequestIndex = -1;
    /// <summary>
    /// Arrow-input values; any value above zero acts like holding the matching override button.
    /// </summary>
    private float forwardTime = 0;
    private float backTime = 0;
    /// <summary>
    /// Cleared by OnLinkedDisassemble and never set back; while false, the state machine and
    /// displays stop updating.
    /// </summary>
    private bool canOn = true;
    private Disassemble dis;

    // find the floor that a button has been pressed for
    // floors between the start and the lift need only be considered
    // if the elevator is going up/downand the floor finally selected
    // should have the smalled distance to the elevator
    int GetFloorRequestIndex()
    {
        // Scans floors from start up to end-1 and keeps the lit floor nearest the car; the strict
        // < keeps the lower floor on a tie. Example: moving up at 0.4 gives start 1, so only
        // floors 1 and 2 count; moving down at 1.6 gives end 2, so only floors 0 and 1 count.
        // Returns -1 when nothing in range is lit, including calls the car has already passed.
        int newIndex = -1;
        float bestDistance = Mathf.Infinity;

        int start = 0;
        int end = MAX_FLOORS;

        if (elevatorState == ElevatorState.MovingUp)
        {
            // At an exact floor, such as 1.0, the ceiling is 1, so that floor is still included.
            start = Mathf.CeilToInt(elevatorRelativePos);
        }
        else if (elevatorState == ElevatorState.MovingDown)
        {
            end = Mathf.CeilToInt(elevatorRelativePos);
        }

        for (int i = start; i < end; ++i)
        {
            // && binds tighter than ||, so each missing button is skipped on its own.
            if (upButtons[i] && upButtons[i].isOn || 
                downButtons[i] && downButtons[i].isOn ||
                liftButtons[i] && liftButtons[i].isOn)
            {
                if (Mathf.Abs(i - elevatorRelativePos) < bestDistance)
                {
                    newIndex = i;
                    bestDistance = Mathf.Abs(i - elevatorRelativePos);
                }
            }
        }

        return newIndex;
    }

    public float GetElevatorPosition()
    {
        // Side effect: every position read also refreshes distanceOffset for listeners.
        distanceOffset = elevatorPosition.transform.position.y - floorPositions[2].transform.position.y;
        // Linear map using floors 0 and 1 as the unit. With floors at y 0 and 4 and the car at y
        // 6, the result is 1.5. Floors must be evenly spaced for position 2 to match floor index
        // 2, and floors 0 and 1 must differ in height.
        return (elevatorPosition.transform.position.y - floorPositions[0].transform.position.y) / (floorPositions[1].transform.position.y - floorPositions[0].transform.position.y);
    }

    // Use this for initialization
    void Start()
    {
        // The component's own source carries the running sound, started with Play and halted with
        // Pause; start and stop sounds go through PlayOneShot instead.
        GetComponent<AudioSource>().clip = motorRunningSound;
        dis = GetComponent<Disassemble>();

        //fix elevator postion issue
        GameObject positionCopy = new GameObject(elevatorPosition.name + " Pos");
        // The car reference is copied with the same pose and the same parent, and the field then
        // points at the copy.
        positionCopy.transform.position = elevatorPosition.transform.position;
        positionCopy.transform.rotation = elevatorPosition.transform.rotation;
        positionCopy.transform.parent = elevatorPosition.transform.parent;
        elevatorPosition = positionCopy;

        for (int i = 0; i < floorPositions.Length; ++i)
        {
            // Floor markers are copied with no parent, so the copies sit at the scene root and do
            // not follow any later motion of the originals.
            positionCopy = new GameObject(floorPositions[i].name + " Pos");
            positionCopy.transform.position = floorPositions[i].transform.position;
            positionCopy.transform.rotation = floorPositions[i].transform.rotation;
            floorPositions[i] = positionCopy;
        }
    }

    void Update()
    {
        // Once this object itself is disassembled, nothing here runs.
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }

        // Read once per frame; every branch below uses this value.
        elevatorRelativePos = GetElevatorPosition();

        CheckFreefall();
        // Free-fall branch: the car and counterweight copy their masses' physics motion instead of
        // being driven.
        if (elevatorFreeFall || counterweightFreeFall)
        {
            Vector3 elevatorDeltaPos = Vector3.zero, counterweightDeltaPos = Vector3.zero;

            if (elevatorMass != null)
            {
                // Applies the mass's movement since the last frame rather than snapping to its
                // position.
                elevatorDeltaPos = elevatorMass.transform.position - elevatorPrevFallPos;
                elevator.transform.position += elevatorDeltaPos;
                elevatorPrevFallPos = elevatorMass.transform.position;
            }

            if (counterweightMass != null)
            {
                counterweightDeltaPos = counterweightMass.transform.position - counterweightPrevFallPos;
                counterweight.transform.position += counterweightDeltaPos;
                counterweightPrevFallPos = counterweightMass.transform.position;
            }

            // While the car side is not flagged as falling, rope starts take the car mass's step
            // and rope ends the opposite step; the counterweight block below mirrors this.
            if (!elevatorFreeFall)
            {
                foreach (GameObject go in ropeStarts)
                {
                    go.transform.position += elevatorDeltaPos;
                }

                foreach (GameObject go in ropeEnds)
                {
                    go.transform.position -= elevatorDeltaPos;
                }
            }

            if (!counterweightFreeFall)
            {
                foreach (GameObject go in ropeStarts)
                {
                    go.transform.position -= counterweightDeltaPos;
                }

                foreach (GameObject go in ropeEnds)
                {
                    go.transform.position += counterweightDeltaPos;
                }
            }
        }
        else if (canOn)
        {
            floorRequestIndex = GetFloorRequestIndex();
            // Requests become motion only while the door is closed; a lit button stays on and is
            // picked up on a later frame.
            if (elevatorDoor.doorState == ElevatorDoorState.Closed)
            {
                ProcessFloorRequests();
            }
            UpdateDisplays();

            switch (elevatorState)
            {
                case ElevatorState.Stopped:
                    // Manual down is checked first, so it wins when both directions are active.
                    if (manualOverrideButtons[1].isOn || backTime > 0)
                    {
                        elevatorState = ElevatorState.MovingDown;

                        PlayOneShot(motorStartSound);
                        GetComponent<AudioSource>().Play();
                    }
                    else if (manualOverrideButtons[0].isOn || forwardTime > 0)
                    {
                        elevatorState = ElevatorState.MovingUp;

                        PlayOneShot(motorStartSound);
                        GetComponent<AudioSource>().Play();
                    }
                    // At a floor the door gets that floor's outer pair; floor 2, for example, uses
                    // outerDoors 4 and 5. Between floors it gets none, so no outer door moves.
                    if (GetLandedFloor() != -1)
                    {
                        elevatorDoor.elevatorOuterDoors[0] = outerDoors[2 * GetLandedFloor() + 0];
                        elevatorDoor.elevatorOuterDoors[1] = outerDoors[2 * GetLandedFloor() + 1];
                    }
                    else
                    {
                        elevatorDoor.elevatorOuterDoors[0] = null;
                        elevatorDoor.elevatorOuterDoors[1] = null;
                    }
                    // Door buttons are honoured only while stopped; the moving and landing cases
                    // clear them instead.
                    elevatorDoor.ProcessDoorButtons();
                    break;

                case ElevatorState.MovingUp:
                case ElevatorState.MovingDown:
                    elevatorDoor.ResetDoorButtons();
                    // A target floor takes priority over manual input.
                    if (floorRequestIndex != -1)
                    {
                        // SmoothDamp eases toward the floor, capped at elevatorMaxVelocity. Only
                        // the vertical part is applied, so a floor marker's x and z never pull the
                        // car sideways.
                        Vector3 newPos = Vector3.SmoothDamp(elevatorPosition.transform.position, floorPositions[floorRequestIndex].transform.position, ref elevatorVelocity, elevatorMoveTime, elevatorMaxVelocity);
                        Vector3 deltaPos = new Vector3(0, newPos.y - elevatorPosition.transform.position.y, 0);
                        elevator.transform.position += deltaPos;
                        // The counterweight moves the opposite way by the same amount.
                        counterweight.transform.position -= deltaPos;
                        foreach (GameObject go in ropeStarts)
                        {
                            go.transform.position += deltaPos;
                        }
                        foreach (GameObject go in ropeEnds)
                        {
                            go.transform.position -= deltaPos;
                        }
                        foreach (GameObject go in elevatorListeners)
                        {
                            if (go)
                            {
                                go.SendMessage("OnLinkedMovement", distanceOffset, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    else if (manualOverrideButtons[1].isOn || backTime > 0)
                    {
                        // Manual down moves one unit per second until the relative position
                        // reaches 0, which is floor 0. At that point the override button is
                        // touched instead.
                        if (elevatorRelativePos > 0)
                        {
                            elevator.transform.Translate(Vector3.down * Time.deltaTime, Space.World);
                            counterweight.transform.Translate(Vector3.up * Time.deltaTime, Space.World);
                            foreach (GameObject go in ropeStarts)
                            {
                                go.transform.Translate(Vector3.down * Time.deltaTime, Space.World);
                            }
                            foreach (GameObject go in ropeEnds)
                            {
                                go.transform.Translate(Vector3.up * Time.deltaTime, Space.World);
                            }
                            foreach (GameObject go in elevatorListeners)
                            {
                                if (go)
                                {
                                    go.SendMessage("OnLinkedMovement", distanceOffset, SendMessageOptions.DontRequireReceiver);
                                }
                            }
                            // Setting the state here lets a manual press reverse direction without
                            // passing through Stopped.
                            elevatorState = ElevatorState.MovingDown;
                        }
                        else
                        {
                            manualOverrideButtons[1].OnTouch();
                        }
                    }
                    else if (manualOverrideButtons[0].isOn || forwardTime > 0)
                    {
                        // 2 is the relative position of the top floor, index 2.
                        if (elevatorRelativePos < 2)
                        {
                            elevator.transform.Translate(Vector3.up * Time.deltaTime, Space.World);
                            counterweight.transform.Translate(Vector3.down * Time.deltaTime, Space.World);
                            foreach (GameObject go in ropeStarts)
                            {
                                go.transform.Translate(Vector3.up * Time.deltaTime, Space.World);
                            }
                            foreach (GameObject go in ropeEnds)
                            {
                                go.transform.Translate(Vector3.down * Time.deltaTime, Space.World);
                            }
                            foreach (GameObject go in elevatorListeners)
                            {
                                if (go)
                                {
                                    go.SendMessage("OnLinkedMovement", distanceOffset, SendMessageOptions.DontRequireReceiver);
                                }
                            }
                            elevatorState = ElevatorState.MovingUp;
                        }
                        else
                        {
                            manualOverrideButtons[0].OnTouch();
                        }
                    }
                    else
                    {
                        // With no target and no manual input, the car stops, the running sound
                        // pauses and the stop sound plays.
                        elevatorState = ElevatorState.Stopped;

                        GetComponent<AudioSource>().Pause();
                        PlayOneShot(motorStopSound);
                    }
                    break;

                case ElevatorState.LandingUp:
                case ElevatorState.LandingDown:
                    elevatorDoor.ResetDoorButtons();
                    if (floorRequestIndex == -1)
                    {
                        // the call was taken back in the landing zone: land on the floor the car is at
                        floorRequestIndex = Mathf.RoundToInt(elevatorRelativePos);
                    }
                    // Clears every button of the landed floor so GetFloorRequestIndex stops
                    // choosing it, then stops the car and opens the door.
                    if (IsLanded(floorRequestIndex))
                    {
                        if (downButtons[floorRequestIndex] && downButtons[floorRequestIndex].isOn)
                        {
                            downButtons[floorRequestIndex].OnTouch();
                        }
                        if (upButtons[floorRequestIndex] && upButtons[floorRequestIndex].isOn)
                        {
                            upButtons[floorRequestIndex].OnTouch();
                        }
                        if (liftButtons[floorRequestIndex] && liftButtons[floorRequestIndex].isOn)
                        {
                            liftButtons[floorRequestIndex].OnTouch();
                        }
                        elevatorState = ElevatorState.Stopped;
                        elevatorDoor.OpenDoor();
                    }
                    else
                    {
                        // No speed cap inside the landing zone; the velocity carried in from
                        // travel keeps the approach continuous.
                        Vector3 newPos = Vector3.SmoothDamp(elevatorPosition.transform.position, floorPositions[floorRequestIndex].transform.position, ref elevatorVelocity, landingZoneTime);
                        Vector3 deltaPos = new Vector3(0, newPos.y - elevatorPosition.transform.position.y, 0);
                        elevator.transform.position += deltaPos;
                        counterweight.transform.position -= deltaPos;
                        foreach (GameObject go in ropeStarts)
                        {
                            go.transform.position += deltaPos;
                        }
                        foreach (GameObject go in ropeEnds)
                        {
                            go.transform.position -= deltaPos;
                        }
                        foreach (GameObject go in elevatorListeners)
                        {
                            if (go)
                            {
                                go.SendMessage("OnLinkedMovement", distanceOffset, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    break;
            }
        }
    }

    void ProcessFloorRequests()
    {
        // The old state decides which sounds play. Landing states are not listed, so once landing
        // begins only Update's landing case can end it.
        ElevatorState oldState = elevatorState;
        switch (elevatorState)
        {
            case ElevatorState.MovingUp:
            case ElevatorState.MovingDown:
            case ElevatorState.Stopped:
                if (floorRequestIndex != -1)
                {
                    // A position equal to the floor counts as going up.
                    elevatorState = elevatorRelativePos > floorRequestIndex ? ElevatorState.MovingDown : ElevatorState.MovingUp;

                    // Example with landingZoneDistance 0.25: at 1.8 heading for floor 2, |2 − 1.8|
                    // = 0.2, so MovingUp becomes LandingUp.
                    if (Mathf.Abs(floorRequestIndex - elevatorRelativePos) < landingZoneDistance)
                    {
                        elevatorState = elevatorState == ElevatorState.MovingDown ? ElevatorState.LandingDown : ElevatorState.LandingUp;
                        // Stop and ding play only when arriving from motion. A request for the
                        // floor the car already sits at lands without sound.
                        if (oldState == ElevatorState.MovingUp || oldState == ElevatorState.MovingDown)
                        {
                            PlayOneShot(motorStopSound);
                            PlayOneShot(dingDongSound);
                            GetComponent<AudioSource>().Pause();
                        }
                    }
                    else if (oldState == ElevatorState.Stopped)
                    {
                        PlayOneShot(motorStartSound);
                        GetComponent<AudioSource>().Play();
                    }
                }
                break;
        }
    }

    void UpdateDisplays()
    {
        foreach (TextMesh tm in floorDisplays)
        {
            // Shows the nearest floor counted from 1; for example, relative 1.4 gives
            // RoundToInt(2.4) = 2.
            tm.text = Mathf.RoundToInt(elevatorRelativePos + 1).ToString();
        }

        foreach (TextMesh tm in directionDisplays)
        {
            // Shows '<' while going down, '>' while going up, and nothing when stopped.
            if (elevatorState == ElevatorState.LandingDown || elevatorState == ElevatorState.MovingDown)
            {
                tm.text = "<";
            }
            else if (elevatorState == ElevatorState.LandingUp || elevatorState == ElevatorState.MovingUp)
            {
                tm.text = ">";
            }
            else
            {
                tm.text = string.Empty;
            }
        }
    }

    public bool IsLanded(int floor)
    {
        // True when the car is within landingAlignmentThreshold floor units of the floor.
        return Mathf.Abs(floor - elevatorRelativePos) < landingAlignmentThreshold;
    }

    public int GetLandedFloor()
    {
        // Returns the first floor within the threshold, or -1 between floors.
        for (int i = 0; i < MAX_FLOORS; ++i)
        {
            if (IsLanded(i))
            {
                return i;
            }
        }
        return -1;
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // Any state other than Assembled switches the elevator off.
        if (distate != DisassembleState.Assembled)
        {
            canOn = false;
        }
    }

    public void OnElevatorMassCollision(Collision collision)
    {
        print("elevator mass collide " + collision.gameObject);
        // Collisions matter only once something is falling; during normal running they are only
        // logged.
        if (elevatorFreeFall || counterweightFreeFall)
        {
            PlayOneShot(crashSound);
            // Parts whose collisionThreshold is infinite are left as they are.
            Disassemble[] parts = elevator.GetComponentsInChildren<Disassemble>();
            foreach (Disassemble d in parts)
            {
                if (d.collisionThreshold != Mathf.Infinity)
                {
                    d.OnDisassemble();
                    d.OnDisassemble();
                }
            }
            // Nulling the mass stops both the free-fall branch and CheckFreefall from using it
            // again, and the car keeps its last position.
            Destroy(elevatorMass);
            elevatorMass = null;
            AchievementManager.Instance.UnlockAchievement("ELEVATOR");
        }
    }
    public void OnCounterweightMassCollision(Collision collision)
    {
        print("counterweight mass collide " + collision.gameObject);
        // Same as the car's crash, but without breaking parts or unlocking an achievement.
        if (elevatorFreeFall || counterweightFreeFall)
        {
            PlayOneShot(crashSound);
            Destroy(counterweightMass);
            counterweightMass = null;
        }
    }

    void CheckFreefall()
    {
        // Each side is checked only until it falls, and the sheave check below runs once, guarded
        // by ropeFreeFall.
        if (!elevatorFreeFall && elevatorMass != null)
        {
            // The flag starts true and any shackle not yet disassembled clears it, so all shackles
            // must be broken.
            elevatorFreeFall = true;
            foreach (GameObject go in elevatorShackles)
            {
                if (go.GetComponent<Disassemble>().GetDisassembleState() != DisassembleState.Disassembled)
                {
                    elevatorFreeFall = false;
                }
            }

            if (elevatorFreeFall)
            {
                // Unparents the mass, gives it a rigidbody and records its position as the start
                // for frame deltas. The counterweight mass is released too while its flag stays
                // false, so Update still moves the ropes with it.
                elevatorMass.transform.parent = null;
                elevatorMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                elevatorPrevFallPos = elevatorMass.transform.position;
                if (counterweightMass != null)
                {
                    counterweightMass.transform.parent = null;
                    counterweightMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                    counterweightPrevFallPos = counterweightMass.transform.position;
                }
            }
        }

        if (!counterweightFreeFall && counterweightMass != null)
        {
            counterweightFreeFall = true;
            foreach (GameObject go in counterweightShackles)
            {
                if (go.GetComponent<Disassemble>().GetDisassembleState() != DisassembleState.Disassembled)
                {
                    counterweightFreeFall = false;
                }
            }

            if (counterweightFreeFall)
            {
                // Mirror of the car branch: the car mass is released too, with its flag left
                // false.
                if (elevatorMass != null)
                {
                    elevatorMass.transform.parent = null;
                    elevatorMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                    elevatorPrevFallPos = elevatorMass.transform.position;
                }
                counterweightMass.transform.parent = null;
                counterweightMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                counterweightPrevFallPos = counterweightMass.transform.position;
            }
        }

        if (!ropeFreeFall && sheave.GetComponent<Disassemble>().GetDisassembleState() == DisassembleState.Disassembled)
        {
            // A broken sheave sets both side flags, switches the ropes to physics and releases
            // both masses.
            ropeFreeFall = true;
            elevatorFreeFall = true;
            counterweightFreeFall = true;

            foreach (PrinoDex.QuickRopes.QuickRope qr in ropes)
            {
                qr.usePhysics = true;
                // Every rigidbody under each rope becomes dynamic and gravity-driven.
                foreach (Rigidbody rb in qr.gameObject.GetComponentsInChildren<Rigidbody>())
                {
                    rb.isKinematic = false;
                    rb.useGravity = true;
                }
            }
            if (elevatorMass != null)
            {
                elevatorMass.transform.parent = null;
                elevatorMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                elevatorPrevFallPos = elevatorMass.transform.position;
            }
            if (counterweightMass != null)
            {
                counterweightMass.transform.parent = null;
                counterweightMass.GetComponent<PrepRigidbody>().CreateRigidbody();
                counterweightPrevFallPos = counterweightMass.transform.position;
            }
        }
    }

    public void OnForwardArrow(float deltatime)
    {
        // Update reads any value above zero as holding the up override.
        forwardTime = deltatime;
    }

    public void OnBackArrow(float deltatime)
    {
        // Update reads any value above zero as holding the down override.
        backTime = deltatime;
    }

    void PlayOneShot(AudioClip clip)
    {
        // Each sound gets its own temporary 3D source at the elevator, so clips can overlap. The
        // clip must not be null, because its name is read first.
        GameObject emptyObject = new GameObject(clip.name);
        AudioSource audioSource = emptyObject.AddComponent<AudioSource>();
        emptyObject.transform.position = this.transform.position;
        audioSource.playOnAwake = false;
        // Linear rolloff with full spatial blend makes the sound fade with distance from the
        // elevator.
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.spatialBlend = 1.0f;
        audioSource.clip = clip;
        audioSource.Play();

        // remove the empty object automatically after the clip finished playing
        Destroy(emptyObject, audioSource.clip.length);
    }
}

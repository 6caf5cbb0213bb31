/*
 * Drives a toy train along forwardDirection from a throttle value set by the arrow inputs or by
 * either throttle lever. While canOn holds, each FixedUpdate first recomputes canOn from the drive
 * wheels and prerequisites and checks whether the car is upright. It then adds throttle
 * acceleration, drag and a top speed into a per-step displacement. Finally it moves the train,
 * spins the intact wheels to match and starts the AudioSource once the train moves.
 */
using UnityEngine;

[AddComponentMenu("Objects/Train")]
public class Train : MonoBehaviour {
    [System.Serializable]
    public class CarWheel {
        public Disassemble wheel;
        public Vector3 rotateDirection;
        public float radius;
        public bool isDriveWheel;
    }

    public CarWheel[] wheels;
    public float accelerationMultiplier = 1;
    public float dragMultiplier = 0.01f;
    public float topSpeed;
    public Vector3 forwardDirection;
    public Disassemble[] prerequisites;
    public Vector3 carUpAxis; //for determining if the car is off the track
    public GameObject frontThrottleObj;
    public GameObject rearThrottleObj;
    private float acceleration;
    private bool isGrounded;
    private Vector3 relativeVelocity;
    private float frontThrottle;
    private float tempFrontThrottle;
    private bool turtleAchievement;
    public bool canOn = true;

    public void OnForwardArrow(float deltatime) {
        if (deltatime > 0) { HandleThrottle(deltatime); }
    }

    public void OnBackArrow(float deltatime) {
        if (deltatime > 0) { HandleThrottle(-deltatime); }
    }

    public void OnFrontThrottleRotation(float angle) {
        if (!canOn) { return; }
        frontThrottle = angle;
    }

    public void OnRearThrottleRotation(float angle) {
        if (!canOn) { return; }
        // The rear lever turns in mirror image of the front one, so its angle is negated.
        frontThrottle = -angle;
    }

    private void HandleThrottle(float deltathrottle) {
        // Each unit of input moves the throttle by 5, and a step that would reach ±90 is rejected
        // outright. From 85, an input of 1 would give 90 and is dropped. The levers receive the
        // value and its negation, so they turn in mirror image.
        if (Mathf.Abs(frontThrottle + 5 * deltathrottle) < 90) {
            frontThrottle += 5 * deltathrottle;
            frontThrottleObj.SendMessage("OnLinkedRotation", frontThrottle, SendMessageOptions.DontRequireReceiver);
            rearThrottleObj.SendMessage("OnLinkedRotation", -frontThrottle, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnThrottleDragStop() {

    }

    private void FixedUpdate() {
        if (!canOn) { return; }

        // canOn is recomputed each step: an intact drive wheel sets it, and any disassembled
        // prerequisite clears it again.
        canOn = false;
        foreach (CarWheel wheel in wheels) {
            //at least one drive wheel MUST be there
            if (wheel.isDriveWheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled) {
                canOn = true;
                break;
            }
        }

        foreach (Disassemble prereq in prerequisites) {
            if (prereq.GetDisassembleState() == DisassembleState.Disassembled) {
                canOn = false;
                break;
            }
        }

        //detect if grounded
        if (Vector3.Dot(transform.TransformDirection(carUpAxis), Vector3.up) > 0.5f) {
            isGrounded = true;
        } else {
            isGrounded = false;

            if (!turtleAchievement) {
                AchievementManager.Instance.UnlockAchievement("TURTLETRAIN");
                turtleAchievement = true;
            }
        }

        if (!canOn) {
            if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
                GetComponent<AudioSource>().Stop();
            }
            return;
        }

        if (forwardDirection != Vector3.zero) {
            if (isGrounded) {
                acceleration = accelerationMultiplier * frontThrottle;
                // relativeVelocity is a displacement per fixed step, not per second. Acceleration
                // adds acceleration × fixedDeltaTime along forwardDirection, and drag removes
                // dragMultiplier of the current value each step.
                Vector3 tempVelocity = relativeVelocity + acceleration * forwardDirection * Time.fixedDeltaTime - dragMultiplier * relativeVelocity;

                // Speed per second is the step displacement divided by fixedDeltaTime. A step that
                // would reach topSpeed is discarded, and the previous velocity is kept.
                if (tempVelocity.magnitude / Time.fixedDeltaTime < topSpeed) {
                    relativeVelocity = tempVelocity;
                }

                //stop moving if really slow
                if (relativeVelocity.magnitude / Time.fixedDeltaTime <= 0.01f) {
                    relativeVelocity = Vector3.zero;
                }

                transform.Translate(relativeVelocity, Space.World);

                foreach (CarWheel wheel in wheels) {
                    if (wheel.wheel.GetDisassembleState() == DisassembleState.Assembled) {
                        // Rolled distance divided by radius gives radians, converted to degrees
                        // and signed by travel along forwardDirection. A 0.01 step on a wheel of
                        // radius 0.05 turns it by 0.2 rad, about 11.5°.
                        wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, Mathf.Sign(Vector3.Dot(forwardDirection, relativeVelocity)) * relativeVelocity.magnitude / wheel.radius * Mathf.Rad2Deg);
                    }
                }
            }

            if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying && relativeVelocity.magnitude > 0.0f) {
                GetComponent<AudioSource>().Play();
            }
        }
    }
}

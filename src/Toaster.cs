/*
 * Runs a toaster's timed cycle. Touching the linked handle turns it on with a deadline of
 * offTimer, scaled by a dial angle. Once the deadline passes, Update sends buttonLogic a movement
 * of 0 and slides slideSwitch back to its starting local position, reporting the remaining offset
 * to slideSpring. Another Toaster can end the cycle early through PopToaster. Dragging, or a
 * disassembled switch or rod, suspends the return.
 */
using UnityEngine;

[AddComponentMenu("Objects/Toaster")]
public class Toaster : MonoBehaviour {
    public float offTimer; //number of seconds before switch automatically reestablishes off-state after being turned on
    public GameObject buttonLogic; //one handle of the toaster is linked to this obj ("on" button)
    public Disassemble slideSwitch; //the side lever is linked to this obj
    public Disassemble slideSpring; //this spring is linked to slideRod and slideSwitch
    public Disassemble slideRod; //the slideRod is linked to switchObj
    public float transitionTime;
    public Toaster toaster;
    public bool canOn = true;
    private float offTime; //time at which switch will automatically reestablish off-state
    private float offTimeMultiplier; //offTimer is scaled by 1 + 2 * this factor
    private float popTime; //time at which the slider manually popped
    private bool isOn;
    private Vector3 offPosition;
    private Disassemble dis;
    private bool isDragging;

    protected void Start() {
        dis = GetComponent<Disassemble>();
        if (slideSwitch) { offPosition = slideSwitch.transform.localPosition; }
    }

    protected void Update() {
        if (isDragging) { return; }

        if (!slideSwitch) { return; }
        if (!canOn) { return; }
        // slideRod is dereferenced without a null check, so it must be assigned whenever
        // slideSwitch is.
        if (slideSwitch.GetDisassembleState() == DisassembleState.Disassembled || slideRod.GetDisassembleState() == DisassembleState.Disassembled) { return; }
        if (isOn && Time.time > offTime) {
            buttonLogic.SendMessage("OnLinkedMovement", 0, SendMessageOptions.DontRequireReceiver);
            popTime = Time.time;
            isOn = false;
        }
        if (!isOn && slideSwitch.transform.localPosition != offPosition) {
            // The fraction rises from 0 at popTime to 1 after transitionTime. Because the current
            // position is fed back in each frame, the slide eases in; with transitionTime 0.5 the
            // switch is home 0.5 s after the pop.
            slideSwitch.transform.localPosition = Vector3.Lerp(slideSwitch.transform.localPosition, offPosition, (Time.time - popTime) / transitionTime);
            slideSpring.SendMessage("OnLinkedMovement", (slideSwitch.transform.localPosition - offPosition).magnitude, SendMessageOptions.DontRequireReceiver);
            slideSwitch.ResetProgressTransform();
        }
    }

    /// <summary>
    /// Moving the deadline to now makes the next Update pop the toaster; the call has no effect
    /// while the toaster is off.
    /// </summary>
    public void PopToaster() {
        if (isOn) {
            offTime = Time.time;
        }
    }

    /// <summary>
    /// Ends the cycle of the referenced toaster before taking the new state. With offTimer 10 and a
    /// dial angle of 150, the multiplier is 0.5 and the deadline is 10 × (1 + 1) = 20 s away.
    /// </summary>
    public void OnLinkedTouch(bool onState) {
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) { return; }

        if (toaster) { toaster.PopToaster(); }
        isOn = onState;
        if (isOn) {
            offTime = Time.time + offTimer * (1 + 2 * offTimeMultiplier);
        }
    }

    public void OnLinkedRotation(float angle) {
        // A 300° turn gives a multiplier of 1, which triples offTimer.
        offTimeMultiplier = angle / 300;
    }

    public void OnDragStart() {
        isDragging = true;
    }

    public void OnDragStop() {
        isDragging = false;
        // Restarts the interpolation clock so the slide back begins smoothly after release.
        popTime = Time.time;
    }

    public void OnLinkedDisassemble(DisassembleState distate) {
        if (distate != DisassembleState.Assembled) {
            PopToaster();
        }
    }
}

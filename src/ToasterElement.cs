/*
 * Fades a heating element's emission colour and its child lights in or out over transitionTime
 * each time OnLinkedTouch switches it. Once a linked part is disassembled, the element stays off.
 */
using UnityEngine;

[AddComponentMenu("Objects/ToasterElement")]
public class ToasterElement : MonoBehaviour {
    public Color onTint;
    public float transitionTime;
    public float lightIntensity;
    public bool canOn = true;
    private bool isOn;
    /// <summary>
    /// Negative infinity keeps either fade from running before the first switch.
    /// </summary>
    private float onTime = Mathf.NegativeInfinity;
    private float offTime = Mathf.NegativeInfinity;
    private Color oriColor = Color.black;
    private Material elementMaterial;

    protected void Start() {

    }

    protected void Update() {
        Light[] lights = GetComponentsInChildren<Light>();

        // The light intensity grows in proportion to time since onTime; with transitionTime 2, one
        // second after switching on the lights are at half of lightIntensity.
        if (isOn && Time.time < onTime + transitionTime) {
            elementMaterial = GetComponent<Renderer>().material;
            if (!elementMaterial.IsKeywordEnabled("_EMISSION")) {
                elementMaterial.EnableKeyword("_EMISSION");
            }
            elementMaterial.SetColor("_EmissionColor", Color.Lerp(oriColor, onTint, (Time.time - onTime) / transitionTime));

            foreach (Light light in lights) {
                light.intensity = lightIntensity * (Time.time - onTime) / transitionTime;
            }
        }

        if (!isOn && Time.time < offTime + transitionTime) {
            elementMaterial = GetComponent<Renderer>().material;
            if (!elementMaterial.IsKeywordEnabled("_EMISSION")) {
                elementMaterial.EnableKeyword("_EMISSION");
            }
            elementMaterial.SetColor("_EmissionColor", Color.Lerp(onTint, oriColor, (Time.time - offTime) / transitionTime));

            foreach(Light light in lights) {
                light.intensity = lightIntensity * (1 - (Time.time - offTime) / transitionTime);
            }
        }
    }

    public void OnLinkedTouch(bool onState) {
        if (!canOn) { return; }
        isOn = onState;
        if (isOn) {
            onTime = Time.time;
        } else {
            offTime = Time.time;
        }
    }

    /// <summary>
    /// The fade-out is started before canOn is cleared, because OnLinkedTouch ignores every call
    /// once canOn is false.
    /// </summary>
    public void OnLinkedDisassemble(DisassembleState distate) {
        if (distate != DisassembleState.Assembled) {
            OnLinkedTouch(false);
            canOn = false;
        }
    }
}

/*
 * Browns bread while it is on and its collider overlaps toasterCollider. burnLevel rises by
 * blendMultiplier per second. First it drives the material's _Blend from 0 to 1. After that it
 * tints the colour toward onTint over blackDivisor further units, turns breadSmoke on and unlocks
 * the TOAST achievement once. Smoke is switched off whenever the bread is off or outside the
 * toaster.
 */
using UnityEngine;

[AddComponentMenu("Objects/ToasterBread")]
public class ToasterBread : MonoBehaviour {
    public Color onTint;
    public float blendMultiplier;
    public float blackDivisor;
    public GameObject toasterCollider;
    public ParticleLinked breadSmoke;
    private bool isOn;
    private Color oriColor;
    private float burnLevel;
    private bool toastAchievement;
    public bool canOn = true;

    protected void Start() {
        // Reads the shared material's colour as the untinted base, while later writes go to the
        // per-renderer material instance.
        oriColor = GetComponent<Renderer>().sharedMaterial.color;
    }

    protected void Update() {
        if (isOn) {
            if (toasterCollider.GetComponent<Collider>().bounds.Intersects(GetComponent<Collider>().bounds)) {
                if (!canOn) { return; }

                burnLevel += Time.deltaTime * blendMultiplier;
                if (burnLevel <= 1) {
                    GetComponent<Renderer>().material.SetFloat("_Blend", burnLevel);
                } else {
                    // With blackDivisor 2, a burnLevel of 2 gives a half tint; Lerp clamps, so the
                    // colour is fully onTint from burnLevel 3.
                    GetComponent<Renderer>().material.color = Color.Lerp(oriColor, onTint, (burnLevel - 1) / blackDivisor);
                    breadSmoke.OnLinkedTouch(true);

                    if (!toastAchievement) {
                        AchievementManager.Instance.UnlockAchievement("TOAST");
                        toastAchievement = true;
                    }
                }
            } else {
                breadSmoke.OnLinkedTouch(false);
            }
        } else {
            breadSmoke.OnLinkedTouch(false);
        }
    }

    public void OnLinkedTouch(bool onState) {
        isOn = onState;
    }

    /// <summary>
    /// Any state other than Normal turns the bread off and keeps it from browning again.
    /// </summary>
    public void OnLinkedDisassemble(DisassembleState distate) {
        if (distate != DisassembleState.Assembled) {
            isOn = false;
            canOn = false;
        }
    }
}

using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/RicePot")]
//Handles the sequence of events to generate the cooked rice
public class RicePot : MonoBehaviour
{
    public float riceCookTime = 15;

    public GameObject rawRice;	// The prefab for raw rice.
    public GameObject cookedRice;	// The prefab for cooked rice.
    public GameObject riceWater;

    public ButtonSwitch riceSwitch;
    public ParticleLinked riceSteam;

    private bool isCooked;
    private Disassemble dis;
	TouchAnim touchanim;

	// Use this for initialization
	protected void Start ()
    {
        dis = GetComponent<Disassemble>();
		touchanim = GetComponent<TouchAnim>();
	}

    public IEnumerator OnLinkedTouch(bool isOn)
    {
        // if already disassembled, do nothing
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            yield break;
        }

        if (isOn && !isCooked)
        {
            isCooked = true;
            riceSteam.OnLinkedTouch(true);

            yield return new WaitForSeconds(riceCookTime);

            // switch off the rice switch
            if (riceSwitch.isOn)
            {
                riceSwitch.OnTouch();
            }

            // switch off the rice steam
            riceSteam.OnLinkedTouch(false);

            // don't cook if already decided to disassemble
            if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
            {
                yield break;
            }

            Disassemble rawDis = rawRice.GetComponent<Disassemble>();
            Destroy(riceWater);

            // check if rice is not disassembled or malleting
            if (rawDis.GetDisassembleState() == DisassembleState.Assembled)
            {
                // show cooked rice instead of raw rice
                Destroy(rawRice);
                cookedRice.SetActive(true);

	            AchievementManager.Instance.UnlockAchievement("RICE");
            }

            cookedRice.AddComponent<TouchAnim>();
        }
        else if (isOn && isCooked)
        {
            // rice is already cooked
            yield return new WaitForSeconds(2);

            // switch off the rice switch
            if (riceSwitch.isOn)
            {
                riceSwitch.OnTouch();
            }
        }
    }

    public void OnLinkedRotation(float angle)
    {
        // if already disassembled, return
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }

        // constrain translation based on the angle of rotation
        dis.constrainDistance = 0.5f * Mathf.Tan(((angle > 89) ? 89 : angle) * Mathf.Deg2Rad);

        // if the new distance limit is less than what has been moved already...
        if (dis.GetDistanceMoved() > dis.constrainDistance)
        {
            // move it back by the movement delta with a drag
            float movementDelta = dis.constrainDistance - dis.GetDistanceMoved();
            Vector3 newPosition = dis.transform.position;
	        
            touchanim.OnSelected();
	        dis.StartDrag(newPosition);
	        touchanim.OnDeselected();
	        
            newPosition += movementDelta * dis.constrainDirection;
            dis.DoDrag(newPosition);
            dis.StopDrag();
        }

        // automatically disassemble if the constrain distance exceeds a certain value
        if (dis.constrainDistance >= 2.2)
        {
            dis.constrainDistance = 2.2f;
            dis.disassembleOnExceedConstraint = true;
        }
        else
        {
            dis.disassembleOnExceedConstraint = false;
        }
    }
}

/*
 * Swings the drive's parking arm from a linked rotation angle. Below 25 degrees the arm rests at
 * zero; above it, the local z rotation is 25 minus the angle, so 40 gives -15. The arm stops
 * reacting once the part is disassembled.
 */
using UnityEngine;

[AddComponentMenu("Objects/Hard Disk Park")]
public class HardDiskPark : MonoBehaviour
{
    public Vector3 linkedRotationDirection;
    float deltaangle;
    float prevangle;
    bool init;
    Disassemble dis;
    // Use this for initialization
    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }

    public void OnLinkedRotation(float angle)
    {
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
            return;

        if (angle < 25f)
        {
            transform.localEulerAngles = Vector3.zero;
            return;
        }

        // The first call above 25 only records the angle; the arm moves from the next changed
        // angle on.
        if (!init)
        {
            prevangle = angle;
            init = true;
        }
        else
        {
            if (prevangle != angle)
            {
                deltaangle += angle - prevangle;

                if (linkedRotationDirection != Vector3.zero)
                {
                    transform.localEulerAngles = new Vector3(0, 0, 25f - angle);
                }
                deltaangle = 0;
                prevangle = angle;
            }
        }
    }
}

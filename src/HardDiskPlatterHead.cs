/*
 * Allows the platter and head to be disassembled only while the linked rotation is at least 25
 * degrees, and stops reacting once they are disassembled.
 */
using UnityEngine;

[AddComponentMenu("Objects/Hard Disk Platter,Head")]
public class HardDiskPlatterHead : MonoBehaviour
{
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
            dis.canDisassemble = false;
            return;
        }
        dis.canDisassemble = true;
    }
}

/*
 * Swaps the first material's texture to offButtons once a linked part reports Disassembled; other
 * states change nothing.
 */
using UnityEngine;

[AddComponentMenu("Objects/EspressoPower")]
public class EspressoPower : MonoBehaviour
{

    public Texture2D offButtons;

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            GetComponent<Renderer>().materials[0].mainTexture = offButtons;
        }

    }
}

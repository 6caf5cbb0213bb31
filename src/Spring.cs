/*
 * Resets local scale to one when a linked part reports being disassembled.
 */
using UnityEngine;

[AddComponentMenu("Objects/Spring")]
public class Spring : MonoBehaviour
{
		public void OnLinkedDisassemble (DisassembleState distate)
		{
				if (distate == DisassembleState.Disassembled) {
						transform.localScale = Vector3.one;
				}
		}
}

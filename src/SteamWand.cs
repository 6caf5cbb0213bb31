/*
 * When a linked part is disassembled and this one is not yet, it switches to a mandatory 0.35
 * slide straight down with no rotation and disassembles once that distance is exceeded.
 */
using UnityEngine;

[AddComponentMenu("Objects/SteamWand")]
public class SteamWand : MonoBehaviour
{
		private Disassemble dis;

		protected void Start ()
		{
				dis = GetComponent<Disassemble> ();
		}

		public void OnLinkedDisassemble (DisassembleState distate)
		{
				if (dis && dis.GetDisassembleState () == DisassembleState.Disassembled) {
						return;
				}

				if (distate == DisassembleState.Disassembled) {
						dis.constrainDirection = new Vector3 (0, -1, 0);
						dis.constrainMandatory = true;
						dis.constrainDistance = 0.35f;
						dis.rotationDirection = Vector3.zero;
						dis.rotationMandatory = false;
						dis.rotationAngle = 0;
						dis.disassembleOnExceedConstraint = true;
				}
		}
}

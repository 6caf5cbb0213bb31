/*
 * When told its part was disassembled, releases the backrest: clears the mandatory rotation on its
 * Disassemble, sets disassembleOnExceedConstraint, and unfreezes every position and rotation axis
 * on its PrepRigidbody.
 */
using UnityEngine;

[AddComponentMenu("Objects/BackRest")]
public class BackRest : MonoBehaviour {

	public void OnLinkedDisassemble(DisassembleState distate) {
		print("backrest recv");
		if(distate == DisassembleState.Disassembled) {
			Disassemble dis = GetComponent<Disassemble>();
			if(dis) {
				dis.rotationMandatory = false;
				dis.rotationDirection = Vector3.zero;
				dis.rotationAngle = 0;
				dis.disassembleOnExceedConstraint = true;
			}
			
			
			PrepRigidbody prb = GetComponent<PrepRigidbody>();
			if(prb) {
				prb.freezePosition[0] = false;
				prb.freezePosition[1] = false;
				prb.freezePosition[2] = false;
				
				prb.freezeRotation[0] = false;
				prb.freezeRotation[1] = false;
				prb.freezeRotation[2] = false;
			}
		}
	}
}

/*
 * Carries the camera along with a moving part. While the camera is inside this object's collider,
 * and also inside maxBounds when that is set, the camera, its orbit target and any enabled VR UI
 * are parented here and ride along. When the camera leaves, DisableMover unparents them. Once the
 * parent Disassemble reports any state other than Assembled, this mover stops capturing the
 * camera.
 */
using UnityEngine;
using System.Collections;

public class CameraMover : MonoBehaviour {

	public GameObject cameraObj;

	public Vector3 moveDirection;

	public BoxCollider maxBounds;

	public bool disableOnDisassemble;

	private bool containsCamera;
	private Vector3 prevPos;
	private Disassemble dis;
	private MouseOrbit mouseOrbit;
	private bool isDisassembled;

	void Start () {

		dis = this.GetComponentInParent<Disassemble>();
		mouseOrbit = cameraObj.GetComponent<MouseOrbit>();
	}

	void LateUpdate () {

		// isDisassembled is never reset here, so a part that has been taken apart once never
		// captures the camera again.
		if(dis && dis.GetDisassembleState() != DisassembleState.Assembled) isDisassembled = true;

		containsCamera = !isDisassembled && this.GetComponent<Collider>().bounds.Contains(cameraObj.transform.position);

		if(maxBounds!= null) {
			containsCamera = containsCamera && maxBounds.bounds.Contains(cameraObj.transform.position);
		}


		if(containsCamera) {

			// Reparenting only on entry keeps the world positions (the true flag) and resets the
			// orbit target direction once rather than every frame.
			if(cameraObj.transform.parent != this.transform) {

				cameraObj.transform.SetParent(this.transform, true);

				if(mouseOrbit) {
					mouseOrbit.GetCameraTarget().SetParent(this.transform, true);
					mouseOrbit.ResetTargetDirection();
				}
			
			}

			foreach (VRUIEnabler uie in cameraObj.GetComponentsInChildren<VRUIEnabler>()) {
				if(uie.enabled) uie.ui.transform.SetParent(this.transform, true);
			}

		} else if(cameraObj.transform.parent == this.transform) { 

			// This branch only runs while the camera is still parented here, so leaving the
			// collider releases it.
			StartCoroutine(DisableMover());
		}

	}

	IEnumerator DisableMover () {
		if(isDisassembled) {

			// After disassembly the release waits ten seconds unless disableOnDisassemble is set,
			// and this component is disabled either way.
			if(!disableOnDisassemble) yield return new WaitForSeconds(10.0f);
			this.enabled = false;

		}

		cameraObj.transform.SetParent(null);

		if(mouseOrbit) {
			mouseOrbit.GetCameraTarget().SetParent(null);
			mouseOrbit.ResetTargetDirection();
		}

		foreach (VRUIEnabler uie in cameraObj.GetComponentsInChildren<VRUIEnabler>()) {
			uie.ui.transform.SetParent(null);
		}
	}
}

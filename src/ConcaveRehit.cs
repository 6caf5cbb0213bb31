/*
 * Copies parentObject's position and rotation after every frame's updates. It destroys itself in
 * demo mode or once the parent is gone.
 */
using UnityEngine;

public class ConcaveRehit : MonoBehaviour {

	public GameObject parentObject;

	// Use this for initialization
	void Start () {
	
		if(GameManager.GetInstance().GetDemoMode()) {

			Destroy(gameObject);

			return;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if(parentObject) {
			// A NaN position is skipped so that it is never copied onto this object.
			if(float.IsNaN(parentObject.transform.position.x) || float.IsNaN(parentObject.transform.position.y) || float.IsNaN(parentObject.transform.position.z)) return;
			transform.position = parentObject.transform.position;
			transform.rotation = parentObject.transform.rotation;
		} else {
			Destroy(gameObject);
		}
	}
}

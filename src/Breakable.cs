/*
 * Breaks an object into physics pieces when it is hit hard enough, exploded, or disassembled
 * through a link. Start collects the direct children that have no Disassemble. Break enables each
 * such child that has a PrepRigidbody, gives it a Disassemble if needed, strips any
 * TouchAnimLinked and disassembles it. It then plays an optional break sound, disassembles the
 * listed extra children and can destroy itself. The broken flag lets OnExplode and
 * OnCollisionEnter act only once, after which breakListeners get OnBreak.
 */
using UnityEngine;
using System.Collections.Generic;
using PrinoDex.Utilities;

public class Breakable : MonoBehaviour {
	
	private List<Transform> breakChildren = new List<Transform>();

	public AudioClip breakSound;
	public bool selfDestruct = false; // remove the gameobject after break
	public GameObject[] breakListeners = new GameObject[]{};
	private bool broken = false;
	public float breakThreshold = 1.0f;
	public bool breakOnDisassemble = false;
	public GameObject[] disassembleChildren; // Disassemble these when this object break
	
	
	// Use this for initialization
	protected void Start () {
		foreach (Transform t in transform) {
			Disassemble dis = t.GetComponent<Disassemble>();
			// Children that already carry a Disassemble are left out of breakChildren.
			if (!dis) {
				breakChildren.Add(t);
			}

		}
	}

	public bool IsBroken()
	{
		return broken;
	}

	public void OnLinkedDisassemble()
	{
		if (breakOnDisassemble)
			OnExplode(null);
	}
	
	public void OnExplode(Bomb bomb)	
	{
		if (broken)
			return;
		
		print("breakable explode");
		Break(bomb);
		
		// For an explosion, listeners get 0 as the force; the collision path sends the impact
		// speed instead.
		foreach(GameObject go in breakListeners)
			go.SendMessage("OnBreak", 0, SendMessageOptions.DontRequireReceiver);
	}

	public void OnCollisionEnter(Collision collision) {
	
		if (broken)
			return;
		
		float breakForce = collision.relativeVelocity.magnitude;
		// Example: with breakThreshold 1.0, a hit at relative speed 1.5 breaks the object and
		// sends 1.5 to listeners, while a hit at exactly 1.0 does nothing.
		if (breakForce > breakThreshold) {
			Break(null);
			foreach(GameObject go in breakListeners)
				go.SendMessage("OnBreak", breakForce, SendMessageOptions.DontRequireReceiver);
		}			
	}
	
	
	public void Break(Bomb bomb)
	{
		broken = true;
		
		foreach(Transform t in breakChildren)
		{
			if (!t)
				continue;
			
			PrepRigidbody rb = t.gameObject.GetComponent<PrepRigidbody>();
			
			if (!rb)
				continue;
			
			t.gameObject.GetComponent<Renderer>().enabled = true;
			t.gameObject.GetComponent<Collider>().enabled = true;
			
			 Disassemble dis = rb.gameObject.GetComponent<Disassemble>();
			if (!dis)
			{
				dis = rb.gameObject.AddComponent<Disassemble>();
				rb.gameObject.AddComponent<TouchAnim>();
				dis.isOptional = true;
				

				// Only a newly added Disassemble gets the bomb forwarded through OnExplode.
				if (bomb)
					dis.OnExplode(bomb);
			}
			
			TouchAnimLinked tal = rb.gameObject.GetComponent<TouchAnimLinked>();
			if (tal)
			{
				tal.OnLinkedDeselected();
				Destroy (tal);
			}
			dis.OnDisassemble();
			dis.OnDisassemble();


		} // foreach(Transform t in breakChildren)
		
		if (breakSound)
		{
			GameObject au = new GameObject("Break sound");
			AudioSource source = au.AddComponent<AudioSource>();
			au.transform.position = transform.position;
			source.playOnAwake = false;
			source.clip = breakSound;
			source.rolloffMode = AudioRolloffMode.Linear;
			source.spatialBlend = 1.0f;
			source.Play();
			// The sound object is separate from this one, so it still finishes playing when
			// selfDestruct removes this object, and then it is removed after the clip's length.
			Destroy (au, source.clip.length);
		}
		
		
		// Check for any extra children to disassemble
		foreach (GameObject child in disassembleChildren)
		{
			Disassemble dis = child.GetComponent<Disassemble>(); //If it doesn't have a Disassemble, you don't have anything to break
			if (dis)
			{
				dis.OnDisassemble();
				dis.OnDisassemble();
			}
		}
		
		if (selfDestruct)
			Destroy(gameObject);
	}
}

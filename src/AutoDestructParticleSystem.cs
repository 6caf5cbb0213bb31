using UnityEngine;

public class AutoDestructParticleSystem : MonoBehaviour {

	void LateUpdate () 
	{
		// Check if the system still exists and still has a time that's greater than 0 (that means it's not just a template with no effect running)
		var sys = GetComponent<ParticleSystem>();
		if(sys != null && sys.time > 0 && !sys.IsAlive())
		{
			Destroy(gameObject);
		}
	}
}

using UnityEngine;

[AddComponentMenu("Objects/Bubbles")]
public class Bubbles : MonoBehaviour {
	public float waterLevel;
	private float depth;
	private float lifetime;
	private bool inWater;

	void Start() {
	}

	protected void LateUpdate() {
		ParticleSystem emitter = GetComponent<ParticleSystem>();
		if (emitter.IsAlive()) {
			inWater = transform.position.y < waterLevel;
			depth = waterLevel - transform.position.y; // Estimated depth for emitting bubble.
			lifetime = inWater ? Mathf.Sqrt((2.0f * depth) / Mathf.Abs(Physics.gravity.y)) : 0.0f;

			// Adjust life time to particle emitter once the emitter is within the water
			GetComponent<ParticleSystem>().startLifetime = lifetime;
		}
	}
}

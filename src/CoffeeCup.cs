/*
 * Fills a cup while a shot button is on, the cup overlaps the target collider, and it is upright.
 * Each physics step it raises the coffee mesh and volume by a fixed amount. Tipping past
 * horizontal with coffee inside plays a splash effect and sound, hides the coffee and resets it.
 * Volume thresholds unlock achievements once each.
 */
using UnityEngine;

[AddComponentMenu("Objects/CoffeeCup")]
public class CoffeeCup : MonoBehaviour
{
	public EspressoShot singleShotButton;
	public EspressoShot doubleShotButton;
	
	public GameObject coffee;
	public GameObject targetCollider;
	public Vector3 cupUpAxis;
	
	public ParticleSystem coffeeSplash;
	public AudioClip splashSoundClip;
	
	private float volume = 0f;
	
	private Vector3 oriCoffeePosition;
	
	private bool starbucksAchievement;
	private bool doubleShotAchievement;
	
	protected void Start ()
	{
		oriCoffeePosition = coffee.transform.localPosition;
	}
	
	protected void FixedUpdate ()
	{
		if(singleShotButton.isOn || doubleShotButton.isOn)
		{
			if(targetCollider.GetComponent<Collider>().bounds.Intersects(GetComponent<Collider>().bounds)
				&& Vector3.Dot(transform.TransformDirection(cupUpAxis), Vector3.up) > 0)
			{
				FillCup();
			}
		}
		
		// A positive dot product with world down means the cup is tilted more than 90 degrees.
		if(volume > 0f && Vector3.Dot(transform.TransformDirection(cupUpAxis), Vector3.down) > 0)
		{
			ParticleSystem effect = Instantiate(coffeeSplash, coffeeSplash.transform.position, coffeeSplash.transform.rotation);
			effect.Play();
			effect.transform.parent = transform;
			
			//hide coffee
			coffee.GetComponent<Renderer>().enabled = false;
			coffee.transform.localPosition = oriCoffeePosition;
			//reset volume
			volume = 0f;
			
			if(splashSoundClip)
			{
				GameObject go = new GameObject("Splash sound");
				AudioSource source = go.AddComponent<AudioSource>();
				go.transform.position = transform.position;
				source.playOnAwake = false;
				source.clip = splashSoundClip;
				source.rolloffMode = AudioRolloffMode.Linear;
				source.spatialBlend = 1;
				source.Play();
				Destroy(go, source.clip.length);
			}
		}
	}
	
	private void FillCup()
	{
		// Filling stops above 0.485; with single shot steps of 0.0005 that takes 970 steps, about
		// 19.4 s at 50 steps per second.
		if(volume > 0.485)
		{
			if(!doubleShotAchievement)
			{
				AchievementManager.Instance.UnlockAchievement("DOUBLESHOT");
				doubleShotAchievement = true;
			}
			return;
		}
		else if(volume > 0.2425 && !starbucksAchievement)
		{
			AchievementManager.Instance.UnlockAchievement("STARBUCKS");
			starbucksAchievement = true;
		}
		
		if(!coffee.GetComponent<Renderer>().enabled)
		{
			coffee.GetComponent<Renderer>().enabled = true;
		}
		
		float fillStep = 0f;
		// Single shot is checked first, so it wins when both buttons are on.
		if(singleShotButton.isOn)
		{
			fillStep = 0.0005f;
		}
		else if(doubleShotButton.isOn)
		{
			fillStep = 0.00025f;
		}
		coffee.transform.Translate(0f,0f, fillStep);
		volume += fillStep;
	}
}

/*
 * Fills a cup's liquid while it is switched on and upright, and spills everything with splash
 * particles and a sound when the cup tips past horizontal. FixedUpdate makes both checks on every
 * physics step. FillCup raises the liquid object, can also stretch it, and adds the same amounts
 * to volume. It shows or hides the renderer and its WaterTile children according to the min and
 * max volume. Start records the liquid's local position and scale so a spill can restore them.
 */
using UnityEngine;
using UnityStandardAssets.Water;

[AddComponentMenu("Objects/Liquid")]
public class Liquid : MonoBehaviour
{
	public GameObject[] liquidListeners = new GameObject[0];
	public GameObject liquid;
	public ParticleEmitter liquidSplash;
	public ParticleSystem liquidSplashSystem;
	public AudioClip splashSoundClip;
	public GameObject targetCollider;
	Vector3 oriLiquidPosition;
	Vector3 oriLiquidScale;
	public float volume = 0.485f;
	public float maxVolume;
	public float minVolume;
	public float fillRate;
	public float scaleRate;
	bool isOn;
	
	public Vector3 cupUpAxis = Vector3.up;
	public bool canOn = true;
	
	protected void Start()
	{
		if (liquid)
		{
			oriLiquidPosition = liquid.transform.localPosition;
			oriLiquidScale = liquid.transform.localScale;
		}
	}
	
	protected void FixedUpdate()
	{
		if (isOn)
		{	
			// With a targetCollider, filling also needs this collider's bounds to overlap the
			// target's, and the cup's up axis must still have a positive dot product with world
			// up.
			if (targetCollider)
			{
			if (targetCollider.GetComponent<Collider>().bounds.Intersects(GetComponent<Collider>().bounds) &&
			    Vector3.Dot(transform.TransformDirection (cupUpAxis), Vector3.up) > 0)
			{
				FillCup();
			}
			}
			else
			{
				if (Vector3.Dot (transform.TransformDirection(cupUpAxis), Vector3.up) > 0)
				{
					FillCup ();
				}
			}
		}

		// A spill happens whenever the cup's up axis points below horizontal and there is any
		// volume. Volume is reset to 0, so this fires once per spill.
		if (liquid &&
		    volume > 0 && 
		    Vector3.Dot(transform.TransformDirection (cupUpAxis), Vector3.down) > 0)
		{
			if (liquidSplash)
			{
				ParticleEmitter newLiquidSplash = Instantiate(liquidSplash, liquidSplash.transform.position, liquidSplash.transform.rotation);
				newLiquidSplash.emit = true;
				newLiquidSplash.transform.parent = transform;
			}
			if (liquidSplashSystem)
			{
				ParticleSystem newLiquidSplash = Instantiate(liquidSplashSystem, liquidSplashSystem.transform.position, liquidSplashSystem.transform.rotation);
				newLiquidSplash.gameObject.SetActive(true);
				newLiquidSplash.Play();
			}
			foreach (WaterTile tile in liquid.GetComponentsInChildren<WaterTile>())
			{
				tile.gameObject.GetComponent<Renderer>().enabled = false;
			}
			liquid.GetComponent<Renderer>().enabled = false;
			// Restoring the recorded transform makes the next fill start from empty.
			liquid.transform.localPosition = oriLiquidPosition;
			liquid.transform.localScale = oriLiquidScale;
			volume = 0f;
			
			// sound
			if (splashSoundClip)
			{
				GameObject audioObj = new GameObject("Splash sound");
				AudioSource audioSource = (AudioSource)audioObj.AddComponent(typeof(AudioSource));
				audioObj.transform.position = transform.position;
				audioSource.playOnAwake = false;
				audioSource.clip = splashSoundClip;
				audioSource.rolloffMode = AudioRolloffMode.Linear;
				audioSource.spatialBlend = 1.0f;
				audioSource.Play ();
				Destroy (audioObj, audioSource.clip.length);
			}
		}
	}
	
	public void OnLinkedTouch(bool onState)
	{
		// Once canOn is false, touches leave isOn as it is.
		if (!canOn)
			return;
		
		isOn = onState;
	}
	
	void FillCup()
	{
		// nothing to fill
		if (volume > maxVolume)
			return;
		
		// hide liquid due to too low
		if (volume < minVolume && fillRate + scaleRate <= 0)
		{
			// Below minVolume a cup that does not fill hides the liquid and FillCup returns
			// without adding, so volume stays where it is. A filling cup fills on, so it refills
			// after a spill.
			foreach (WaterTile tile in liquid.GetComponentsInChildren<WaterTile>())
			{
				tile.gameObject.GetComponent<Renderer>().enabled = false;
			}
			if (liquid.GetComponent<Renderer>().enabled)
				liquid.GetComponent<Renderer>().enabled = false;
			return;
		}

		foreach (WaterTile tile in liquid.GetComponentsInChildren<WaterTile>())
		{
			tile.gameObject.GetComponent<Renderer>().enabled = true;
		}
		if (!liquid.GetComponent<Renderer>().enabled)
			liquid.GetComponent<Renderer>().enabled = true;
		
		// fill rate
		liquid.transform.Translate(0, fillRate, 0);
		// Volume grows by fillRate each step, plus scaleRate when scaling. For example, fillRate
		// 0.01 and scaleRate 0.005 add 0.015 per fixed step. Going from 0.485 past a maxVolume of
		// 0.6 then takes 8 steps.
		volume += fillRate;
		
		// liquid scale rate with fill rate
		if (Mathf.Abs(scaleRate) > 0)
		{
			liquid.transform.localScale += new Vector3(0, scaleRate, 0);
			volume += scaleRate;
		}
		
		// Listeners get Disassembled only when volume falls under minVolume during this step,
		// which needs a negative net rate.
		if (volume < minVolume && fillRate + scaleRate < 0)
		{
			foreach (GameObject listener in liquidListeners)
			{
				listener.SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

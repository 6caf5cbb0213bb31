/*
 * Switches every child Light and LensFlare on or off in response to linked touch messages, and can
 * invert the requested state. Disassembly forces a final state and clears canOn, so later touches
 * are ignored.
 */
using UnityEngine;

[AddComponentMenu("Objects/LED")]
public class LED : MonoBehaviour
{
	public bool on;
	public bool negateLogic;
	public bool negateDisassembly;
	public bool canOn = true;
	
	public void OnLinkedTouch(bool onState)
	{
		if (negateLogic)
			onState = !onState;
		
		if (canOn && on != onState)
		{
			if (onState)
				On();
			else
				Off();
		}
	}
	
	void On()
	{
		if (canOn && !on)
		{		
			Light[] childLights = GetComponentsInChildren<Light>();
			foreach (Light light in childLights)
				light.enabled = true;
			
			LensFlare[] childFlares = GetComponentsInChildren<LensFlare>();
			foreach (LensFlare flare in childFlares)
				flare.enabled = true;
			
			on = true;
		}
	}
	
	void Off()
	{		
		Light[] childLights = GetComponentsInChildren<Light>();
		foreach (Light light in childLights)
			light.enabled = false;
		
		LensFlare[] childFlares = GetComponentsInChildren<LensFlare>();
		foreach (LensFlare flare in childFlares)
			flare.enabled = false;
		
		on = false;
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{	
			// On() checks canOn itself, so it runs here before canOn is cleared. Off() has no such
			// check.
			if (negateDisassembly)
				On();
			else 
				Off();
			
			canOn = false;
		}
	}
}

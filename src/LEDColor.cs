/*
 * Shows an on or off look by setting the main and emission colours of materials. It does this on
 * every child renderer, or on one material slot of this renderer. Touch messages switch between
 * the two colour pairs. Any disassembly forces the off colours and clears canOn.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDColor")]
public class LEDColor : MonoBehaviour
{
	public bool on;
	public int materialIndex;
	public Color onEmissive = Color.black;
	public Color onMain = Color.white;
	public Color offEmissive = Color.black;
	public Color offMain = Color.white;
	public bool canOn = true;
	public bool recursive = true;
	
	public void OnLinkedTouch(bool onState)
	{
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
			AssignMaterial (onMain, onEmissive);
			on = true;
		}
	}
	
	void Off()
	{
			AssignMaterial (offMain, offEmissive);
			on = false;
	}
	
	void AssignMaterial(Color mainColor, Color emissiveColor)
	{
		if (recursive)
		{
			Renderer[] childRenders = GetComponentsInChildren<Renderer>();
			foreach (Renderer render in childRenders)
			{
				render.material.color = mainColor;
				// Enabling the _EMISSION keyword lets the emission colour take effect on
				// Standard-shader materials.
				render.material.EnableKeyword("_EMISSION");
				render.material.SetColor("_EmissionColor", emissiveColor);
			}
		}
		else
		{
			GetComponent<Renderer>().materials[materialIndex].color = mainColor;
			GetComponent<Renderer>().materials[materialIndex].EnableKeyword("_EMISSION");
			GetComponent<Renderer>().materials[materialIndex].SetColor("_EmissionColor", emissiveColor);
		}
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{					
			Off();
			canOn = false;
		}
	}
}

/*
 * Switches the main texture and its offset between on and off values, on every child renderer or
 * on one material slot of this renderer. Touch or toggle messages drive the switch. Disassembly
 * forces the off texture and blocks further changes. With highlightOnSelect off, the TouchAnim is
 * deselected after each change.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDTexture")]
public class LEDTexture : MonoBehaviour
{
	public bool on;
	public int materialIndex;
	public Texture2D onTexture;
	public Texture2D offTexture;
	public bool canOn = true;
	public bool recursive = true;
	public Vector2 onTextureOffset = Vector2.zero;
	public Vector2 offTextureOffset = Vector2.zero;
	public bool highlightOnSelect = true;
	
	public void OnLinkedToggle()
	{
		// Toggle requests the opposite of the current state, so it has no effect once canOn is
		// cleared.
		OnLinkedTouch (!on);
	}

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
			AssignMaterial (onTexture, onTextureOffset);
			on = true;
		}
	}
	
	void Off()
	{
			AssignMaterial (offTexture, offTextureOffset);
			on = false;
	}
	
	void AssignMaterial(Texture2D tex, Vector2 texOffset)
	{
		if (recursive)
		{
			Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in childRenderers)
			{
				renderer.material.mainTexture = tex;
				renderer.material.mainTextureOffset = texOffset;
			}
		}
		else
		{
			GetComponent<Renderer>().materials[materialIndex].mainTexture = tex;
			GetComponent<Renderer>().materials[materialIndex].mainTextureOffset = texOffset;	
		}
		
		if (!highlightOnSelect)
		{
			TouchAnim anim = GetComponent<TouchAnim>();
			if (anim)
				anim.OnDeselected();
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

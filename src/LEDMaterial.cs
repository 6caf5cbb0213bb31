/*
 * Swaps the material in slot materialIndex between onMaterial and offMaterial, on every child
 * renderer or only on this object, in response to touch or toggle messages. When a TouchAnim or
 * TouchAnimLinked is present, the swap goes through their RefreshMaterials instead of editing the
 * renderer. Disassembly forces the off material and stops further switching.
 */
using UnityEngine;

[AddComponentMenu("Objects/LEDMaterial")]
public class LEDMaterial : MonoBehaviour
{
	public bool on;
	public int materialIndex;
	public Material onMaterial;
	public Material offMaterial;
	public bool canOn = true;
	public bool recursive = true;
	public bool highlightOnSelect = true;
	
	public void OnLinkedToggle()
	{
		// Toggle only requests the opposite of the current state, so it does nothing once canOn is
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
			AssignMaterial (onMaterial);
			on = true;
		}
	}
	
	void Off()
	{
			AssignMaterial (offMaterial);
			on = false;
	}
	
	void AssignMaterial(Material mat)
	{
		if (recursive)
		{
			Renderer[] childRenders = GetComponentsInChildren<Renderer>();
			foreach (Renderer render in childRenders)
			{
				RefreshTouchAnim(render.gameObject, materialIndex, mat);
			}
		}
		else
		{
			RefreshTouchAnim(gameObject, materialIndex, mat);
		}
		
		// With highlightOnSelect off, the TouchAnim is deselected after every swap.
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
	
	void RefreshTouchAnim(GameObject go, int materialIndex, Material mat)
	{
		TouchAnim anim = go.GetComponent<TouchAnim>();
		TouchAnimLinked linked = go.GetComponent<TouchAnimLinked>();
		
		if (linked || anim)
		{
			if (anim) anim.RefreshMaterials(materialIndex, mat);
			if (linked) linked.RefreshMaterials(materialIndex, mat);
		}
		else
		{
			// Renderer.materials returns a copy of the array, so the copy is edited and assigned
			// back for the change to apply.
			Material[] newMaterials = go.GetComponent<Renderer>().materials;
			newMaterials[materialIndex] = mat;
			go.GetComponent<Renderer>().materials = newMaterials;
		}
	}
}

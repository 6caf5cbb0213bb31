/*
 * Tracks how many clamps and joints still hold a hose, and lets the sibling Disassemble free it
 * once the clamps are all open or every joint has broken. Clamp messages and Unity's joint-break
 * callback both lead to a coroutine that disassembles on the next fixed step. Each frame the
 * hose's own selection follows its rope segments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PrinoDex.Utilities;

[AddComponentMenu("Objects/Hose")]
public class Hose : MonoBehaviour
{
	public bool fullDisassemble = false;
	/// <summary>
	/// Number of clamps still closed. Disassembly is allowed only at zero, and each close adds one
	/// back: 2, then open gives 1, then open gives 0, which allows it.
	/// </summary>
	public int count = 2;
	public int jointCount = 2;

	Disassemble dis;
	TouchAnim myTouch;
	RopeRenderer ropeRend;
	
	protected void Start()
	{
		dis = GetComponent<Disassemble>();
		myTouch = GetComponent<TouchAnim>();
		ropeRend = GetComponent<RopeRenderer>();
	}

	public void OnClampOpen()
	{
		// Once the hose is disassembled, clamp and joint events are ignored, so the counters stop
		// changing.
		if (dis != null && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		if (count > 0)
		{
			print ("clamp open");
			count--;
			if (count == 0)
			{
				dis.canDisassemble = true;
				if (fullDisassemble)
				{
					StartCoroutine(DoDisassemble());
				}
			}
		}
	}

	public void OnClampClose()
	{
		if (dis != null && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		if (count >= 0)
		{
			print ("clamp close");
			count++;
			if (count > 0)
			{
				dis.canDisassemble = false;
			}
		}
	}

	public void OnJointBreak(float breakForce)
	{
		if (dis != null && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		if (jointCount > 0)
		{
			jointCount--;
			if (jointCount == 0)
			{
				StartCoroutine(DoDisassemble());
				if (GetComponent<Rigidbody>())
					GetComponent<Rigidbody>().constraints =
						RigidbodyConstraints.FreezePositionZ |
						RigidbodyConstraints.FreezeAll;
			}
		}
	}

	protected void Update()
	{
		if (!ropeRend)
			return;
		
		// Make all children selected if one child is selected
		bool anyChildSelected = false;
		foreach (TouchAnimSegment seg in GetComponentsInChildren<TouchAnimSegment>())
		{
			TouchAnim other = seg.GetComponent<TouchAnim>();
			// The parent's own TouchAnim is skipped, so only the segments decide the selection.
			if (other == myTouch)
				continue;
			
			if (other.GetSelected())
			{
				anyChildSelected = true;
				break;
			}
		}
		
		if (anyChildSelected && !myTouch.GetSelected())
		{
			myTouch.OnSelected();
		}
		
		if (!anyChildSelected && myTouch.GetSelected())
		{
			myTouch.OnDeselected();
		}
	}
	
	IEnumerator DoDisassemble()
	{
		// Defers the disassembly to the next fixed update instead of running it inside the clamp
		// or joint callback.
		yield return new WaitForFixedUpdate();
		if (dis)
		{
			dis.OnDisassemble();
			dis.OnDisassemble(); // another one to disassemble colliders
		}
		yield return 0;
	}
}

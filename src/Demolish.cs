using UnityEngine;


/**
 * @class Demolish
 * 
 * all supports connected to root, if one not connected to root collapse
 * 
 * Usage: in-game object
 */
public class Demolish : MonoBehaviour {
	// collapse should only be checked after lock to edit drag
	[System.Serializable]
	public class SupportBeam
	{
		public Disassemble dis;
		public float weightage = 1;
	}
	
	public enum DemolishState
	{
		Standing,
		Demolished
	}
	
	private Disassemble ownDis;
	public SupportBeam[] supports;
	public float supportThreshold = 0.5f;
	public DemolishState demolishState;
	
	// Use this for initialization
	void Start ()
	{
		ownDis = GetComponent<Disassemble>();
	}

	void FixedUpdate()
	{
		if (supports.Length == 0)
			return;
		if (demolishState == DemolishState.Demolished)
			return;
		float totalStandPoint = 0;
		foreach (SupportBeam support in supports)
		{
			Disassemble dis = support.dis;
			bool isAssembled = dis?dis.GetDisassembleState()==DisassembleState.Assembled:false;
			bool isParentAssembled = true;

			while (isParentAssembled && dis && dis.transform.parent)
			{
				dis = dis.transform.parent.GetComponent<Disassemble>();
				if (dis)
				{
					isParentAssembled = dis.GetDisassembleState()==DisassembleState.Assembled;
					if (!isParentAssembled)
					{
						// check for 'parent' of legs, at the moment legs instantiate 'foundation'
						Disassemble ancestor = ownDis;
						while (ancestor && ancestor.transform.parent)
						{
							ancestor = ancestor.transform.parent.GetComponent<Disassemble>();
							if (ancestor && dis.gameObject == ancestor.gameObject)
							{
								isParentAssembled = true; // we already know this part is assembled
							}
						}
					}
				}
			}
			isAssembled = isAssembled && isParentAssembled;

			if (isAssembled)
				totalStandPoint += support.weightage;
		}
		if (totalStandPoint <= supportThreshold && demolishState != DemolishState.Demolished)
		{
			print (this+" collapse");
			demolishState = DemolishState.Demolished;
			ownDis.OnDisassemble(); // force
			ownDis.OnDisassemble(); // twice
		}
	}
	
	
}

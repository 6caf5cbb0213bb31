/*
 * Counts Disassembled messages. When the count from state reaches zero, it adopts the roller as a
 * child and reconfigures its own Disassemble. The plate then slides along local Z without rotating
 * and disassembles once it moves past one unit.
 */
using UnityEngine;

[AddComponentMenu("Objects/Jigsaw Plate")]
public class JigsawPlate : MonoBehaviour
{
	public GameObject roller;
	public int state = 2;
	
	Disassemble dis;
	
	protected void Start()
	{
		dis = GetComponent<Disassemble>();
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (dis && dis.isExploded)
			return;
		
		print (this + " reparenter recv");
		if (distate == DisassembleState.Disassembled)
		{
			state--;
			if (state == 0 && roller)
			{
				roller.transform.parent = transform;
				
				dis.rotationDirection = Vector3.zero;
				dis.rotationAngle = 0;
				dis.constrainDirection = new Vector3(0, 0, 1);
				dis.constrainMandatory = true;
				dis.constrainDistance = 1.0f;
				dis.disassembleOnExceedConstraint = true;
			}
		}
	}
}

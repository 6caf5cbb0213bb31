/*
 * Carries the listed objects with this object while their positions lie inside its collider
 * bounds, skipping any whose Disassemble reports Disassembled. With allowMovement, each object is
 * shifted by this object's movement since the last frame. Otherwise it is pinned to its offset
 * recorded at Start, rotated with this object, and that position is passed to its Disassemble.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour {

	public bool allowMovement = true;
	
	public GameObject[] gameObjects = {};
	private Vector3[] relativePos = {};
	private Vector3 prevPos;
	
	// Use this for initialization
	void Start () {
		prevPos = transform.position;
		relativePos = new Vector3[gameObjects.Length];
		for(int i=0;i<gameObjects.Length;i++)
		{
			// Offsets are stored in local space so they follow this object's rotation.
			relativePos[i] = transform.InverseTransformDirection(gameObjects[i].transform.position-transform.position);
		}
	}
	
	// Update is called once per frame
	void Update () {
		for(int i=0;i<gameObjects.Length;i++)
		{
			GameObject obj = gameObjects[i];
			bool inside = (GetComponent<Collider>().bounds.Contains(obj.transform.position));
			if(inside)
			{
				Disassemble dis = obj.GetComponent<Disassemble>();
				if(dis && dis.GetDisassembleState()==DisassembleState.Disassembled)
					continue;
				if(allowMovement)
				{
					obj.transform.Translate(transform.position-prevPos,Space.World);
				}
				else
				{
					obj.transform.position = transform.TransformDirection(relativePos[i])+transform.position;
					if(dis)
						dis.SetProgressTransformPosition(obj.transform.position);
				}
			}
		}
		prevPos = transform.position;
	}
}

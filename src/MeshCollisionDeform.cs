/*
 * Dents meshes by pushing vertices near an impact point along the impact direction. Strong enough
 * collisions and bomb explosions both lead into OnMeshForce. It works on the mesh filters chosen
 * in Start: the inspector list if it is non-empty, otherwise every MeshFilter in the children.
 */
using UnityEngine;

public class MeshCollisionDeform : MonoBehaviour {
	
	//only for direct access of coliision
	public MeshFilter[] optionalMeshList;	
	private MeshFilter[] meshfilters;
	
	public float minCollisionStrength = 1f;
	public float maxCollisionStrength = 10f;
	public float demolutionRange = 1f;
	
	public void Start () {
		if(optionalMeshList.Length > 0)
			meshfilters = optionalMeshList;
		else
			meshfilters = GetComponentsInChildren<MeshFilter>();
	}
	
	public void OnCollisionEnter(Collision collision){
		// Impacts slower than minCollisionStrength leave the mesh untouched.
		if(collision.relativeVelocity.magnitude < minCollisionStrength)
			return;
		
		foreach(ContactPoint cp in collision.contacts){
			OnMeshForce(cp.point, cp.normal, collision.relativeVelocity.magnitude);
		}	
	}
	
	public void OnExplode(Bomb bomb){
		// The direction points from the bomb toward this object, so vertices are pushed away from
		// the blast, and bomb.power takes the place of impact speed.
		OnMeshForce(bomb.transform.position, (transform.position - bomb.transform.position).normalized, bomb.power);
	}
	
	public void OnMeshForce(Vector4 originPosAndForce){
	}
	
	public void OnMeshForce(Vector3 point, Vector3 direction, float velocity){
		for(int i=0;i<meshfilters.Length;i++){
			if(meshfilters[i] == null) continue;
			
			Vector3[] vertices = meshfilters[i].mesh.vertices;
			
			bool dirty = false;
			for(int v=0;v<vertices.Length;v++){
				// A rough world position: the vertex is scaled by this object's localScale, then
				// rotated and offset by the filter's own transform.
				Vector3 scaledVertex = Vector3.Scale(vertices[v] , transform.localScale);
				Vector3 worldVertex = meshfilters[i].transform.position + meshfilters[i].transform.rotation * scaledVertex;
				
				// The affected radius is the speed capped at demolutionRange, and the push is the
				// speed capped at maxCollisionStrength. At speed 3 with range 1 and max 10,
				// vertices within 1 unit move 3 units.
				if( (worldVertex - point).magnitude < Mathf.Clamp(velocity, 0, demolutionRange)){
					vertices[v] += Mathf.Clamp(velocity, 0,  maxCollisionStrength) * meshfilters[i].transform.InverseTransformDirection(direction);
					dirty = true;
				}
			}
				
			// Vertices are written back only when one moved. Reading .mesh gives each filter its
			// own mesh instance.
			if(dirty){
				meshfilters[i].mesh.vertices = vertices;
			}
		}
	}
}

/*
 * Relays a fixed set of Unity and custom event messages to listener objects, but only those whose
 * name appears in allowMessages. Each handler builds its own message name and checks it with
 * CheckFilter. It then optionally renames it with CheckTranslate, using the entry at the same
 * index in translateMessages, and sends it with its original argument via SendMessage. Listeners
 * without a matching method are ignored because DontRequireReceiver is set.
 */
using UnityEngine;

public class MessageFilter : MonoBehaviour {
	
	/// <summary>
	/// Names of messages let through; an empty array blocks every message.
	/// </summary>
	public string[] allowMessages = new string[0];
	/// <summary>
	/// Parallel to allowMessages: entry i renames allowMessages[i], and names with no entry at
	/// their index keep their original name.
	/// </summary>
	public string[] translateMessages = new string[0];
	/// <summary>
	/// Objects that receive the relayed messages; null or destroyed entries are skipped.
	/// </summary>
	public GameObject[] listeners = new GameObject[0];
	
	public void OnLinkedDisassemble(DisassembleState distate){
		
		string originMessage = "OnLinkedDisassemble";		
		if(!CheckFilter(originMessage))
			return;
		
		// Renaming happens after filtering, so allowMessages must hold the incoming name, not the
		// translated one.
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, distate, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	public void OnJointBreak(float breakForce){
		string originMessage = "OnJointBreak";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, breakForce, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	public void OnTriggerEnter(Collider collider){
		string originMessage = "OnTriggerEnter";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, collider, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnTriggerStay(Collider collider){
		string originMessage = "OnTriggerStay";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, collider, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	/// <summary>
	/// Unity calls this handler and the trigger handlers on physics events for this object's
	/// colliders.
	/// </summary>
	public void OnCollisionEnter(Collision collision){
		string originMessage = "OnCollisionEnter";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, collision, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	
	public void OnLinkedTouch(bool isOn){
		string originMessage = "OnLinkedTouch";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, isOn, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	public void OnLinkedRotation(float angle){
		string originMessage = "OnLinkedRotation";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, angle, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnLinkedRotationFree(Quaternion angle){
		string originMessage = "OnLinkedRotationFree";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, angle, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	public void OnLinkedAnimate(float value){
		string originMessage = "OnLinkedAnimate";		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, value, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//dragger event
	
	//Drag Stop ~ Valid for detonator objects
	public void OnDragStop(){
		string originMessage = "OnDragStop";	
		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			// Parameterless events pass null as the argument, so receivers can be methods without
			// parameters.
			if(listener)
				listener.SendMessage(originMessage, null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnBreak(float hitmag){
		string originMessage = "OnBreak";	
		
		if(!CheckFilter(originMessage))
			return;
			
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, hitmag, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//catapult event
	public void OnLaunchBegin(){
		string originMessage = "OnLaunchBegin";
		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnLaunchComplete(){
		string originMessage = "OnLaunchComplete";
		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	
// touch event
	public void OnTouch(){
		string originMessage = "OnTouch";	
		
		if(!CheckFilter(originMessage))
			return;
		
		originMessage = CheckTranslate(originMessage);			
		foreach(GameObject listener in listeners){
			if(listener)
				listener.SendMessage(originMessage, null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
// check message	
	private bool CheckFilter(string msg){
		// Only an exact, case-sensitive match in allowMessages lets the message through.
		bool allowMsg = false;
		foreach(string m in allowMessages){
			if(m == msg){
				allowMsg = true;
				break;				
			}
		}
		if(!allowMsg)
			return false;	
		
		return true;
	}
	
// translate message	
	private string CheckTranslate(string msg){
		string translatedMsg = msg;
		
		// The first index with a translation wins. With allowMessages {"OnTouch","OnBreak"} and
		// translateMessages {"OnPress"}, OnTouch is sent as OnPress. OnBreak has no entry at index
		// 1 and keeps its name.
		for(int i=0;i<allowMessages.Length;i++){
			
			if(allowMessages[i] == msg){
				// A match past the end of translateMessages does not stop the loop, so a later
				// duplicate of the same name that has a translation is still used.
				if(i < translateMessages.Length){
					translatedMsg = translateMessages[i];
					break;
				}
			}
		}
		
		return translatedMsg;
	}
}

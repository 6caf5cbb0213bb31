/*
 * Maps an incoming rotation angle or movement distance from a source range onto an output range.
 * It writes the result by reflection into a named public field on a component of targetObj, and
 * sends it to every listener as OnLinkedVariable. Only the handler that matches linkedCondition
 * does anything, so the other message is ignored.
 */
using UnityEngine;

public enum LinkedCondition
{
	Rotation,
	Movement
};

public class LinkedVariable : MonoBehaviour {
	
	public LinkedCondition linkedCondition;
	
	//link to a variable of another component
	public GameObject targetObj;
	public string componentName;
	public string variableName;
	
	//Output range
	public float variableMin;			//range of linked variable
	public float variableMax;			//range of linked variable
	
	//Input range
	public float minSource;				//minimum angle of source
	public float maxSource;				//maximum angle of source
	
	//send message to listeners
	public GameObject[] listeners = new GameObject[0];
	
	public void OnLinkedRotation(float angle){
		if(linkedCondition == LinkedCondition.Rotation){
			angle = Mathf.Clamp(angle, minSource, maxSource);
			// Linear mapping after clamping. With source 0..90 and output 0..1, an angle of 45
			// gives 0 + 1*(45-0)/90 = 0.5. Clamping keeps the result inside the output range, and
			// minSource and maxSource must differ.
			float mappedValue = variableMin + (variableMax-variableMin)*(angle-minSource)/(maxSource-minSource);
			
			//Variable control
			if(targetObj != null){
				// The component is looked up by type name and the field by name. The mapped float
				// is boxed and assigned, so the named field must be public and accept a float.
				Component component = targetObj.GetComponent(componentName);
				var field = component.GetType().GetField(variableName);
				field.SetValue(component, mappedValue);
			}
			
			//Listening to object
			foreach(GameObject listener in listeners){
				// Unassigned or destroyed listeners test false and are skipped.
				if(listener)
					listener.SendMessage("OnLinkedVariable", mappedValue, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnLinkedMovement(float deltadist){
		deltadist = Mathf.Clamp(deltadist,minSource,maxSource);	
		
		if(linkedCondition == LinkedCondition.Movement){
			deltadist = Mathf.Clamp(deltadist,minSource,maxSource);
			
			// Same mapping as OnLinkedRotation, with the movement distance in place of the angle.
			float mappedValue = variableMin + (variableMax-variableMin)*(deltadist-minSource)/(maxSource-minSource);
		
			//Variable control
			if(targetObj != null){
				Component component = targetObj.GetComponent(componentName);
				var field = component.GetType().GetField(variableName);
				field.SetValue(component, mappedValue);
			}
			
			//Listening to object
			foreach(GameObject listener in listeners){
				if(listener)
					listener.SendMessage("OnLinkedVariable", mappedValue, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

/*
 * Shows the current local time in a TextMesh, formatted with format, each physics step.
 */
using System;
using UnityEngine;

[AddComponentMenu("Objects/Clock")]
public class Clock : MonoBehaviour
{
	public string format;
	public TextMesh textMesh;
	
	void FixedUpdate ()
	{
		textMesh.text = System.DateTime.Now.ToString(format);
	}
}

/*
 * Animates a Projector's caustics by snapping its material's texture scale between minimum and
 * maximum on X and Y, each axis on its own repeating timer.
 */
using UnityEngine;

[AddComponentMenu("Objects/CausticsAnimator")]

public class CausticsAnimator : MonoBehaviour
{
	public Vector2 scaleSpeed;
	public float minXScale;
	public float minYScale;
	public float maxXScale;
	public float maxYScale;
	
	private Projector projector;
	
	void Start ()
	{
		projector = GetComponent<Projector>();
		
		if(projector)
		{
			// scaleSpeed holds the repeat intervals in seconds, not speeds.
			InvokeRepeating("FlipFlopX", 0f, scaleSpeed.x);
			InvokeRepeating("FlipFlopY", 0f, scaleSpeed.y);
		}
	}
	
	void FlipFlopX ()
	{
		Vector2 oldScale = projector.material.mainTextureScale;
		
		// Any scale other than the maximum, including the starting one, jumps to the maximum.
		if(oldScale.x != maxXScale)
		{
			projector.material.mainTextureScale = new Vector2(maxXScale, oldScale.y);
		}
		else
		{
			projector.material.mainTextureScale = new Vector2(minXScale, oldScale.y);
		}
	}
	
	void FlipFlopY ()
	{
		Vector2 oldScale = projector.material.mainTextureScale;
		
		if(oldScale.y != maxYScale)
		{
			projector.material.mainTextureScale = new Vector2(oldScale.x, maxYScale);
		}
		else
		{
			projector.material.mainTextureScale = new Vector2(oldScale.x, minYScale);
		}
	}
}

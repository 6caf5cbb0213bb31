using UnityEngine;
 
public class ScreenShotMovie : MonoBehaviour
{
    public string folder = "ScreenshotFolder";	// The folder to save to
    public int frameRate = 25;					// How many frames per second to record
    public int screenShotScale = 2; // Take a screenshot at twice the resolution
 
    string realFolder = string.Empty;			// The true folder being saved to
}

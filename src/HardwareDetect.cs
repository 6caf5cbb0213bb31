/*
 * Finds the indexes of the quality levels named Simple, Good, Beautiful and Fantastic, then
 * applies the quality option saved in GameManager, mapping 0 to 3 onto those names in order.
 * SetGraphicsQuality switches level and sets the frame rate and antialiasing to match. Start also
 * resets audio to the driver's speaker mode.
 */
using UnityEngine;
using System.Collections;

public class HardwareDetect : MonoBehaviour {

    /// <summary>
    /// Stays 0 when no level has that name, so a missing name falls back to the first quality
    /// level.
    /// </summary>
    public static int SimpleIndex { get; private set; }
    public static int GoodIndex { get; private set; }
    public static int BeautifulIndex { get; private set; }
    public static int FantasticIndex { get; private set; }

    public static bool IsLargeScreen()
    {
        // With an unknown dpi the screen is treated as small.
        if (Screen.dpi > 0.0f)
        {
            // Diagonal in inches; 1920x1200 at 320 dpi gives 6 by 3.75, about 7.07, which counts
            // as large.
            float physicalScreenSize = Mathf.Sqrt(Mathf.Pow(Screen.width / Screen.dpi, 2) + Mathf.Pow(Screen.height / Screen.dpi, 2));
            if (physicalScreenSize >= 7.0f) return true;
            else return false;
        }
        return false;
    }

	protected void Start () {
        print("Device: " + SystemInfo.deviceModel + " Graphics Api: " + SystemInfo.graphicsDeviceVersion);
        for (int i = 0; i < QualitySettings.names.Length; i++) {
            if (QualitySettings.names[i] == "Simple") SimpleIndex = i;
            if (QualitySettings.names[i] == "Good") GoodIndex = i;
            if (QualitySettings.names[i] == "Beautiful") BeautifulIndex = i;
            if (QualitySettings.names[i] == "Fantastic") FantasticIndex = i;
        }
        // A saved option outside 0 to 3 leaves the current quality level unchanged.
        switch (GameManager.GetInstance().GetGraphicsQuality()) {
            case 0: SetGraphicsQuality(SimpleIndex); break;
            case 1: SetGraphicsQuality(GoodIndex); break;
            case 2: SetGraphicsQuality(BeautifulIndex); break;
            case 3: SetGraphicsQuality(FantasticIndex); break;
        }

        AudioConfiguration aconfig = AudioSettings.GetConfiguration();
        aconfig.speakerMode = AudioSettings.driverCapabilities;
        print("Audio speaker mode set to " + aconfig.speakerMode);
        AudioSettings.Reset(aconfig);
	}

    public static void SetGraphicsQuality (int quality) {
        int current = QualitySettings.GetQualityLevel();
        // Switches only when not already at that level; frame rate and antialiasing are applied
        // either way.
        if (current != quality)
            QualitySettings.SetQualityLevel(quality, true);
        if (quality == SimpleIndex) {
            print("set quality simple");
            // Simple targets 30 frames per second without antialiasing; the other named levels use
            // 60 and 2x.
            Application.targetFrameRate = 30;
            QualitySettings.antiAliasing = 0;
        } else if (quality == GoodIndex) {
            print("set quality good");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        } else if (quality == BeautifulIndex) {
            print("set quality beautiful");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        } else if (quality == FantasticIndex) {
            print("set quality fantastic");
            Application.targetFrameRate = 60;
            QualitySettings.antiAliasing = 2;
        }
    }

    IEnumerator SetFullscreen () {
        // When already fullscreen, leaves fullscreen and waits two frames before setting the
        // current resolution fullscreen again.
        if (Screen.fullScreen) {
            Screen.fullScreen = false;
            yield return null;
            yield return null;
            Resolution res = Screen.currentResolution;
            Screen.SetResolution(res.width, res.height, true);
            yield return null;
        } else {
            Resolution res = Screen.currentResolution;
            Screen.SetResolution(res.width, res.height, true);
        }
    }
}

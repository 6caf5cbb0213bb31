using UnityEngine;

/// <summary>
/// Shows its VR user interface while it is enabled.
/// </summary>
public class VRUIEnabler : MonoBehaviour
{
	public GameObject ui;

	void OnEnable()
	{
		if (ui)
			ui.SetActive(true);
	}

	void OnDisable()
	{
		if (ui)
			ui.SetActive(false);
	}
}

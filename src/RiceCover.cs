using UnityEngine;

[AddComponentMenu("Objects/RiceCover")]
//Handles the cover of the rice cooker once the Rice Cooker Button is pressed at its default state
public class RiceCover : MonoBehaviour {

    private bool initialOpen;
    private Disassemble dis;

    public float closeThreshold;

    // values set in the inspector
    public Vector3 closeRotate;
    public ButtonSwitch buttonSwitch;
    public AudioClip onSoundClip;
    public AudioClip offSoundClip;
    public Vector3 offRotate;
    public Vector3 onRotate;

    public bool isClosed = true;

    // Use this for initialization
    protected void Start ()
    {
        dis = GetComponent<Disassemble>();
	}

    public void OnLinkedTouch(bool isOn)
    {
        if (isClosed && isOn)
        {
            RiceCoverOpen();
        }
    }

	public void RiceCoverOpen()
	{
        dis.canDisassemble = true;
        dis.rotationDirection = new Vector3(1, 0, 0);
        dis.rotationAngle = 90;
        dis.rotationMandatory = true;
		transform.Rotate (onRotate);
        dis.ResetProgressTransform();
		isClosed = false;
        initialOpen = true;
		PlaySound(true);
	}
    
	public void RiceCoverClose ()
	{
        dis.canDisassemble = false;
        dis.rotationDirection = Vector3.zero;
        dis.rotationAngle = 0;
        dis.rotationMandatory = false;
		transform.Rotate(offRotate);
		isClosed = true;
		PlaySound(false);
	}

	private void PlaySound (bool isOn)
	{
		if (onSoundClip && offSoundClip)
		{
			GameObject go = new GameObject("Button sound");
			AudioSource audiosrc = go.AddComponent<AudioSource>();
			go.transform.position = transform.position;
			audiosrc.playOnAwake = false;
			audiosrc.spatialBlend = 1;
			if (isOn)
				audiosrc.clip = onSoundClip;
			else
				audiosrc.clip = offSoundClip;
			audiosrc.Play();
			Destroy(go, audiosrc.clip.length);
		}
	}

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        // disassembling here instead of starting a disassembled constraint
        if (distate == DisassembleState.Disassembled)
        {
            dis.disassembleOnExceedConstraint = true;
        }
    }

    public void OnLinkedRotation(float angle)
    {
        // if already disassembled, return
        if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
        {
            return;
        }

        if (!isClosed && !initialOpen && angle == 0)
        {
            // close the lid
            RiceCoverClose();

            // wait until the lid is closed to trigger the on off state again
            buttonSwitch.canOn = true;
            buttonSwitch.OnTouch();
            buttonSwitch.canOn = true;
        }
        else if (angle > closeThreshold)
        {
            // signal that the lid started closed
            initialOpen = false;
        }
    }
}

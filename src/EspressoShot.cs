/*
 * Runs a timed espresso shot from a clickable button. OnTouch toggles isOn and starts the
 * TurnOnOffEspresso coroutine. That coroutine starts or stops the pouring particles on the chosen
 * portafilter and plays the click sound and then the looping pump sound. It blinks the button
 * texture once per second until extractionTime ticks pass or the shot is cancelled, then stops
 * everything and plays the off sound. While a shot runs, the other buttons are disabled through
 * OnButtonEnable messages. Start must run first, because every sound depends on the pump
 * AudioSource it creates.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/EspressoShot")]
public class EspressoShot : MonoBehaviour
{
    /// <summary>
    /// Counted in whole blink cycles of one second each (0.5 s off, 0.5 s on), so 18 gives about 18
    /// seconds of pumping.
    /// </summary>
    public float extractionTime = 18f;
    public Disassemble[] portafilterTargets;
    public Disassemble[] prereqEspressos;
    public GameObject[] otherButtons;
    public Texture2D offButtons, onButtons;
    public AudioClip onSoundClip, pumpSoundClip, offSoundClip;
    /// <summary>
    /// Non-zero while a coroutine is still in its blink loop, so a second coroutine only updates
    /// the particles and then exits.
    /// </summary>
    float currentTime;
    bool canOn = true;
    public bool isOn = false;
    /// <summary>
    /// Set once a prerequisite part is found disassembled; after that the coroutine no longer
    /// re-enables the other buttons.
    /// </summary>
    bool disassembled;
    Disassemble portafilterTarget;
    AudioSource pumpAudioSrc;

    // Use this for initialization
    protected void Start()
    {
        if (pumpSoundClip)
        {
            // The pump sound lives on its own GameObject at the machine's position, so it can loop
            // separately from the short click clips.
            GameObject go = new GameObject("Pump sound");
            pumpAudioSrc = go.AddComponent<AudioSource>();
            go.transform.position = transform.position;
            pumpAudioSrc.playOnAwake = false;
            pumpAudioSrc.loop = true;
            pumpAudioSrc.clip = pumpSoundClip;
            pumpAudioSrc.rolloffMode = AudioRolloffMode.Linear;
            pumpAudioSrc.spatialBlend = 1;
        }
    }

    public void OnTouch()
    {
        if (!canOn)
            return;
        // The state is flipped before the coroutine starts so the coroutine sees it; the other
        // buttons receive !isOn and are therefore disabled while the shot is on.
        isOn = !isOn;
        StartCoroutine(TurnOnOffEspresso());
        foreach (GameObject go in otherButtons)
        {
            go.SendMessage("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnButtonEnable(bool isEnable)
    {
       	canOn = isEnable;
        GetComponent<Renderer>().materials[0].mainTexture = isEnable?onButtons:offButtons;
    }

    /// <summary>
    /// Only the Disassembled state counts. If any part in prereqEspressos reports disassembled, the
    /// shot is forced off and the button is locked with the off texture. The coroutine is started
    /// either way, so the particles are refreshed.
    /// </summary>
    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate == DisassembleState.Disassembled)
        {
            foreach (Disassemble other in prereqEspressos)
            {
                if (other.GetDisassembled())
                {
                    isOn = false;
                    canOn = false;
                    disassembled = true;
                    currentTime = 0;
                    GetComponent<Renderer>().materials[0].mainTexture = offButtons;
                    break;
                }
            }
            StartCoroutine(TurnOnOffEspresso());
        }
    }

    IEnumerator TurnOnOffEspresso()
    {
        ParticleSystem[] emitters;
        foreach(Disassemble target in portafilterTargets)
        {
            emitters = target.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem p in emitters)
            {
                p.Stop();
            }
            // Picks the portafilter to pour from: it stops at the first entry whose successor is
            // disassembled, or else ends on the last entry. Example with three targets where only
            // the second is disassembled: i = 0 is chosen and the loop breaks.
            for (int i = 0; i < portafilterTargets.Length; i++)
            {
                portafilterTarget = portafilterTargets[i];
                if (i < portafilterTargets.Length - 1 && portafilterTargets[i + 1].GetDisassembled())
                    break;
            }
        }

        emitters = portafilterTarget.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in emitters)
        {
            if (isOn)
                p.Play();
            else
                p.Stop();
        }

        // A shot already in progress keeps its own loop running, so this call only needed to
        // update the particles.
        if (currentTime > 0)
            yield break;

        if (isOn && onSoundClip && pumpAudioSrc)
        {
            GameObject go2 = new GameObject("Button On sound");
            AudioSource asrc = go2.AddComponent<AudioSource>();
            go2.transform.position = transform.position;
            asrc.playOnAwake = false;
            asrc.clip = onSoundClip;
            asrc.rolloffMode = AudioRolloffMode.Linear;
            asrc.spatialBlend = 1;
            asrc.Play();
            // The pump starts a quarter second after the click sound, and the click object is
            // destroyed once its clip has finished.
            yield return new WaitForSeconds(0.25f);
            pumpAudioSrc.Play();
            Destroy(go2, asrc.clip.length);
        }
        // Each pass blinks the button off and then on and adds one to currentTime. The loop ends
        // early when isOn is toggled off or when canOn is cleared by another button or by a
        // disassembly.
        while (currentTime < extractionTime && isOn && canOn)
        {
            print("espresso shot: "+currentTime);
            GetComponent<Renderer>().materials[0].mainTexture = offButtons;
            yield return new WaitForSeconds(0.5f);
            GetComponent<Renderer>().materials[0].mainTexture = onButtons;
            yield return new WaitForSeconds(0.5f);
            currentTime += 1;
        }
        // Reset so the next touch starts a fresh shot and a later coroutine does not take the
        // early exit.
        currentTime = 0;
        isOn = false;
        emitters = portafilterTarget.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in emitters)
        {
            p.Stop();
        }

        if (!isOn && offSoundClip && pumpAudioSrc)
        {
            pumpAudioSrc.Pause();
            GameObject go2 = new GameObject("Button Off sound");
            AudioSource asrc = go2.AddComponent<AudioSource>();
            go2.transform.position = transform.position;
            asrc.playOnAwake = false;
            asrc.rolloffMode = AudioRolloffMode.Linear;
            asrc.spatialBlend = 1;
            asrc.clip = offSoundClip;
            asrc.Play();
            Destroy(go2, asrc.clip.length);
        }
        // After a disassembly the other buttons are left as they are.
        if(!disassembled)
        {
            foreach (GameObject go in otherButtons)
            {
                go.SendMessage("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

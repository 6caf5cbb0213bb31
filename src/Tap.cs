/*
 * Drives a tap's water particles and sounds from linked part events. Turning the handle past
 * onAngle opens the main output. Lifting the stopper routes water to a drain output. Water left in
 * the sink keeps that drain running. Disassembly of any prereqHose locks the tap off. Every event
 * updates isOn, stopperOn or sinkHasWater and then starts the TurnOnOffWater coroutine, which
 * rebuilds every output from those flags. Whenever isOn changes, the optional Sink is told through
 * OnTapOnOff.
 */
using UnityEngine;

[AddComponentMenu("Objects/Tap")]
public class Tap : MonoBehaviour {
    public float onAngle = 5; //angle threshold after which water turns on
    public Disassemble[] pipeTargets; //the water outputs from this tap
    public AudioClip tapSoundClip; //ideally looped clip of water running
    public AudioClip drainSoundClip; //ideally clip of water draining
    public Disassemble[] prereqHose; //if any one is disassembled, the tap cannot be turned on
    public Sink sink; //kitchensink drain
    private AudioSource tapAudioSrc; //track the AudioSource Component we're using to play the tapping
    private AudioSource drainAudioSrc;
    private bool isOn; //water switch
    private bool sinkHasWater;
    private Disassemble drainTarget; //water will be directed here when off, if it exists
    private bool canOn = true;
    private bool stopperOn = true; //sink stopper mechanism

    /// <summary>
    /// Each AudioSource lives on its own new GameObject placed at the tap, looping, fully 3D and
    /// with linear rolloff. It is built only when its clip is assigned; otherwise the field stays
    /// null and the coroutine skips that sound.
    /// </summary>
    protected void Start() {
        //Sound code
        GameObject soundObj;
        if (tapSoundClip) {
            soundObj = new GameObject("Tap sound");
            tapAudioSrc = soundObj.AddComponent<AudioSource>();
            soundObj.transform.position = transform.position;
            tapAudioSrc.playOnAwake = false;
            tapAudioSrc.loop = true;
            tapAudioSrc.clip = tapSoundClip;
            tapAudioSrc.rolloffMode = AudioRolloffMode.Linear;
            tapAudioSrc.spatialBlend = 1.0f;
        }
        if (drainSoundClip) {
            soundObj = new GameObject("Drain sound");
            drainAudioSrc = soundObj.AddComponent<AudioSource>();
            soundObj.transform.position = transform.position;
            drainAudioSrc.playOnAwake = false;
            drainAudioSrc.loop = true;
            drainAudioSrc.clip = drainSoundClip;
            drainAudioSrc.rolloffMode = AudioRolloffMode.Linear;
            drainAudioSrc.spatialBlend = 1.0f;
        }
    }

    /// <summary>
    /// The first disassembled hose forces the water off and sets canOn, which makes
    /// OnLinkedRotation ignore the handle. The coroutine runs even when no hose is disassembled, so
    /// any linked disassembly also re-evaluates which drain target receives water.
    /// </summary>
    public void OnLinkedDisassemble() {
        //if prereqHose is disassembled, turn water off, and disallow water on again until prereqHose is re-assembled
        foreach (Disassemble dis in prereqHose) {
            if (dis.GetDisassembled()) {
                isOn = false;
                canOn = false;

                if (sink) { sink.OnTapOnOff(isOn); }

                break;
            }
        }

        StartCoroutine(TurnOnOffWater());
    }

    /// <summary>
    /// Only the size of the angle is compared, so either turning direction works. With onAngle 5,
    /// an angle of -7 turns the tap on and 3 turns it off. State changes only when the threshold is
    /// crossed, so the coroutine and the sink call are not repeated every frame.
    /// </summary>
    public void OnLinkedRotation(float angle) {
        if (!canOn) { return; }

        if (Mathf.Abs(angle) > onAngle) {
            if (!isOn) {
                isOn = true;
                StartCoroutine(TurnOnOffWater());

                if (sink) { sink.OnTapOnOff(isOn); }
            }
        } else {
            if (isOn) {
                isOn = false;
                StartCoroutine(TurnOnOffWater());

                if (sink) { sink.OnTapOnOff(isOn); }
            }
        }
    }

    /// <summary>
    /// Any distance above 0.01 counts as the stopper lifted. Only the transitions in either
    /// direction restart the coroutine.
    /// </summary>
    public void OnLinkedMovement(float distance) {
        //the sink stopper mechanism sends distance to control the stopper
        if (distance > 0.01) {
            if (stopperOn) {
                stopperOn = false;
                StartCoroutine(TurnOnOffWater());
            }
        } else {
            if (!stopperOn) {
                stopperOn = true;
                StartCoroutine(TurnOnOffWater());
            }
        }
    }

    /// <summary>
    /// Keeps the drain output flowing after the tap closes, for as long as water remains.
    /// </summary>
    public void OnSinkEmpty(bool isEmpty) {
        sinkHasWater = !isEmpty;
        StartCoroutine(TurnOnOffWater());
    }

    public bool IsOn() { return isOn; }

    /// <summary>
    /// Stops every emitter under every pipe target, then, if the stopper is lifted, lights one
    /// drain target, then sets the main output pipeTargets[0] from isOn. Legacy ParticleEmitter and
    /// ParticleSystem components are handled alike.
    /// </summary>
    private System.Collections.IEnumerator TurnOnOffWater() {
        bool waterDraining = false;

        //first turn off everything
        foreach(Disassemble target in pipeTargets) {
            ParticleEmitter[] emitters = target.GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter emitter in emitters) {
                emitter.emit = false;
            }
            ParticleSystem[] particleSystems = target.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem emitter in particleSystems) {
                emitter.Stop();
            }
        }

        //if stopper is on, or there is no drain target, skip this and just make all the water go through pipeTargets[0]
        if (!stopperOn && pipeTargets.Length > 1) {
            //next turn on drainTarget to run when water is off, but not if drain is disassembled
            //finds the first target that is not disassembled but the next one is
            for (int i = 1; i < pipeTargets.Length; i++) {
                // drainTarget ends on the first target whose successor is disassembled, or on the
                // last target if none is. With [main, A, B, C] and C disassembled, it stops at B;
                // with nothing disassembled it ends at C. Index 0 is never picked, and the loop
                // assigns nothing unless there are at least two targets.
                drainTarget = pipeTargets[i];
                if (i < pipeTargets.Length - 1 && pipeTargets[i + 1].GetDisassembled()) {
                    break;
                }
            }

            // The drain runs while the tap is on or the sink still holds water.
            waterDraining = isOn || sinkHasWater;
            ParticleEmitter[] emitters = drainTarget.GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter emitter in emitters) {
                emitter.emit = waterDraining;
            }
            ParticleSystem[] particleSystems = drainTarget.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem emitter in particleSystems) {
                if (waterDraining) {
                    emitter.Play();
                } else {
                    emitter.Stop();
                }
            }
        }

        //finally, turn on pipeTargets[0], which is the main water output pipe
        if (pipeTargets.Length > 0) {
            // The main output follows isOn only; the stopper never affects it.
            ParticleEmitter[] emitters = pipeTargets[0].GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter emitter in emitters) {
                emitter.emit = isOn;
            }
            ParticleSystem[] particleSystems = pipeTargets[0].GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem emitter in particleSystems) {
                if (isOn) {
                    emitter.Play();
                } else {
                    emitter.Stop();
                }
            }
        }

        //Turn water sound off and on
        if (tapAudioSrc) {
            // The waits run one after the other, so the drain sound changes 0.5 s after the call
            // when both sources exist. isOn is read after its wait and reflects the latest state,
            // whereas waterDraining was fixed before the waits began.
            yield return new WaitForSeconds(0.25f);
            if (isOn) {
                tapAudioSrc.Play();
            } else {
                tapAudioSrc.Pause();
            }
        }
        if (drainAudioSrc) {
            yield return new WaitForSeconds(0.25f);
            if (waterDraining) {
                drainAudioSrc.Play();
            } else {
                drainAudioSrc.Pause();
            }
        }
    }
}

/*
 * Couples a toilet's handle, cistern and fill valve. Turning the handle past 40° flushes when the
 * cistern Sink is over 80% full, or plays the empty-flush sound otherwise. The handle must come
 * back under 20° before it can flush again. Each FixedUpdate feeds the cistern volume to the float
 * arm and the Tap, runs the overflow particles and the drain sound while the cistern is full and
 * the tap is on, and shortens the inlet particles as the cistern fills. Break and disassembly
 * handlers reroute the flush particles, remove the bowl water or start a flush directly.
 */
using UnityEngine;

[AddComponentMenu("Objects/Toilet")]
public class Toilet : MonoBehaviour {
    public GameObject toiletBowlWater;
    public GameObject toiletBowlFlush; //the object to send flushing messages to--either cisternFlush or toiletBowlRim, depenging on whether latter is broken
    public GameObject cisternFlush;
    public GameObject toiletBowlRipple; //in case of toilet bowl break, disable ripple
    public AudioClip flushSound;
    public AudioClip emptyFlushSound; //plays when attempting to flush empty toilet
    public Sink cistern;
    public Tap tap;
    public GameObject floatArm;
    public GameObject floatBall;
    public GameObject overflowValve, inletValve; //used for particle systems
    private bool toiletAchievement;
    public Collider toiletBowlTrigger;
    public GameObject toiletPaper;
    public AudioClip drainSoundClip;
    private AudioSource drainAudioSrc; //track the AudioSource Component we're using to play water draining

    private bool isFlushing;
    private float handleAngle;
    private bool isHookDisassembled;

    private void Start() {
        if (drainSoundClip) {
            GameObject soundObj = new GameObject("Drain sound");
            drainAudioSrc = soundObj.AddComponent<AudioSource>();
            soundObj.transform.position = transform.position;
            drainAudioSrc.playOnAwake = false;
            drainAudioSrc.loop = true;
            drainAudioSrc.clip = drainSoundClip;
            drainAudioSrc.rolloffMode = AudioRolloffMode.Linear;
            drainAudioSrc.spatialBlend = 1.0f;
        }
    }

    public void OnHandleTurn(float angle) {
        handleAngle = angle;
        // The angle is stored before this check, so a disassembled hook still updates handleAngle
        // but never flushes.
        if (isHookDisassembled) { return; }

        if (!isFlushing && angle > 40) {
            // With maxVolume 10, a flush needs a volume above 8.
            if (cistern.volume > 0.8f * cistern.maxVolume) {
                StartFlushing();
            } else if (emptyFlushSound) {
                isFlushing = true; //allow stopflushing to be called
                GameObject soundObj = new GameObject("Flush sound");
                soundObj.AddComponent<AudioSource>();
                AudioSource audioSrc = soundObj.GetComponent<AudioSource>();
                soundObj.transform.position = transform.position;
                audioSrc.playOnAwake = false;
                audioSrc.clip = emptyFlushSound;
                audioSrc.rolloffMode = AudioRolloffMode.Linear;
                audioSrc.spatialBlend = 1.0f;
                audioSrc.Play();
                Destroy(soundObj, emptyFlushSound.length);
            }
        }

        // The gap between 20° and 40° keeps one turn of the handle from starting several flushes.
        if (isFlushing && angle < 20) {
            isFlushing = false;
        }
    }

    private void FixedUpdate() {
        if (!cistern) { return; }
        float cisternheight = cistern.volume;
        // While the float ball is attached, the tap gets maxVolume minus volume as its rotation
        // angle. With maxVolume 10 and the tap's onAngle 5, a volume of 4 gives 6 and opens the
        // tap, while a volume of 6 gives 4 and closes it. Once the float ball is removed, the tap
        // keeps whatever state it last had.
        if (floatBall.GetComponent<Disassemble>().GetDisassembleState() == DisassembleState.Assembled) {
            floatArm.SendMessage("OnLinkedMovement", cisternheight, SendMessageOptions.DontRequireReceiver);
            tap.SendMessage("OnLinkedRotation", cistern.maxVolume - cisternheight, SendMessageOptions.DontRequireReceiver);
        }

        if (tap.IsOn() && cistern.volume >= cistern.maxVolume) {
            ParticleSystem[] emitters = overflowValve.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem emitter in emitters) {
                emitter.Play();
            }
            if (drainAudioSrc && !drainAudioSrc.isPlaying) {
                drainAudioSrc.Play();
            }
        } else {
            ParticleSystem[] emitters = overflowValve.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem emitter in emitters) {
                emitter.Stop();
            }
            if (drainAudioSrc && drainAudioSrc.isPlaying) {
                drainAudioSrc.Pause();
            }
        }

        ParticleSystem[] inlets = inletValve.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem emitter in inlets) {
            // Lifetime falls from 0.6 when the cistern is empty to 0.3 when it is full; half full
            // gives 0.45.
            emitter.startLifetime = 0.6f - 0.3f * cisternheight / cistern.maxVolume;
        }
    }

    public void OnToiletBowlBreak() {
        if (toiletBowlWater) { Destroy(toiletBowlWater); }
    }

    public void OnToiletRimBreak() {
        if (toiletBowlWater) { Destroy(toiletBowlWater); }
        // After the rim breaks, flush particles come from the cistern instead.
        toiletBowlFlush = cisternFlush;
    }

    public void OnCisternDisassemble() {
        toiletBowlFlush = cisternFlush;
    }

    public void OnSiphonDisassemble() {
        // A siphon removed from an unbroken cistern starts a flush directly, without any handle
        // turn.
        if (!cistern.GetComponent<Breakable>().IsBroken()) { StartFlushing(); }
    }

    public void OnHookDisassemble() {
        isHookDisassembled = true;
    }

    /// <summary>
    /// Sends 1 to the cistern's OnLinkedMovement. StopFlushing, which sends 0, is scheduled only
    /// when flushSound is set. isFlushing itself is cleared by the handle, not by StopFlushing.
    /// </summary>
    private void StartFlushing() {
        isFlushing = true;
        cistern.OnLinkedMovement(1.0f);

        if (flushSound) {
            GameObject soundObj = new GameObject("Flush sound");
            soundObj.AddComponent<AudioSource>();
            AudioSource audioSrc = soundObj.GetComponent<AudioSource>();
            soundObj.transform.position = transform.position;
            audioSrc.playOnAwake = false;
            audioSrc.clip = flushSound;
            audioSrc.rolloffMode = AudioRolloffMode.Linear;
            audioSrc.spatialBlend = 1.0f;
            audioSrc.Play();
            Destroy(soundObj, flushSound.length);
            Invoke("StopFlushing", flushSound.length);
        }

        // Whichever object toiletBowlFlush currently holds must carry a ParticleSystem.
        ParticleSystem toiletEmitter = toiletBowlFlush.GetComponent<ParticleSystem>();
        toiletEmitter.Play();

        // Both break handlers destroy toiletBowlWater, so after a break neither the flush
        // animation nor the ripple plays.
        if (toiletBowlWater) {
            Animator animator = toiletBowlWater.GetComponent<Animator>();
            animator.SetTrigger("Flush");
            toiletEmitter = toiletBowlRipple.GetComponent<ParticleSystem>();
            toiletEmitter.Play();
        }

        if (!toiletAchievement) {
            //toilet paper must be flushed down
            if (toiletBowlTrigger.bounds.Contains(toiletPaper.transform.position)) {
                AchievementManager.Instance.UnlockAchievement("TOILET");
                toiletAchievement = true;
            }
        }
    }

    private void StopFlushing() {
        cistern.OnLinkedMovement(0.0f);
    }
}

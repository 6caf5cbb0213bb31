/*
 * Sinks a ship after a linked part is disassembled. OnLinkedDisassemble schedules TitanicStop 15 s
 * later, which halts the Boat rocking, starts the ship's own AudioSource and sets sinkingStage to
 * 1. FixedUpdate then runs the stages in order. Stage 1 tilts the hull, and past limitBeforeFloat
 * it tilts at the stern rate and also rises; once limitBeforeSink is exceeded, the break effects
 * fire. Stage 2 lowers and counter-rotates the hull until it passes translationSinkLimit.y, then
 * plays the collide sound and stops the ship audio. Stage 3 moves nothing.
 */
using UnityEngine;

[AddComponentMenu("Objects/Titanic")]
public class Titanic : MonoBehaviour {
    /// <summary>
    /// 0 means waiting for disassembly; only the values 1 and 2 are acted on in FixedUpdate.
    /// </summary>
    public int sinkingStage = 0;
    public Vector3 rotationSinkRate;
    public Vector3 inverseRotationSinkRate;
    public Vector3 limitBeforeSink;
    public Vector3 translationSinkRate;
    public Vector3 translationSinkLimit;
    public AudioClip[] breakSounds; //audio clip played when the back breaks
    public ParticleSystem[] breakEmitters; //emitter enabled when the back breaks
    public GameObject[] breakDisassembles; //disassemble messages sent when the back breaks
    public AudioClip collideSound; //clip played when titanic sets on the bottom
    public GameObject titanicStern; //the back half of the Titanic, receives the disassemble messages
    public Vector3 limitBeforeFloat;
    public Vector3 translationFloatRate;
    public Vector3 rotationSinkRateStern;
    public Boat titanicController; //stops titanic boat rocking motions once sinkingStage == 1
    public WaterFog waterFog; //needed to update underwater status

    protected void FixedUpdate() {
        if (sinkingStage > 0) {
            switch (sinkingStage) {
                case 1:
                    // Projects the euler angles onto the limit's direction and compares that with
                    // the limit's length. With limitBeforeFloat (0,0,20), this branch applies once
                    // the z angle exceeds 20. Unity reports euler angles in the 0–360 range, so a
                    // tilt of -10° reads as 350.
                    if (Vector3.Dot(transform.localEulerAngles, limitBeforeFloat.normalized) > limitBeforeFloat.magnitude) {
                        transform.localEulerAngles += rotationSinkRateStern * Time.deltaTime;
                        transform.position += translationFloatRate * Time.deltaTime;
                    } else {
                        transform.localEulerAngles += rotationSinkRate * Time.deltaTime;
                    }

                    if (Vector3.Dot(transform.localEulerAngles, limitBeforeSink.normalized) > limitBeforeSink.magnitude) {
                        // Each break clip plays from a throwaway GameObject that is destroyed
                        // after the clip's length.
                        foreach (AudioClip breakSound in breakSounds) {
                            GameObject soundObj = new GameObject("Break sound");
                            soundObj.AddComponent<AudioSource>();
                            AudioSource audioSrc = soundObj.GetComponent<AudioSource>();
                            soundObj.transform.position = transform.position;
                            audioSrc.playOnAwake = false;
                            audioSrc.clip = breakSound;
                            audioSrc.rolloffMode = AudioRolloffMode.Linear;
                            audioSrc.spatialBlend = 1.0f;
                            audioSrc.Play();
                            Destroy(soundObj, audioSrc.clip.length);
                        }

                        foreach (ParticleSystem breakEmitter in breakEmitters) {
                            breakEmitter.gameObject.SetActive(true);
                            breakEmitter.Play();
                        }

                        //the disassemble message is sent twice
                        foreach (GameObject breakDisassemble in breakDisassembles) {
                            breakDisassemble.SendMessage("OnDisassemble", null, SendMessageOptions.DontRequireReceiver);
                            breakDisassemble.SendMessage("OnDisassemble", null, SendMessageOptions.DontRequireReceiver);
                        }

                        // Leaving stage 1 straight away ensures the break sounds, particles and
                        // messages fire only once.
                        sinkingStage++;
                    }
                    break;
                case 2:
                    transform.position += translationSinkRate * Time.deltaTime;
                    transform.localEulerAngles += inverseRotationSinkRate * Time.deltaTime;

                    // Only the y component of translationSinkLimit is used.
                    if (transform.position.y < translationSinkLimit.y) {
                        if (collideSound) {
                            GameObject soundObj = new GameObject("Collide sound");
                            soundObj.AddComponent<AudioSource>();
                            AudioSource audioSrc = soundObj.GetComponent<AudioSource>();
                            soundObj.transform.position = transform.position;
                            audioSrc.playOnAwake = false;
                            audioSrc.clip = collideSound;
                            audioSrc.rolloffMode = AudioRolloffMode.Linear;
                            audioSrc.spatialBlend = 1.0f;
                            audioSrc.Play();
                            Destroy(soundObj, audioSrc.clip.length);
                        }

                        // Stops the looping ship sound that TitanicStop started.
                        if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
                            GetComponent<AudioSource>().Stop();
                        }

                        sinkingStage++;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Only a Disassembled state while still in stage 0 schedules the sinking. Every state,
    /// including later ones, is passed on to titanicStern.
    /// </summary>
    public void OnLinkedDisassemble(DisassembleState distate) {
        if (sinkingStage == 0 && distate == DisassembleState.Disassembled) {
            //start sinking after a delay
            Invoke("TitanicStop", 15);

            if (waterFog) { waterFog.ClearSubColliders(); }
        }

        if (titanicStern) {
            titanicStern.SendMessage("OnLinkedDisassemble", distate, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void TitanicStop() {
        titanicController.Stop();
        sinkingStage = 1;
        if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying) {
            GetComponent<AudioSource>().Play();
        }
    }
}

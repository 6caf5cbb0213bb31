using UnityEngine;

[AddComponentMenu("Objects/ProjectilLauncher")]
// Handles the bomb prefab and when the user clicks on bomb button in bomb workbench
public class ProjectileLauncher : MonoBehaviour
{
    // Preexisting Variables in Inspector
    
    public GameObject projectilePrefab;	// The prefab for the bomb.
    public GameObject projectileDummy;	// The dummy bomb that can be toggled off at bomb launch; Might be necessary for show
    public ParticleSystem[] launchBlast;	// Particles to show the launch blast.
    public GameObject[] launchListeners = new GameObject[0];	// Array containing listeners which will be messaged about launch progress.
    public AudioClip launchSound;	// The sound to be played at launch.
    public bool canOn = true;	// Whether launching is currently possible or not.
    public int repeatCount;	// How many more times to repeat the launch.
    public float repeatDelay;	// Time delay between repeated launches in seconds.


    // Preexisitng Variables Within Script
    private int repeat;	// Launch is repeating.
    private GameObject projectile;	// The firing bomb.


    void Start()
    {
    }

    void Update()
    {
    }

    //Is activated when an assemble is done in the bomb workbench
    public void OnBomb()
    {
        if (!canOn)
        {
            return;
        }

        //Creates the projectile at the prefab's position and launches it
        projectile = Instantiate(projectilePrefab, projectilePrefab.transform.position, projectilePrefab.transform.rotation);
        projectile.transform.localScale = projectilePrefab.transform.lossyScale;
        projectile.SetActive(true);
        projectile.SendMessage("OnLaunch");

        //Hides the dummy projectile
        if (projectileDummy)
        {
            projectileDummy.SetActive(false);
        }
        //Plays the audio
        if (launchSound)
        {
            AudioSource audiosrc = GetComponent<AudioSource>();
            audiosrc.PlayOneShot(launchSound);
        }

        //Starts the launch blast on the first launch
        if (repeat == 0)
        {
            foreach (ParticleSystem ps in launchBlast)
            {
                ps.Play();
            }
            foreach (GameObject go in launchListeners)
            {
                go.SendMessage("OnLaunchBegin", SendMessageOptions.DontRequireReceiver);
            }
        }
        if (repeat == repeatCount)
        {
            repeat = 0;
            foreach (GameObject go in launchListeners)
            {
                go.SendMessage("OnLaunchComplete", SendMessageOptions.DontRequireReceiver);
            }
            if (repeatCount != 0)
            {
                foreach (ParticleSystem ps in launchBlast)
                {
                    ps.Stop();
                }
            }
        }
        else
        {
            repeat++;
            Invoke("OnBomb", repeatDelay);
        }
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (distate != DisassembleState.Assembled)
        {
            canOn = false;
        }
    }
}

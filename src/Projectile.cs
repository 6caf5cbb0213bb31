using UnityEngine;

[AddComponentMenu("Objects/Projectile")]
//Sets the velocity projectile after the Bomb button reacts
public class Projectile : MonoBehaviour
{

    public Vector3 thrust;	// The amount of force to be applied to the bomb after it has been launched; in Newtons; equal to thrust * Time.fixedDeltaTime; in N, thrust in N/Time.fixedDeltaTime.
    public Vector3 velocity;	// The velocity of the bomb after launch.
    public Vector3 randomVelocity;	// The amount of random velocity to be added to the bomb after launch; in each direction; positive only.
    public Vector3 randomForce;
    // The amount of random velocity to be added to the bomb after launch; in each direction; positive only.
    public Vector3 spin;	// The amount of torque to be applied the bomb after it has been launched; in Newtons; equal to thrust * Time.fixedDeltaTime; in N, spin in N/Time.fixedDeltaTime
    public Vector3 randomSpin;	// The amount of random spin torque to be added to the bomb after launch; in each direction; positive only

    public ParticleSystem[] smokeEmitters;	// The smoke emitters to be shut off upon launch.

    public float armTime; // After how many seconds after launch the bomb will arm; i.e. set the collider trigger to false; in seconds, after launch.

    public float dieTime = 5; // After how many seconds the bomb should be destroyed after launch; in seconds, after launch.

    private bool isLaunched;
    private float launchTime;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnCollisionEnter(Collision collision)
    {
        if (isLaunched && !collision.collider.isTrigger)
        {
            SendMessage("OnBomb", SendMessageOptions.DontRequireReceiver);

            foreach (ParticleSystem ps in smokeEmitters)
            {
                ps.Stop();
                ps.gameObject.transform.parent = null;
                Destroy(ps.gameObject, 5);
            }
        }
    }

    public void OnLaunch()
    {
        isLaunched = true;
        launchTime = Time.time;
        Vector3 launchVelocity = velocity;
        if (randomVelocity != Vector3.zero)
        {
            launchVelocity += new Vector3(Random.Range(-randomVelocity.x, randomVelocity.x), Random.Range(-randomVelocity.y, randomVelocity.y), Random.Range(-randomVelocity.z, randomVelocity.z));
        }
        GetComponent<Rigidbody>().velocity = transform.TransformDirection(launchVelocity);

        if (!GetComponent<ConstantForce>())
        {
            gameObject.AddComponent<ConstantForce>();
        }
        GetComponent<ConstantForce>().relativeForce = thrust;

        if (randomForce != Vector3.zero)
        {
            GetComponent<ConstantForce>().relativeForce += new Vector3(Random.Range(-randomForce.x, randomForce.x), Random.Range(-randomForce.y, randomForce.y), Random.Range(-randomForce.z, randomForce.z));
        }

        GetComponent<ConstantForce>().relativeTorque = spin;

        if (randomSpin != Vector3.zero)
        {
            GetComponent<ConstantForce>().relativeTorque += new Vector3(Random.Range(-randomSpin.x, randomSpin.x), Random.Range(-randomSpin.y, randomSpin.y), Random.Range(-randomSpin.z, randomSpin.z));
        }

        Disarm();
        Invoke("Arm", armTime);
        Destroy(gameObject, dieTime);
    }

    private void Arm()
    {
        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            col.isTrigger = false;
        }
    }

    private void Disarm()
    {
        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            col.isTrigger = true;
        }
    }
}

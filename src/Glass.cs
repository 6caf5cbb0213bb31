/*
 * Breaks a piece of glass once. A collision faster than hitthreshold, or an explosion, sets broken
 * and detaches every child particle emitter into world space before starting it, so the shards
 * play where the glass was. HideGlass and DestroyGlass act on the separate glass object, either
 * hiding its meshes or removing it.
 */
using UnityEngine;

[AddComponentMenu("Objects/Glass")]
public class Glass : MonoBehaviour
{
    public GameObject glass;
    public bool broken;
    /// <summary>
    /// Compared against the collision's relative speed, in units per second.
    /// </summary>
    public float hitthreshold = 1f;

    public void OnExplode()
    {
        if(broken == false)
        {
            // 1000 is far above the default threshold of 1, so an explosion breaks unbroken glass
            // and plays the collision sound at full strength.
            DoCollision(1000f);
            CollisionSound sound = GetComponent<CollisionSound>();
            if(sound)
            {
                sound.PerformCollision(gameObject, 1000f);
            }
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        DoCollision(collision.relativeVelocity.magnitude);
    }

    protected void DoCollision(float hitmag)
    {
        if(broken == false)
        {
            if(hitmag > hitthreshold)
            {
                Break(false);
            }
        }
    }

    public void HideGlass()
    {
        if(glass)
        {
            // Particle renderers are skipped, so shard effects stay visible while the solid glass
            // disappears.
            Renderer[] renderers = glass.GetComponentsInChildren<Renderer>();
            foreach(Renderer renderer in renderers)
            {
                if(renderer is ParticleRenderer)
                    continue;
                if(renderer.gameObject.GetComponent<ParticleSystem>())
                    continue;
                renderer.enabled = false;
            }
        }
    }

    public void DestroyGlass()
    {
        if(glass)
        {
            // The field is cleared after destroying, so repeated calls do nothing.
            glass.transform.parent = null;
            Destroy(glass);
            glass = null;
        }
    }

    void Break(bool noCollide)
    {
        ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
        broken = true;
        foreach(ParticleEmitter em in emitters)
        {
            // When noCollide is set, particle collision is removed so fragments pass through
            // geometry; this class only calls Break with false.
            if(noCollide)
            {
                Component particleCollider = em.GetComponent("WorldParticleCollider");
                if(particleCollider)
                {
                    Destroy(particleCollider);
                }
            }
            // Detaching lets the particles keep emitting in place even if this object moves or is
            // destroyed.
            em.transform.parent = null;
            em.emit = true;
        }
        ParticleSystem[] sysEmitters = GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem em in sysEmitters)
        {
            if(noCollide)
            {
                ParticleSystem.CollisionModule pc = em.collision;
                pc.enabled = false;
            }
            em.transform.parent = null;
            em.Play();

        }
    }
}

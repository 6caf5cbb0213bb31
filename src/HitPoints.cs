/*
 * Subtracts each bomb's power from hitPoints. On reaching zero it re-sends OnExplode to the
 * object's components, and this handler then returns early.
 */
using UnityEngine;

[AddComponentMenu("Objects/HitPoints")]
public class HitPoints : MonoBehaviour
{
    public float hitPoints = 1f;

    public void OnExplode(Bomb bomb)
    {
        if(hitPoints == 0f)
            return;
        hitPoints -= bomb.power;
        if(hitPoints <= 0f)
        {
            hitPoints = 0f;
            SendMessage("OnExplode", bomb, SendMessageOptions.DontRequireReceiver);
        }
    }
}

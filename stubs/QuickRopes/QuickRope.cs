// Stand-in of the QuickRopes plug-in (PrinoDex): a rope, written from the game's calls only.
using UnityEngine;

namespace PrinoDex.QuickRopes
{
    public class QuickRope : MonoBehaviour
    {
        public bool usePhysics;
    }
}

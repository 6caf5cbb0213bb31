// Stand-in of the QuickRopes plug-in (PrinoDex): a rope's renderer, written from the game's calls only. It is
// in PrinoDex.Utilities because the game's scripts that use it import only that namespace.
using UnityEngine;

namespace PrinoDex.Utilities
{
    public class RopeRenderer : MonoBehaviour
    {
        // The Renderer on this object.
        public Renderer Renderer
        {
            get { return GetComponent<Renderer>(); }
        }
    }
}

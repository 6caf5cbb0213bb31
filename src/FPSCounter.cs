/*
 * Declares an empty MonoBehaviour, so attaching it does nothing.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {

}

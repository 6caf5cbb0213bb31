/*
 * Each frame sends var1 to every listener's OnLinkedAnimate; listeners without that handler are
 * ignored.
 */
using UnityEngine;

public class LinkedAnimator : MonoBehaviour {
    public GameObject[] listeners = new GameObject[0];
    public float var1;

    void Update () {
        foreach (GameObject o in listeners) {
            if (o != null)
                o.SendMessage("OnLinkedAnimate", var1, SendMessageOptions.DontRequireReceiver);
        }
    }
}

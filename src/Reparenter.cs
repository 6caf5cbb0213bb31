using UnityEngine;
using System.Collections.Generic;

public class Reparenter : MonoBehaviour
{
    public GameObject[] attachedObjects;
    public int state = 4;
    public bool disassembleOnDetach = true;

    Disassemble dis;

    protected void Start()
    {
        dis = GetComponent<Disassemble>();
    }

    public void OnLinkedDisassemble(DisassembleState distate)
    {
        if (dis && dis.isExploded)
            return;

        print(this + " reparenter recv");
        if (distate == DisassembleState.Disassembled)
        {
            --state;
            if (state == 0)
            {
                Detach();
            }
        }
    }

    void AddAttached(GameObject gm)
    {
        GameObject[] newAttached = new GameObject[attachedObjects.Length + 0x1];
        System.Array.Copy(attachedObjects, newAttached, attachedObjects.Length);
        newAttached[newAttached.Length - 0x1] = gm;
        attachedObjects = newAttached;
    }

    void Detach()
    {
        List<Transform> transformToReparent = new List<Transform>();
        bool attached;

        if (transform.parent)
        {
            foreach (Transform tt in transform)
            {
                attached = false;
                foreach (GameObject attachGm in attachedObjects)
                {
                    if (attachGm == tt.gameObject)
                    {
                        attached = true;
                        break;
                    }
                }

                if (tt.gameObject.layer == LayerMask.NameToLayer("Shadow"))
                    attached = true;

                if (!attached)
                {
                    transformToReparent.Add(tt);
                }
            }

            foreach (Transform tt in transformToReparent)
            {
                print("reparent " + tt + " to " + transform.parent);
                tt.parent = transform.parent;

                if (tt.GetComponent<Disassemble>())
                {
                    tt.GetComponent<Disassemble>().ResetProgressTransform();
                }

                Reparenter reparent = transform.parent.GetComponent<Reparenter>();
                if (reparent)
                {
                    reparent.AddAttached(tt.gameObject);
                }
            }
        }

        if (dis && disassembleOnDetach)
        {
            dis.OnDisassemble();
            dis.SetConvex();
            dis.OnDisassemble();
        }

        gameObject.SendMessage("OnDetach", null, SendMessageOptions.DontRequireReceiver);
    }
}

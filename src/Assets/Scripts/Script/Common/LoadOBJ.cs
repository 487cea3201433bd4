/*
 * Spawns a prefab from Resources at Start, names it, copies OBJNode's local scale onto it and then
 * parents it under OBJNode.
 */
using UnityEngine;

public class LoadOBJ : MonoBehaviour
{
    public Transform OBJNode;

    void Start()
    {
        GameObject RealOBJ = (GameObject)Instantiate(Resources.Load("OBJ/AB1_Com_Uplink"));
        RealOBJ.name = "AB1_Com_Uplink";
        RealOBJ.transform.localScale = OBJNode.transform.localScale;
        RealOBJ.transform.parent = OBJNode;
    }

    void Update()
    {
    }
	
}

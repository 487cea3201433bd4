using UnityEngine;

public class Depliage_Bouton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnClick()
    {
        // Takes the first UISprite on this object or its children, and never reverts it.
        GetComponentInChildren<UISprite>().spriteName = "Bouton_depliant_on";
    }
}

/*
 * Toggles a curve group when clicked, but only while the linked ZoneBouton's currentState is true.
 * Each click flips currentState, swaps the child sliced sprite's name, and enables or disables the
 * renderers whose direct parent is CurveNode. Deeper renderers are left as they are.
 */
using UnityEngine;

public class CourbeBouton : MonoBehaviour {

	public ZoneBouton myZoneBouton;
	public GameObject CurveNode;
	private UISprite Sprite;
	public bool currentState;
	Renderer[] CurveChildRenderer;
	
	void Start () {
		currentState = true;
		Sprite = GetComponentInChildren<UISlicedSprite>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnClick()
	{
		if(myZoneBouton.currentState == true)
		{
			// Passing true includes inactive children, so their renderers are toggled too.
			CurveChildRenderer = CurveNode.GetComponentsInChildren<Renderer>(true);
			if(currentState == true)
			{
				Sprite.spriteName = "courbeButton";
				Debug.Log ("Enabled : " + CurveChildRenderer.Length);
				for (int i =0 ; i < CurveChildRenderer.Length ; i++)
				{
					Debug.Log("Enabled : " + CurveChildRenderer[i].name);
					if(CurveChildRenderer[i].transform.parent == CurveNode.transform)
						CurveChildRenderer[i].enabled = false;
				}
				currentState = false;
			}
			else
			{
				Sprite.spriteName = "courbeButtonClick";
				for (int i =0 ; i < CurveChildRenderer.Length ; i++)
				{
					if(CurveChildRenderer[i].transform.parent == CurveNode.transform)
						CurveChildRenderer[i].enabled = true;
				}
				currentState = true;
			}
		}
	}
}

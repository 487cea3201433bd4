/*
 * Empty ShowItem and HideItem hooks; UIPieMenu hides every item, then shows the visible ones.
 */
using UnityEngine;

public class UIPieMenuItem : MonoBehaviour
{
	public UIPieMenuItem ()
	{
	}
	
	public virtual void ShowItem()
	{

	}
	
	public virtual void HideItem()
	{

	}
}

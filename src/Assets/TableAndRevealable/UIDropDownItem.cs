using UnityEngine;

/// <summary>
/// UpdateDepth returns the last depth it used so the next item can continue numbering from it.
/// </summary>
abstract public class UIDropDownItem : MonoBehaviour
{

	/// <summary>
	/// using NGUI Depth system, it parses items and update the depth of each one of them
	/// </summary>
	/// <returns>the last depth value</returns>
	abstract public int UpdateDepth(int startDepth);
}

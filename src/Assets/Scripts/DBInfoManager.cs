using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DBInfoManager is used to show the coverage details in the oppened panel on the right of the screen
/// </summary>
public class DBInfoManager : MonoBehaviour 
{
	public GameObject dBInfoPrefab;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	/// <summary>
	/// Sets the db info image.
	/// </summary>
	/// <param name="result">Coverage info result from the intersection with the earth</param>
	public void setdBInfoImage(IList<GXTcurve.CurveData> result)
	{
		//Destroy the older object
		for (int i = 0; i < transform.childCount ; i++)
		{
			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// the loop and every old child is removed.
			Destroy(transform.GetChild(i).gameObject);
		}
		//Instatiate the object
		int ind = 0;
		foreach (GXTcurve.CurveData lData in result)
		{
			GameObject dBinfoObj = (GameObject)Instantiate(dBInfoPrefab);
			dBinfoObj.transform.parent = this.transform;
			// Rows are 50 apart and centred on zero. With 3 results, y is -50, 0 and 50.
			dBinfoObj.transform.localPosition = new Vector3(0,(ind++)*50-(result.Count-1)*25,0);
			dBinfoObj.transform.localEulerAngles = Vector3.zero;
			dBinfoObj.transform.localScale = Vector3.one;
			dBinfoObj.GetComponentInChildren<PointageManager>().Target = lData.Intersection;
			// Downlink values are labelled dBW, all others dB/K.
			dBinfoObj.GetComponentInChildren<UILabel>().text = lData.Value + (lData.IsDownlink ? " dBW" : " dB/K");
		}
	}
}

/*
 * Manages coverage display through a singleton component. LoadGXTcurve turns each Coverage's gxt
 * file into an inactive child object with a GXTcurve, a mesh filter and a three-material renderer.
 * ActiveCurve switches a child on or off and adds or removes a textured material, named after the
 * curve, on the zones sphere. Textures are cached by display name so they can be destroyed with
 * their material. If Instance is read before a scene instance wakes, it creates its own object,
 * and the scene's instance then logs an error.
 */
using System.Collections.Generic;
using System.IO;
using CoverageDataManager.Core.Database;
using UnityEngine;
using System.Collections;

public class CurvesManager : MonoBehaviour 
{
	#region Fields

	private float mCurveWidth = 0.001f;

	/// <summary>
	/// Flipped by ToggleCurves and ToggleZones; both start true in Start.
	/// </summary>
	bool mCurvesEnabled;
	bool mZonesEnabled;
	bool mIsDisplayingLabels;
	
	public Font FontLabel;
	public Material CurveMaterial;
	public Material FilledCurveMaterial;
	public Material LabelMaterial;
	public Material LabelTextMaterial;
	public GameObject ZonesSphere;
	public UIToggleColoredButton CurvesButton;
	public UIToggleColoredButton ZonesButton;

	/// <summary>
	/// Textures created by ActiveCurve, keyed by display name, so removal can destroy them.
	/// </summary>
	private Dictionary<string,Texture2D> mCachedTexture;
	
	#endregion

	#region Singleton

	private static CurvesManager sManager;
	
	#endregion

	#region Properties

	public float CurveWidth
	{
		get { return this.mCurveWidth; }
		set { this.mCurveWidth = value; }
	}

	public bool IsDisplayingLabels
	{
		get { return mIsDisplayingLabels; }
	}

	public static CurvesManager Instance
	{
		get
		{
			if (sManager == null)
			{
				GameObject go = new GameObject("CurvesManager");
				sManager = go.AddComponent<CurvesManager>();
			}
			return sManager;
		}
	}

	#endregion	
	void Awake()
	{
		// Keep instance alive accross all scenes for now
		DontDestroyOnLoad(this.transform.gameObject);

		// A second instance logs an error and keeps sManager unchanged, but it has already been
		// marked to survive scene loads.
		if (sManager)
		{
			Debug.LogError("Multiple CurvesManager instances on " + sManager.gameObject.name +" and " + gameObject.name );
			return;
		}
		
		sManager = this;
	}
	
	void Start () 
	{
		this.mIsDisplayingLabels = true;
		this.mCurvesEnabled = true;
		this.mZonesEnabled = true;
		this.mCachedTexture = new Dictionary<string, Texture2D>();
	}
	/// <summary>
	/// Coverage zones to gxt file
	/// </summary>
	/// <param name="pZone"></param>
	public void LoadGXTcurve(Coverage pZone)	
	{
		// Add new curve instance to the manager
		GameObject go = new GameObject();
		// Parenting under the manager lets ActiveCurve find the object by name and lets the label
		// and toggle loops reach it.
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		// ActiveCurve's curvename must equal this file name without extension.
		go.name = Path.GetFileNameWithoutExtension(pZone.GxtPath);
		go.isStatic = true;

		GXTcurve gxt = go.AddComponent<GXTcurve>();
		gxt.Filename = pZone.GxtPath;
		gxt.HasLabel = true;
		gxt.FontLabel = FontLabel;
		go.AddComponent<MeshFilter>();
		go.active = false;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		// Shared materials, so every curve object uses the same three material instances.
		renderer.sharedMaterials = new Material[]{CurveMaterial, LabelMaterial, LabelTextMaterial};
	}
	
	/// <summary>
	/// Active the curve name in parameter
	/// </summary>
	/// <param name="curvename">Curve to activate</param>
	public IEnumerator ActiveCurve(string curvename, string curvedisplayname, float pSatPosition,bool pActive)
	{

		// The child is switched before the file check, so this happens even when the texture file
		// is absent.
		Transform lChild = this.transform.FindChild(curvename);
			NGUITools.SetActive(lChild.gameObject,pActive);
			Debug.Log ("SatellitesListManager.defaultDataPath IS :   " + SatellitesListManager.defaultDataPath + "/coverage_zones.cvz");
			string currFilePath = Path.Combine (SatellitesListManager.defaultDataPath,SatellitesListManager.dataxmlFolderName + "/"+curvedisplayname);
			Debug.Log(currFilePath);
			// A missing texture file ends the coroutine with the sphere's materials unchanged.
			if (!File.Exists(currFilePath)) {
	            yield break;
	        }
				// Unity returns a copy of the materials array, so a new array is built and
				// assigned back at the end.
				Material[] tabMat = ZonesSphere.renderer.materials;
				if(pActive){
					Material myMat = new Material(FilledCurveMaterial);
					// LoadImage resizes the texture to the decoded image, so the 16x16 size does
					// not limit it.
					Texture2D myTex = new Texture2D(16,16,TextureFormat.PVRTC_RGBA4,false);
					LoadTexture(currFilePath,myTex);
					// Dictionary.Add throws for a name already cached, so a name must be switched
					// off before it is switched on again.
					mCachedTexture.Add(curvedisplayname,myTex);
					myMat.SetTexture("_Tex1", myTex);
					myMat.SetFloat("_Angle",-pSatPosition);
					if(myMat.GetTexture("_Tex1") != null)
					{
						// Naming the material after the display name lets the removal branch find
						// it again.
						myMat.name = curvedisplayname;
						// Appends: with two materials on the sphere, the new array holds those two
						// in order and the new one last.
						int nbMat = ZonesSphere.renderer.materials.Length+1;
						tabMat = new Material[nbMat];
						if(nbMat > 1){
							int ind = 0;
							for( ind =0  ;ind < ZonesSphere.renderer.materials.Length ; ind ++)
									tabMat[ind] = ZonesSphere.renderer.materials[ind];
							tabMat[ind] = myMat;
						}else{
							tabMat[0] = myMat;
						}
					}
				}else{
					// With one material left, it is dropped whatever its name. Otherwise the
					// material whose name, without Unity's " (Instance)" suffix, equals the
					// display name is left out.
					int nbMat = ZonesSphere.renderer.materials.Length;
					if(nbMat == 1){
						tabMat = new Material[0];
						Destroy(ZonesSphere.renderer.materials[0]);
						Destroy(this.mCachedTexture[curvedisplayname]);
						this.mCachedTexture.Remove(curvedisplayname);
					}			
					else{			
						tabMat = new Material[nbMat-1];
						// If no name matches, the index stays 0 and the first material is removed.
						int lDeleteIndex = 0;
						for(int i =0 ; i < ZonesSphere.renderer.materials.Length ; i++){
							if(ZonesSphere.renderer.materials[i].name.Replace(" (Instance)",string.Empty) == curvedisplayname){
								lDeleteIndex = i;
								break;
							}
						}
						for(int j =0 ; j < lDeleteIndex ; j++){
							tabMat[j] = ZonesSphere.renderer.materials[j];
						}
						// Later materials shift down one slot, so removing index 1 of [a, b, c]
						// gives [a, c].
						for(int j =lDeleteIndex+1 ; j < nbMat ; j++){
							tabMat[j-1] = ZonesSphere.renderer.materials[j];
						}

						Destroy(ZonesSphere.renderer.materials[lDeleteIndex]);
						Destroy(this.mCachedTexture[curvedisplayname]);
						this.mCachedTexture.Remove(curvedisplayname);

					}
				}
				ZonesSphere.renderer.materials = tabMat;
	}

	void LoadTexture(string pTexturePath,Texture2D pTexture)
	{
		// Reads the whole file, looping because Read may return fewer bytes than asked and
		// stopping at end of stream. LoadImage then decodes the bytes, and clamp wrapping keeps
		// the edges from repeating.
		System.IO.FileStream fileStream = new System.IO.FileStream( pTexturePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
		byte[] bindata = new byte[fileStream.Length];
		int bytesToRead = (int) fileStream.Length;
		int bytesRead = 0;
		while (bytesToRead > 0)
		{
			int n = fileStream.Read(bindata, bytesRead, bytesToRead);
			if (n == 0)
				break; // We need EOF
			bytesRead += n;
			bytesToRead -= n;
		}
		bytesToRead = bindata.Length;

		pTexture.LoadImage(bindata);
		pTexture.wrapMode = TextureWrapMode.Clamp;
		fileStream.Close();
		fileStream = null;
		bindata = null;
	}
	/// <summary>
	/// Display the curve label
	/// </summary>
	private void DisplayLabelCurve()
	{
		for(int i = 0; i < this.transform.childCount; i++)
		{
			Transform child = this.transform.GetChild(i);
			// Inactive curve objects are skipped, so their labels keep their earlier state.
			if(child.gameObject.active == true)
				for(int j = 0; j < child.childCount; j++)
				{
					NGUITools.SetActive(child.GetChild(j).gameObject, mIsDisplayingLabels);
				}
		}
	}
	
	/// <summary>
	/// Hide the curve label
	/// </summary>
	private void HideLabelCurve()
	{
		// Unlike DisplayLabelCurve, this hides the labels under every curve object, active or not.
		for(int i = 0; i < this.transform.childCount; i++)
		{
			Transform child = this.transform.GetChild(i);
			for(int j = 0; j < child.childCount; j++)
			{
				NGUITools.SetActive(child.GetChild(j).gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Toggles the label curve.
	/// </summary>
	private void ToggleLabelCurve()
	{
		this.mIsDisplayingLabels = !this.mIsDisplayingLabels;
		DisplayLabelCurve();
	}
	
	/// <summary>
	/// Toggles the curves.
	/// </summary>
	private void ToggleCurves()
	{
		// Curves flip only while the zones button is checked, and that button stays enabled only
		// while curves are on.
		if(ZonesButton.IsChecked == true)
		{
			this.mCurvesEnabled = !this.mCurvesEnabled;
			for(int i = 0; i < this.transform.childCount; i++)
			{
				Transform child = this.transform.GetChild(i);
				child.gameObject.renderer.enabled = this.mCurvesEnabled;
			}
			ZonesButton.enabled = this.mCurvesEnabled;
		}
	}
	
	/// <summary>
	/// Toggles the zones.
	/// </summary>
	private void ToggleZones()
	{
		// Mirrors ToggleCurves: zones flip only while the curves button is checked, which stays
		// enabled only while zones are on.
		if(CurvesButton.IsChecked == true)
		{
			this.mZonesEnabled = !this.mZonesEnabled;
			this.ZonesSphere.renderer.enabled = this.mZonesEnabled;
			CurvesButton.enabled = this.mZonesEnabled;
		}
	}
}

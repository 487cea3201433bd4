/*
 * Builds the satellite fleet list and keeps its coverage data current. Start chooses between first
 * install and a normal load; the coverage database file then comes from streaming assets or the
 * server into the persistent data folder, is parsed into mSatellites, and FetchData builds the
 * list and copies curve files when needed. The PlayerPrefs keys FirstLaunch, RequestInstall and
 * Fleet Version carry this state between runs. The class also switches between the fleet and
 * satellite pages and toggles Earth lighting and clouds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using CoverageDataManager.Core.Database;
using static CoverageDataManager.Core.Database.Identity;
using UnityEngine;
using Utils.IO;
using Random = UnityEngine.Random;
using System.Xml.Serialization;

public class SatellitesListManager : MonoBehaviour
{
    public static string rootUrl = "http://app-coverage.example";
    public static string preprodFolderName = "preprod";
    public static string dataxmlFolderName = "coverage_zones_data";
    public static string cvzFileName = "coverage_zones.cvz";
    public static string defaultDataPath;
    /// <summary>
    /// Time the reset button went down; -1 means no press is pending.
    /// </summary>
    private float startPressResetData = -1.0f;
    /// <summary>
    /// Seconds the reset button must be held before ResetData runs.
    /// </summary>
    private float delayPressResetData = 2.0f;

    /// <summary>
    /// When true, Start wipes all PlayerPrefs, so every run takes the first-install path.
    /// </summary>
    private bool DEBUG = false;


    public UIDraggablePanel ScrollList;
    public UITable DisplayList;
    public GameObject FamilyLabel;
    public GameObject SatelliteBtnTemplate;
    public GameObject CurveBtnTemplate;
    public GameObject Spacer;
    public GameObject FleetPage;
    public PageInfo SatellitePage;
    public CameraManipulation EarthCamera;
    public GameObject Earth;
    public Light SunLight;
    public Light DefaultLight;
    public GameObject Boundaries;
    private bool mSunEnabled;
    private bool mCloudsEnabled;

    private Fleet mSatellites;
    public GameObject Loader;
    public UISprite ProgressBar;
    private AssetsFilesCopy mDatabaseLoader;

    
    /// <summary>
    /// Runs as a Unity coroutine at startup and again from ResetData; it returns after its first
    /// step, and the loads finish later through callbacks.
    /// </summary>
    IEnumerator Start()
    {
        Debug.Log("███SatellitesListManager███ Start()");
        defaultDataPath = Application.persistentDataPath;
        Debug.Log("Data Path : " + defaultDataPath);
        if (DEBUG) { PlayerPrefs.DeleteAll(); }
        
        int firstLaunch = PlayerPrefs.GetInt("FirstLaunch");

        // FirstLaunch reads 0 when never set. RequestInstall 2 marks that the bundled curve files
        // still have to be copied, which FetchData checks.
        if (firstLaunch == 0)
        {
			Debug.Log("INSTALL DATABASE");
			PlayerPrefs.SetInt("FirstLaunch", 1);
            PlayerPrefs.SetInt("RequestInstall", 2);
            InstallDatabase();
        }
        else
        {
            // Existing install: parse the stored file, then try the server for another one.
            LoadDatabase(false);
        }
        
        yield break;
    }

	/// <summary>
	/// A false isTemp means the file came from disk or streaming assets and a server check follows;
	/// true means it was just downloaded, so the list is built.
	/// </summary>
	void LoadDatabase(bool isTemp)
	{
        string xmlpath = Path.Combine(defaultDataPath, cvzFileName);
        mSatellites = Fleet.Load(xmlpath);
        if (DEBUG) { Debug.Log("LOAD DATABASE : " + mSatellites.Version); }
	  	
  		if(isTemp)
  		{
        	FetchData();
  		}
  		else
  		{
   			if (DEBUG) { Debug.Log("DOWNLOAD DATABASE"); }
        	// Recorded before the download so FetchData can tell whether the server copy has a
        	// different version.
        	PlayerPrefs.SetString("Fleet Version", mSatellites.Version);
        	DownloadDatabase();
		}
	}

    void InstallDatabase()
    {
        string assetPath = (Application.platform == RuntimePlatform.Android ? string.Empty : "file://") + Application.streamingAssetsPath;
        Debug.Log("Installing database at : " + assetPath);
        String realName = Path.Combine(assetPath, cvzFileName);
        
        LoadByteFile loader = new LoadByteFile(realName);
        // On success the bytes are written and loaded as non-temp, which leads on to a server
        // check; on failure it goes straight to the download.
        loader.start((us) => WriteDatabase(us, false), (us, msg) => DownloadDatabase()); 
    }

    void DownloadDatabase()
    {
        string trueUrl = rootUrl + "/" + cvzFileName;

		Debug.Log("url 1 : " + trueUrl);
        
	    LoadByteFile loader = new LoadByteFile(trueUrl);
 	    // On success the new file is loaded as temp, which builds the list; on failure the list is
 	    // built from the fleet already loaded.
 	    loader.start((us) => WriteDatabase(us, true), (us, msg) => { Debug.Log("██████ Message ██████: " + msg); FetchData(); });
    }

    void WriteDatabase(UnityStreaming us, bool isTemp)
    {
        string xmlpath = Path.Combine(defaultDataPath, cvzFileName);
        // Overwrites any earlier database file; the cast assumes the stream is a LoadByteFile,
        // which both loaders here are.
        File.WriteAllBytes(xmlpath, ((LoadByteFile) us).fileContent);
        LoadDatabase(isTemp);
    }

	void FetchData()
	{
	    UpdateIHM();
        // Once a satellite reveal ends the fleet page is hidden, and when the satellite page
        // starts hiding the fleet page comes back.
        SatellitePage.OnRevealComplete = DidDisplaySatellite;
        SatellitePage.OnHideBegin = WillDisplayFleet;
        mSunEnabled = true;
        mCloudsEnabled = true;

        DisplayList.repositionNow = true;

        string fleetVersion = PlayerPrefs.GetString("Fleet Version");
        // A version that differs from the recorded one means every curve file is fetched from the
        // server folder.
        if (fleetVersion != mSatellites.Version)
        {
  	 		Debug.Log("DOWNLOAD DATA");
  	 		PlayerPrefs.SetString("Fleet Version", mSatellites.Version);
            PlayerPrefs.SetInt("RequestInstall", 1);
            CopyData(rootUrl + "/" + dataxmlFolderName + "/");
    		Debug.Log("url 2 : "+ rootUrl + "/" + dataxmlFolderName + "/");
        }
        else
        {
            int i = PlayerPrefs.GetInt("RequestInstall");
            // Value 2 is only set on first launch, so with a matching version the bundled curve
            // files are copied once; later runs see 1 and do nothing.
            if (i == 2)
            {
                Debug.Log("INSTALL DATA");
                PlayerPrefs.SetInt("RequestInstall", 1);
                string assetPath = (Application.platform == RuntimePlatform.Android ? string.Empty : "file://") + Application.streamingAssetsPath;
                CopyData(Path.Combine(assetPath, dataxmlFolderName));
            }
        }
	}

    void CopyData(String url)
    {
        // The progress bar starts at zero width, and the loader stays shown until
        // DataFileCopyEnded.
        Vector3 scale = ProgressBar.transform.localScale;
        scale.x = 0;
        ProgressBar.transform.localScale = scale;
        
        NGUITools.SetActive(Loader, true);

        List<AssetsFilesCopy.FileCopy> fileList = new List<AssetsFilesCopy.FileCopy>();
        foreach (Fleet.SatelliteCollection collection in mSatellites.SatelliteGroups)
        {
            foreach (Satellite satellite in collection.Satellites)
            {
                // Each Down and Up coverage adds two copies, its GXT file and its display file,
                // all into one folder; 6 curves in total give 12 copies.
                foreach (Coverage curve in satellite.Coverages.Down)
                {
                    fileList.Add(new AssetsFilesCopy.FileCopy(){source = Path.Combine(url, curve.GxtPath), dest = Path.Combine(defaultDataPath, dataxmlFolderName)});
                    fileList.Add(new AssetsFilesCopy.FileCopy(){source = Path.Combine(url, curve.DisplayPath), dest = Path.Combine(defaultDataPath, dataxmlFolderName)});
                }
                foreach (Coverage curve in satellite.Coverages.Up)
                {
                    fileList.Add(new AssetsFilesCopy.FileCopy() { source = Path.Combine(url, curve.GxtPath), dest = Path.Combine(defaultDataPath, dataxmlFolderName) });
                    fileList.Add(new AssetsFilesCopy.FileCopy() { source = Path.Combine(url, curve.DisplayPath), dest = Path.Combine(defaultDataPath, dataxmlFolderName) });
                }
            }
        }

        String destiny = Path.Combine(defaultDataPath, dataxmlFolderName);
        // The whole data folder is deleted before copying, so files of curves no longer listed are
        // gone.
        if (Directory.Exists(destiny))
        {
            Directory.Delete(destiny, true);
        }

        mDatabaseLoader = new AssetsFilesCopy(fileList, true, DataFileCopied, DataFileCopyEnded);
        mDatabaseLoader.Start();
    }

    void DataFileCopied(int progress, UnityStreaming us)
    {
        Vector3 scale = ProgressBar.transform.localScale;
        // Width reaches 268 at full progress; step 5 of 10 gives 134.
        scale.x = 268.0f * (progress / (float)mDatabaseLoader.linkedCopies.totalStep);
        ProgressBar.transform.localScale = scale;
    }

    void DataFileCopyEnded()
    {
        NGUITools.SetActive(Loader, false);
    }

    /// <summary>
    /// Adds rows to DisplayList in order: a top spacer, then for each family a label, one button
    /// per satellite and a trailing spacer; it also loads every curve through CurvesManager.
    /// </summary>
    void UpdateIHM()
    {
        GameObject aTree = Instantiate(Spacer) as GameObject;
        aTree.name = "aTree1";
        aTree.transform.parent = DisplayList.transform;
        aTree.transform.localPosition = Vector3.zero;
        aTree.transform.localScale = new Vector3(302, 25, 0);


        // Row names are built from letters, so each row gets a distinct name that grows
        // alphabetically in creation order.
        int fam_index = 1;

        foreach (Fleet.SatelliteCollection collection in mSatellites.SatelliteGroups)
        {
            // fam_index grows by 2 per family: index 1 gives 'b' for the label, then 'c' for its
            // spacer, and the next family gets 'd'.
            char cfam = (char)(fam_index + 97);
            GameObject fTree = Instantiate(FamilyLabel) as GameObject;
            fTree.name = cfam + "Tree1";
            fTree.transform.parent = DisplayList.transform;
            fTree.transform.localPosition = Vector3.zero;
            fTree.transform.localScale = Vector3.one;
            fTree.GetComponentInChildren<UILabel>().text = collection.Name;
            int sat_index = 0;
            foreach (Satellite satellite in collection.Satellites)
            {
                // Two letters per satellite: index 0 gives 'aa' and index 27 gives 'bb', making
                // names such as bTree1aaTree2.
                char csat1 = (char)((sat_index / 26) + 97);
                char csat2 = (char)((sat_index % 26) + 97);
                Vector3 vec = Vector3.zero;
                int depth = 0;
                GameObject s0Tree = Instantiate(SatelliteBtnTemplate) as GameObject;
                s0Tree.transform.parent = DisplayList.transform;
                s0Tree.name = fTree.name + csat1 + string.Empty + csat2 + "Tree2";
                s0Tree.transform.localScale = Vector3.one;
                s0Tree.transform.localPosition = vec;
                SatelliteButton sb = s0Tree.GetComponent<SatelliteButton>();
                sb.Satellite = satellite;
                sb.Manager = this;
                // Depth is counted from 0 for each button, so every satellite button gets the same
                // depths.
                depth = sb.UpdateDepth(depth);

                if (satellite.Coverages.Down != null)
                {
                    foreach (Coverage curve in satellite.Coverages.Down)
                    {
                        CurvesManager.Instance.LoadGXTcurve(curve);
                    }
                }
                if (satellite.Coverages.Up != null)
                {
                    foreach (Coverage curve in satellite.Coverages.Up)
                    {
                        CurvesManager.Instance.LoadGXTcurve(curve);
                    }
                }

                sat_index++;
            }
            fam_index++;

            char fam2 = (char)(fam_index + 97);

            aTree = Instantiate(Spacer) as GameObject;
            aTree.name = fam2 + "Tree1";
            aTree.transform.parent = DisplayList.transform;
            aTree.transform.localPosition = Vector3.zero;
            aTree.transform.localScale = new Vector3(302, 40, 0);
            fam_index++;
        }
    }

    /// <summary>
    /// Returns to the fleet page, clears every satellite checkbox and the scroll offset, and closes
    /// each open curve through CurvesManager using the satellite's longitude.
    /// </summary>
    public void ResetIHM()
    {
        DisplayFleet();
        SatelliteButton[] satButtonList = DisplayList.GetComponentsInChildren<SatelliteButton>();
        foreach(SatelliteButton sat in satButtonList)
        {
            sat.ResetCurves();
        }
        ScrollList.ResetPosition();

        foreach (Fleet.SatelliteCollection collection in mSatellites.SatelliteGroups)
        {
            foreach (Satellite satellite in collection.Satellites)
            {
                foreach (Coverage curve in satellite.Coverages.Down)
                {
                    if (curve.IsOpened)
                    {
                        curve.IsOpened = false;
                        StartCoroutine(CurvesManager.Instance.ActiveCurve(Path.GetFileNameWithoutExtension(curve.GxtPath), curve.DisplayPath, satellite.Longitude, curve.IsOpened));
                    }
                }
                foreach (Coverage curve in satellite.Coverages.Up)
                {
                    if (curve.IsOpened)
                    {
                        curve.IsOpened = false;
                        StartCoroutine(CurvesManager.Instance.ActiveCurve(Path.GetFileNameWithoutExtension(curve.GxtPath), curve.DisplayPath, satellite.Longitude, curve.IsOpened));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Press and release make a long-press: pressed at 10.0 and released at 12.5 resets, while a
    /// release at 11.0 cancels.
    /// </summary>
    public void DownResetData()
    {
        startPressResetData = Time.time;
	}
        
    public void UpResetData()
    {
        if(startPressResetData > -1.0f && startPressResetData + delayPressResetData < Time.time)
        {
        	ResetData();
        }
        else
        {
            startPressResetData = -1.0f;
        }
    }
    
    /// <summary>
    /// Clears the list rows, empties Fleet Version and sets FirstLaunch to 0, then reruns Start, so
    /// the database and curve files are installed again from streaming assets.
    /// </summary>
    public void ResetData()
    {
        string cvzPath = Path.Combine(defaultDataPath, cvzFileName);
        string dataPath = Path.Combine(defaultDataPath, dataxmlFolderName);
        if (DEBUG) { Debug.Log("ResetData : " + cvzPath + " - " + dataPath); }
        RemoveAllChilds(DisplayList.transform);
        ResetIHM();
        PlayerPrefs.SetString("Fleet Version", string.Empty);
        PlayerPrefs.SetInt("FirstLaunch", 0);
        StartCoroutine(Start());
    }
    
    public void RemoveAllChilds(Transform trsParent)
    {
        // Destroy is deferred to the end of the frame, so destroying children while looping over
        // them does not disturb the loop.
        foreach(Transform trs in trsParent) {
            Destroy(trs.gameObject);
        }
    }

    void WillDisplayFleet()
    {
        NGUITools.SetActive(FleetPage, true);
    }

    public void DisplayFleet()
    {
        SatellitePage.Hide();
        SatellitePage.Clear();
    }

    void DidDisplaySatellite()
    {
        NGUITools.SetActive(FleetPage, false);
    }

    /// <summary>
    /// Points the Earth camera at the satellite's longitude and sets its ManualUpdate flag.
    /// </summary>
    public void DisplaySatellite(Satellite pSatellite, SatelliteButton pButton)
    {
        SatellitePage.Button = pButton;
        SatellitePage.Satellite = pSatellite;
        SatellitePage.Reveal();
        EarthCamera.EarthRelativePosition = pSatellite.Longitude;
        EarthCamera.ManualUpdate = true;
    }

    /// <summary>
    /// Swaps the sun and default lights and sets _FullDay on each Earth material to 0 with the sun
    /// on, 1 with it off.
    /// </summary>
    public void ToggleSun()
    {
        SunLight.gameObject.active = !SunLight.gameObject.active;
        DefaultLight.gameObject.active = !DefaultLight.gameObject.active;
        mSunEnabled = !mSunEnabled;
        foreach (Material material in Earth.renderer.materials)
        {
            material.SetFloat("_FullDay", mSunEnabled ? 0.0f : 1.0f);
        }
    }

    public void ToggleClouds()
    {
        // Sets _Cloud on every Earth material to 1 when clouds are on and 0 when off.
        mCloudsEnabled = !mCloudsEnabled;
        foreach (Material material in Earth.renderer.materials)
        {
            material.SetFloat("_Cloud", mCloudsEnabled ? 1.0f : 0.0f);
        }
    }

    public void ToggleBoundaries()
    {
        Boundaries.renderer.enabled = !Boundaries.renderer.enabled;
    }
}

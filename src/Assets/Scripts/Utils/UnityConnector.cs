/*
 * Keeps one persistent MonoBehaviour that runs coroutines for code that is not itself a
 * MonoBehaviour: the PIPE getter creates a host object on first use, and start and doInCoroutine
 * hand work to it.
 */
using System.Collections;
using UnityEngine;

using System.Security.Cryptography;
using System.Collections.Generic;
using Utils.IO;

// helper to call Coroutines and files loads
public class UnityConnector : MonoBehaviour {
    public const string NOT_INITED_ERROR_MESSAGE = "Can't stream in Unity Pipe because Connector is not inited.";

    private static UnityConnector _PIPE = null;
    
    private static UnityConnector PIPE
    {
        get
        {
            // Without an explicit init, the first use builds a GameObject named UnityConnector.
            if(_PIPE == null)
            {
                GameObject go = new GameObject("UnityConnector");
                init(go);
            }
            return _PIPE;
        }
        set { _PIPE = value; }
    }

	//---------------------------- init ----------------------------

    public static void init(GameObject unityPipeBase)
    {
        GameObject.DontDestroyOnLoad(unityPipeBase);
        // A second init keeps the first connector, but the given object is still kept across scene
        // loads.
        if(_PIPE == null) {
            PIPE = unityPipeBase.GetComponent<UnityConnector>(); }
        
        if(_PIPE == null) {
            PIPE = unityPipeBase.AddComponent<UnityConnector>(); }
    }
    /// <summary>
    /// Checks without creating anything, unlike PIPE.
    /// </summary>
    public static bool isInited() { return _PIPE != null; }
    
	//---------------------------- Paralleles Loads ----------------------------

    public static void start(UnityStreaming dl)
    { PIPE.startLoad(dl); }
    
    public static Coroutine doInCoroutine(IEnumerator work)
    {
        return PIPE.StartCoroutine(work);
    }
    
    //--------------------------- private/internal --------------------------
    
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Runs the loader's doLoad enumerator as a coroutine on this object.
    /// </summary>
    public void startLoad(UnityStreaming dl)
    {
        StartCoroutine(dl.doLoad());
    }
}

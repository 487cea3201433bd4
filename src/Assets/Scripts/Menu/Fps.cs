/*
 * Counts frames in Update and, once more than updateInterval seconds of real time have passed,
 * divides the count by the elapsed time to get fps, which OnGUI shows as a label while display is
 * set.
 */
using UnityEngine;

public class Fps : MonoBehaviour {
	public float updateInterval = 0.5f;
	
	private float lastInterval;
	private float frames;
	private float fps ;
	public bool display;
	
    void Awake()
    {
        // Keeps the counter alive across scene loads.
        DontDestroyOnLoad(transform.gameObject);
    }

	// Use this for initialization
	void Start () {
		 lastInterval = Time.realtimeSinceStartup;
	     frames = 0;
	}
	
	void OnGUI () {
		if (display) 
			GUILayout.Label("" + fps.ToString("f2") + " fps");
	}
	
	// Update is called once per frame
	void Update () {
        frames++;
	    float timeNow = Time.realtimeSinceStartup;
	    if( timeNow > lastInterval + updateInterval )
	    {
	        // For example, 31 frames over 0.52 seconds gives about 59.62 fps.
	        fps = frames / (timeNow - lastInterval);
	        frames = 0;
	        lastInterval = timeNow;
	    }
	 }
	
	
}

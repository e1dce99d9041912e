using UnityEngine;

/// Utility class that displays the frames per second at runtime.
/// To use, simply attach this script to an object in your scene (eg. the main camera) 
public class FpsCounter : MonoBehaviour
{
    public float updateInterval = 0.5F;
 
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
	
	private static FpsCounter instance;

    // Use this for initialization
    void Awake()
    {
        // Only debug builds keep the counter; one instance survives across scenes.
        if (!Debug.isDebugBuild)
        {
            Destroy (this.gameObject);
        }
        else
        {
            if (instance == null)
			    instance = this;
		    else
				Destroy (this.gameObject);

		    Application.targetFrameRate = 60;
        }
    }

    void Start()
    {
        if (!GetComponent<GUIText>())
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;

		// Hack to increase frame rate in Android apps
		Application.targetFrameRate = 60;

		DontDestroyOnLoad (this);
    }
    
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Sums instant frame rates scaled by timeScale; their average over the interval is shown.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS",fps);
            GetComponent<GUIText>().text = format;
            
            // Red below 10, yellow below 30, green otherwise.
            if(fps < 10)
                GetComponent<GUIText>().material.color = Color.red;
            else 
			{
				if(fps < 30)
					GetComponent<GUIText>().material.color = Color.yellow;
				else
					GetComponent<GUIText>().material.color = Color.green;
			}
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}

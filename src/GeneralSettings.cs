/*
 * Applies app-wide settings from a singleton component. Start applies screen sleep, cursor
 * visibility and background running, and the component also handles quitting on pause or Escape
 * and pausing the editor on P. Get finds or creates the instance, Awake claims it, and OnDestroy
 * clears it. The static setters write both the instance field and the Unity setting, so they need
 * a live instance first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GeneralSettings : MonoBehaviour {
	
	private static GeneralSettings instance;
	
	public bool screenCanSleep;
	public bool quitOnUnfocus;
	
	[Header("Unity Game Performance")]
	// Crash reporting
	public bool crashReportingEditor;
	public bool crashReportingDevelopment = true;
	public bool crashReportingLive = true;
	
	public bool showCursor = true;
	public bool runInBackground = true;
	public bool quitOnEscape = true;
	public bool pauseEditorOnP = true;
	
	void Awake()
	{
		instance = this;
		CustomAwake();
	}
	
	public static GeneralSettings Get()
	{
		if(instance == null)
    		instance = Object.FindObjectOfType<GeneralSettings>();
		
		if(instance == null)
		{
			var temp = new GameObject();
			temp.name = "GeneralSettings"; 
	    	instance = temp.AddComponent<GeneralSettings>(); 
		}
		
		return instance;
	}
	
	void OnDestroy()
	{
		instance = null;	
	}
	
	void CustomAwake()
	{
	}
	
	void OnApplicationPause(bool value)
	{
		// Quits when the app is paused, and does nothing when it resumes.
		if(quitOnUnfocus && value)
			Application.Quit();
	}
	
	void Start()
	{
		SetScreenCanSleep(screenCanSleep);
		
		ShowCursor(showCursor);
		
		SetRunInBackground(runInBackground);
	}
	
	void Update()
	{
		if(quitOnEscape && Input.GetKeyUp (KeyCode.Escape)) Application.Quit();
		// Debug.Break pauses play mode in the editor.
		if(pauseEditorOnP && Input.GetKeyDown (KeyCode.P)) Debug.Break();
		
		// In debug builds only, PageUp multiplies time scale by 1.25 and PageDown divides by 1.25
		// (1 becomes 1.25, then 1.5625). Home resets it to 1 and End jumps to 10.
		if(Debug.isDebugBuild)
		{
		    if(Input.GetKeyUp(KeyCode.PageUp) ) Time.timeScale *= 1.25f;
		    if(Input.GetKeyUp(KeyCode.PageDown) ) Time.timeScale /= 1.25f;
		    if(Input.GetKeyUp(KeyCode.Home) ) Time.timeScale = 1f;
		    if(Input.GetKeyUp(KeyCode.End) ) Time.timeScale = 10f;
		}
	}
	
	public static void SetScreenCanSleep(bool screenCanSleep)
	{
		instance.screenCanSleep = screenCanSleep;
		
		// SystemSetting uses the device's own timeout, while NeverSleep keeps the screen on.
		if(screenCanSleep)
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		else
			Screen.sleepTimeout = SleepTimeout.NeverSleep;		
	}
	
	public static void ShowCursor(bool showCursor)
	{
		instance.showCursor = showCursor;
		Cursor.visible = showCursor;
	}
	
	public static void SetRunInBackground(bool runInBackground)
	{
		instance.runInBackground = runInBackground;
		Application.runInBackground = runInBackground;
	}
}

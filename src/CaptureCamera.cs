/*
 * Start turns both lights off and sets flat white ambient light. C saves a 4x-supersized
 * screenshot, and V restores the lights and the saved ambient colour.
 */
using UnityEngine;

public class CaptureCamera : MonoBehaviour {
	
	public Light MainLight, AuxLight;
	
	Color ambient;

	void Start () {
		MainLight.enabled = AuxLight.enabled = false;
		
		ambient = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.white;
	}
	
	void Update(){
		
		if(Input.GetKeyDown(KeyCode.C)){
			Application.CaptureScreenshot("IslandT33.png", 4);
			Debug.Log("Screen Captured");
		}
		
		if(Input.GetKeyDown(KeyCode.V)){
			MainLight.enabled = AuxLight.enabled = true;
			RenderSettings.ambientLight = ambient;
		}
		
	}
	
}

/*
 * Finds the first camera on the "UI" layer when CamUI is first accessed. It caches that camera's
 * orthographic half-height and the width derived from the screen aspect: size 1 at 1920x1080 gives
 * HalfWidth of about 1.78. If no camera is found, every field stays null or 0.
 */
using UnityEngine;

public static class CamUI{
	public static Camera Camera;
	public static float Width;
	public static float Height;
	public static float HalfWidth;
	public static float HalfHeight;
	
	static CamUI(){ // Static constructor
		foreach(Camera cam in Camera.allCameras){
			if(cam.gameObject.layer == LayerMask.NameToLayer("UI")){
				CamUI.Camera = cam;
				CamUI.HalfHeight = cam.orthographicSize;
				CamUI.HalfWidth = CamUI.HalfHeight * Screen.width / Screen.height;
				CamUI.Height = CamUI.HalfHeight * 2;
				CamUI.Width = CamUI.HalfWidth * 2;
				break;
			}
		}
	}

}

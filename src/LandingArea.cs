/*
 * Derives the strip size from two corner children in the area's local frame and toggles all child
 * meshes on or off.
 */
using UnityEngine;

public class LandingArea : MonoBehaviour
{
	public Transform CornerFL;
	public Transform CornerBR;

	public float Length {get; private set;}
	public float WidthOver2 {get; private set;}
	public float ExtentSq {get; private set;}
	public Vector3 Center {get; private set;}

	void Start()
	{
		Length=CornerBR.localPosition.z;
		WidthOver2=Mathf.Abs(CornerFL.localPosition.x-CornerBR.localPosition.x)*0.5f;
		// Length squared plus the full width squared, which is the squared diagonal of the strip.
		ExtentSq=Length*Length+WidthOver2*WidthOver2*4.0f;
		Center=transform.position+transform.forward*Length*0.5f;
	}

	public void ShowHide(bool show)
	{
		MeshRenderer[] renderers=transform.GetComponentsInChildren<MeshRenderer>();
		
		foreach(MeshRenderer renderer in renderers)
			renderer.enabled=show;
	}
}

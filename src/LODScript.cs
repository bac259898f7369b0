/*
 * Swaps a detailed object for an optional low-detail one, depending on how close the main camera
 * is to the nearest of several locators. Squared distances are compared, so no square root is
 * needed. The low-detail object starts hidden, and objects are toggled only when the state
 * changes.
 */
using UnityEngine;

public class LODScript : MonoBehaviour
{
	public GameObject ObjectHQ=null;
	public GameObject ObjectLQ=null;

	public Transform[] Locators=null;

	public float DistTransition=1000.0f;

	public bool EditorDisplaySpheres=true;

	private float distTransitionSq;

	private static Color GizmoColor=new Color(1.0f,0.8f,0.8f,0.3f);

	void Start()
	{
		if (ObjectLQ != null)
			ObjectLQ.SetActive(false);
			
		// With DistTransition 1000 the threshold is 1,000,000.
		distTransitionSq=DistTransition*DistTransition;
	}

	void Update()
	{
		Vector3 camPos=Camera.main.transform.position;

		// -1 means no distance has been measured yet; with no locators it stays -1, which keeps
		// the detailed object active.
		float minDistSq=-1;
		foreach(Transform loc in Locators)
		{
			float sqrMag=Vector3.SqrMagnitude(loc.position-camPos);
			if (minDistSq < 0 || minDistSq > sqrMag)
				minDistSq=sqrMag;
		}
		
		if (minDistSq < distTransitionSq)
		{
			if (! ObjectHQ.activeSelf)
			{
				ObjectHQ.SetActive(true);
				if (ObjectLQ != null)
					ObjectLQ.SetActive(false);
			}
		}
		else 
		{
			if (ObjectHQ.activeSelf)
			{
				ObjectHQ.SetActive(false);
				if (ObjectLQ != null)
					ObjectLQ.SetActive(true);
			}
		}
	}
	
	public void OnDrawGizmos()
	{
		if (! EditorDisplaySpheres || Locators == null)
			return;

		Gizmos.color=GizmoColor;

		foreach(Transform loc in Locators)
		{
			if (loc != null)
			{
				Vector3 center=loc.transform.position;
				Gizmos.DrawSphere(center,DistTransition);
			}
		}
	}
}

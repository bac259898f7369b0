using UnityEngine;

/// <summary>
/// This script is responsible for splitting the aircraft into pieces so that on destroying it looks nice
/// </summary>
public class AircraftWreck : MonoBehaviour
{	
	
	[System.Serializable]
	public class WreckDetails
	{
		public AircraftController.CrashType CrashType;
		public Transform PartParent;
		public Transform[] PartsTear;
		public Transform[] PartsHide;
		public Transform[] PartsShow;

		public Vector3 ExplosionPosLocal;
		public float ExplosionForce = 300;

		/// <summary>
		/// Hides, shows, then tears parts. A part already on wreckLayer is skipped, so repeat calls
		/// add no second collider or rigidbody.
		/// </summary>
		public void TearApart (Transform transform,Transform wreckParentTransform, int wreckLayer)
		{
			for(int i = 0; i < PartsHide.Length; i ++)
				PartsHide[i].gameObject.SetActive(false);

			foreach(Transform part in PartsShow)
			part.gameObject.SetActive(true);

			// Ripping apart and add rigid bodies
			Vector3 explosionPos = transform.TransformPoint(ExplosionPosLocal);
		
			// Start at -1, meaning its the parent object itself
			for(int i = PartParent == null ? 0 : -1; i < PartsTear.Length; i ++)
			{
				
				// Step 0: Find gameobject to tear apart

				Transform part = i < 0 ? PartParent : PartsTear[i];
				
				GameObject g = part.gameObject;
				if (g.layer == wreckLayer)
					continue;
				
				if (g.activeSelf == false)
					g.SetActive(true);

				g.layer = wreckLayer;
				
				MeshCollider mc = g.AddComponent<MeshCollider>();
				// A mesh collider must be convex to sit under a non-kinematic rigidbody.
				mc.convex = true;
				
				
				// With a PartParent, only it gets a rigidbody; torn parts become its children and
				// fall as one compound body. Without one, each part gets its own rigidbody.
				if (part == PartParent || PartParent == null)
				{	// Only do this for the parent and don't add a rigidbody if parent is null
					
					// Step 1: Set parent to dynamically generated wreck parent object
					
					part.parent = wreckParentTransform;
					
					// Step 2: Add rigid body and apply explosive force
					
					Rigidbody r = g.AddComponent<Rigidbody>();
					r.isKinematic = false;
					r.useGravity = true;
					r.interpolation = RigidbodyInterpolation.Interpolate;
					// A radius of 0 applies the full force no matter how far the part is from
					// explosionPos.
					r.AddExplosionForce(ExplosionForce, explosionPos, 0);	
				
				}
				else
				{	// else put to new parent
					
					part.parent = PartParent;
					
				}
				
			}
			
		}
	}

	public WreckDetails[] WreckTypes;
	
	// Where to move wreck parts to
	private GameObject wreckParent;
	private int wreckLayer;
	
	void Awake () 
	{
		// Returns -1 if no "WreckPieces" layer is defined in the project.
		wreckLayer = LayerMask.NameToLayer("WreckPieces");	
	}
	
	void OnDestroy()
	{
		// The wreck parent is a separate root object, so it is removed along with this aircraft.
		if (wreckParent != null)
			Destroy(wreckParent);
	}
	
	public void TearApart (AircraftController.CrashType crashType)
	{
		if (wreckParent == null)
		{	// Create wreck parent on demand
			
			// Created at the aircraft's pose, so torn parts keep their world placement when
			// reparented.
			wreckParent = new GameObject("WRECK_TEMP_OBJECT");
			wreckParent.transform.position = transform.position;
			wreckParent.transform.rotation = transform.rotation;
		}
		
		// Only the first entry matching the crash type is applied.
		foreach(WreckDetails details in WreckTypes)
		{
			if (details.CrashType != crashType)
				continue;
			
			details.TearApart(transform, wreckParent.transform, wreckLayer);
			break;
		}
	}
}

/*
 * Places a camera each LateUpdate relative to Target, using one of three position modes: framing a
 * second transform set through SetTrackOther, a damped chase behind the target's yaw and height,
 * or, when AutoRotateAroundTarget is set, orbiting at the current distance. Orientation then
 * either looks at Target or, while shaking, eases an impulse-driven roll back toward the last
 * unshaken rotation. LoadRoadSettings supplies the bump parameters, and StartShake and StopShake
 * toggle shaking. Every frame ends by sending the camera to each MoveNotify receiver.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public float Distance = 6.0f;
	public float Height = 0.8f;
	public float HeightDamping = 2.0f;
	public float RotationDamping = 3.0f;
    public float AutoRotateAngularSpeed = 10.0f;
	
	public Transform Target;

	[System.Serializable]
	public struct CamMoveNotify
	{
		public GameObject Receiver;
		public string FunctionName;
		public void SendMessage(Camera camera)
		{
			// Entries without a receiver or function name are skipped silently.
			if(Receiver == null || string.IsNullOrEmpty(FunctionName))
				return;
			
			Receiver.SendMessage(FunctionName, camera, SendMessageOptions.DontRequireReceiver);
		}
	}

	public CamMoveNotify[] MoveNotify ;
	
	[System.Serializable]
	public struct RoadBumpSettings
	{
		public float roadBumpinessTime;
		public float bumpinessImpulse;
		public float bumpinessDamp;
		public bool isShaking;
	}
	
	Transform trackOther = null;
	/// <summary>
	/// Remaining transition angle, counted down from PI to 0; pinnedDirection holds the camera
	/// forward captured when the countdown starts.
	/// </summary>
	float trackTransitionAnim = 0;
	Vector3 pinnedDirection;
    public float ChangeTrackingSpeed = 0.5f;
    public bool AutoRotateAroundTarget
    {
        get;
        set;
    }

	public void SetTrackOther(Transform trackOther)
	{
		this.trackOther = trackOther;
		// Setting exactly PI starts a fresh transition, and LateUpdate treats that exact value as
		// the frame on which to pin the current forward.
		trackTransitionAnim = trackOther != null ? Mathf.PI : 0;
	}
	
	float currentTime = 0f;
	Vector3 m_bumpedRotation;
	Vector3 m_initialRotation;
	public RoadBumpSettings m_roadBumpSettings;
	

	void LateUpdate ()
	{
		// Early out if we don't have a target
		if (Target == null)
			return;
        if (!AutoRotateAroundTarget)
        {
            bool moved = false;

            if (trackOther != null)
            {
                Vector3 trackTarget = Target.position;
                Vector3 dir = trackOther.position - trackTarget;
                float trackDist = dir.magnitude;

                // The other transform is framed only when it is farther than half of Distance (3
                // units at Distance 6); otherwise the chase branch runs.
                if (trackDist > Distance * 0.5f)
                {
                    // tan(PI/9) is about 0.364, so at 10 units away the aim point drops about 3.64
                    // below the other transform, tilting the view downward.
                    float aimDrop = trackDist * Mathf.Tan(Mathf.PI / 9);
                    dir = trackOther.position - Vector3.up * aimDrop - trackTarget;

                    dir.Normalize();

                    if (trackTransitionAnim > 0)
                    {
                        if (trackTransitionAnim == Mathf.PI)
                        {
                            pinnedDirection = transform.forward;
                        }
                        // The angle falls by PI times ChangeTrackingSpeed per second, so at 0.5
                        // the transition lasts 2 seconds.
                        trackTransitionAnim = Mathf.Clamp(trackTransitionAnim - Mathf.PI * ChangeTrackingSpeed * Time.deltaTime, 0, Mathf.PI);
                        if (trackTransitionAnim > 0)
                        {
                            // (cos+1)/2 rises smoothly from 0 at PI to 1 at 0, easing from the
                            // pinned direction to the live one.
                            dir = Vector3.Slerp(pinnedDirection, dir, (Mathf.Cos(trackTransitionAnim) + 1) / 2);
                        }
                    }
                    // Puts the camera Distance back along dir, so Target sits between the camera
                    // and the other transform.
                    transform.position = trackTarget - dir * Distance;

                    moved = true;
                }
            }

            if (!moved)
            {
                float wantedRotationAngle = Target.eulerAngles.y;
                float wantedHeight = Target.position.y + Height;

                float currentRotationAngle = transform.eulerAngles.y;
                float currentHeight = transform.position.y;

                // Damp the rotation around the y-axis
                currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, RotationDamping * Time.deltaTime);

                // Damp the height
                currentHeight = Mathf.Lerp(currentHeight, wantedHeight, HeightDamping * Time.deltaTime);

                // Convert the angle into a rotation
                Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

                // Set the position of the camera on the x-z plane to:
                // distance meters behind the target
                transform.position = Target.position;
                // The rotation has only yaw, so this offset is horizontal, and the height is
                // applied separately below.
                transform.position -= currentRotation * Vector3.forward * Distance;

                // Set the height of the camera
                Vector3 p = transform.position;
                p.y = currentHeight;
                transform.position = p;
            }

            
        }
        else
        {
            Vector3 target = Target.position;

            Vector3 pos = transform.position;
            float dist = Vector3.Distance(pos, target);
            // Rotates the forward vector about world Y by AutoRotateAngularSpeed times
            // Useful.RealDT degrees and keeps the same distance, which moves the camera around the
            // target.
            transform.position = target - Quaternion.Euler(0f, AutoRotateAngularSpeed * Useful.RealDT, 0) * transform.forward * dist;
        }

        if (m_roadBumpSettings.isShaking)
        {
            // Each time roadBumpinessTime seconds pass, a roll impulse is added to the z angle.
            if (currentTime > m_roadBumpSettings.roadBumpinessTime)
            {
                int index = UnityEngine.Random.Range(0, 1);
                m_bumpedRotation.z += m_roadBumpSettings.bumpinessImpulse;
                currentTime = 0f;

            }
            // Because m_bumpedRotation is re-read from the applied rotation below, each frame
            // moves a bumpinessDamp times deltaTime fraction closer to the rest rotation.
            transform.rotation = Quaternion.Euler(Vector3.Lerp(m_bumpedRotation, m_initialRotation, m_roadBumpSettings.bumpinessDamp * Time.deltaTime));

            currentTime += 1f * Time.deltaTime;
        }
        else
        {
            transform.LookAt(Target);
            // Stores the unshaken rotation as the rest pose that shaking eases back to.
            m_initialRotation = transform.rotation.eulerAngles;
        }
        m_bumpedRotation = transform.rotation.eulerAngles;

		
		foreach(CamMoveNotify notify in MoveNotify)
			notify.SendMessage(camera);
	}

	public void LoadRoadSettings(RoadBumpSettings roadBumpSetting)
	{
		m_roadBumpSettings = roadBumpSetting;
	}
	

	public void StartShake()
	{
		m_roadBumpSettings.isShaking = true;
	}

	public void StopShake()
	{
		m_roadBumpSettings.isShaking = false;
	}
	
}

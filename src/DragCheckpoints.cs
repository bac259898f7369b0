/*
 * Each frame, keeps two checkpoint transforms on either side of this object, 100 units above it,
 * facing its forward direction.
 */
using UnityEngine;

public class DragCheckpoints : MonoBehaviour {

    public Transform m_firstCP;
    public Transform m_lastCP;

    Vector3 m_relativePos;

	// Use this for initialization
	void Start () {
        // Half the start-time gap from last to first; e.g. first (10,0,0), last (0,0,0) gives
        // (5,0,0). Fixed afterwards, in world axes, so it does not rotate with this object.
        m_relativePos = (m_firstCP.position - m_lastCP.position) / 2;
	}
	
	// Update is called once per frame
	void Update () {
        ChangeTranform(m_firstCP, m_relativePos);
        // The opposite offset keeps both checkpoints symmetric about this object.
        ChangeTranform(m_lastCP, -m_relativePos);
	}

    public void ChangeTranform(Transform targetTransform, Vector3 dist)
    {
        // The world-space offset is applied without this object's rotation, plus 100 units up.
        targetTransform.position = transform.position + dist + new Vector3(0, 100, 0);
        targetTransform.forward = transform.forward;

    }
}

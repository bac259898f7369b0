using UnityEngine;

/// <summary>
/// Keeps the water plane under the main camera, at its own height.
/// </summary>
public class WaterplaneFollow : MonoBehaviour
{
    /// <summary>How fast the plane catches up with the camera (per second).</summary>
    public float FollowSpeed = 2f;

    void LateUpdate()
    {
        if (Camera.main == null)
            return;

        transform.position = Vector3.Lerp(transform.position, UnderCamera(), Mathf.Clamp01(FollowSpeed * Useful.RealDT));
    }

    /// <summary>
    /// Moves the plane under the camera at once.
    /// </summary>
    public void Reset()
    {
        if (Camera.main != null)
            transform.position = UnderCamera();
    }

    Vector3 UnderCamera()
    {
        Vector3 camPos = Camera.main.transform.position;
        return new Vector3(camPos.x, transform.position.y, camPos.z);
    }
}

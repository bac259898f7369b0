/*
 * Orbits the camera around a target with the mouse. Start takes yaw and pitch from the current
 * rotation. Each LateUpdate adds the mouse movement, clamps the pitch, and places the camera
 * distance units behind the target along that rotation.
 */
using UnityEngine;


public class OrbitCam_Simple : MonoBehaviour {


    public Transform target;

    public float distance = 10.0f;

    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    private float x = 0.0f;
    private float y = 0.0f;

    void Start() {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        // DeltaAngle turns a stored pitch of 350 into -10, so the clamp to yMinLimit..yMaxLimit
        // works on signed angles.
        y = Mathf.DeltaAngle(0, angles.x);

        // Make the rigid body not change rotation
        if (rigidbody)
            rigidbody.freezeRotation = true;
    }
 

    /// <summary>
    /// LateUpdate runs after all Update calls, so the camera follows the target's position for this
    /// frame.
    /// </summary>
    void LateUpdate() {
        if (target) {
            x += Input.GetAxis("Mouse X") * xSpeed * Time.deltaTime;
            y -= Input.GetAxis("Mouse Y") * ySpeed * Time.deltaTime;

            y = ClampAngle(y, yMinLimit, yMaxLimit);


            transform.rotation = Quaternion.Euler(y, x, 0);
            transform.position = (Quaternion.Euler(y, x, 0) * new Vector3(0.0f, 0.0f, -distance) + target.position);
        }
    }
    /// <summary>
    /// Wraps once by 360 and then clamps; -370 becomes -10 before clamping.
    /// </summary>
    static float ClampAngle(float angle, float min, float max) {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }

}

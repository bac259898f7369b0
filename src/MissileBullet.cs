using UnityEngine;

public class MissileBullet : MonoBehaviour
{
    public float m_lifeTime;
    Rigidbody m_rigidBody;

    // Use this for initialization
    void Start()
    {
        Destroy(this.gameObject, m_lifeTime);  //destroy itself after lifetime is up
        m_rigidBody = this.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // Zero velocity has no direction, so the last heading is kept.
        if (m_rigidBody.velocity != Vector3.zero)
            transform.forward = m_rigidBody.velocity;
    }
}

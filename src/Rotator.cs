using UnityEngine;

public class Rotator : MonoBehaviour
{
    // Degrees per second around each local axis.
    public Vector3 m_Speed = new Vector3(0f, 0f, 180f);

    void Update()
    {
        transform.Rotate(m_Speed * Time.deltaTime);
    }
}

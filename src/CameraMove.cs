/*
 * Orbits the world origin about the vertical axis at 20 degrees per second.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    void Awake()
    {
        
    }

    void LateUpdate()
    {
        transform.RotateAround(Vector3.zero, Vector3.up, 20f * Time.deltaTime);
    }
}

/*
 * Raises a "gyro" pause event once this object's local rotation moves far enough from identity,
 * and a play event once it returns, while updating the HUD every frame.
 */
using UnityEngine;

public class GyroController : MonoBehaviour
{
    private GameObject hud;

    public static float dot;
    public static bool forcePause;

    void Start ()
    {
        if (hud == null)
        {
            hud = GameObject.Find ("UIHUD").gameObject;
        }
        forcePause = false;
    }

    void Update ()
    {
        // Dot with identity is the quaternion's w: 1 at rest, and about 0.71 after a 90° turn,
        // which crosses the 0.75 threshold.
        dot = Quaternion.Dot(transform.localRotation, Quaternion.identity);
        if (!forcePause && dot <= 0.75f)
        {
            EventManager.TriggerEvent("gyro", "pause");
            // The flag limits each crossing to a single event.
            forcePause = true;
        }
        else if (forcePause && dot > 0.75f)
        {
            EventManager.TriggerEvent("gyro", "play");
            forcePause = false;
        }
        hud.GetComponent<UIHUD>().ShowStatus(dot);
    }
}

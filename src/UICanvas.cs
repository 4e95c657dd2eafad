using UnityEngine;

/// <summary>
/// Keeps a canvas facing the reference camera and, if autoRotate is on, drifts it toward a point
/// distance units straight ahead.
/// </summary>
public class UICanvas : MonoBehaviour
{
    // References
    public Transform reference;

    // Auto rotation
    public bool autoRotate = false;
    private Vector3 target;

    // UI distance
    public int distance = 100;

    // Start is called before the first frame update
    private void Start()
    {
        // Get references
        if (reference == null)
        {
            reference = GameObject.Find("MainCamera").transform;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Rotate to face camera
        transform.rotation = Quaternion.LookRotation(reference.forward, reference.up);

        // Rotate action
        if (autoRotate)
        {
            // Target position
            target = reference.transform.position + reference.transform.forward * distance;

            // Set panel destination
            transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 5.0f);
        }
    }
}

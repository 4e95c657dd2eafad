using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    // serialize fields
    public int distance = 10;
    public float timeout = 1f;
    public float radius = 0.1f;
    public Animator anim;

    // private variables
	private Transform center;
	private SphereCollider col;
    private LayerMask raycastLayers;

    // public variables
	public bool target;

	// private methods
	void Start()
    {
        // Every layer but Cameras; the mask is passed to Raycast as its layer mask.
        raycastLayers = ~(1 << LayerMask.NameToLayer("Cameras"));
        center = transform.Find ("CameraAdaptor/MainCamera");
		col = gameObject.GetComponent<SphereCollider> ();
		col.radius = radius;

        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
	}

	void Update ()
    {
        RaycastHit hit;
        // The ray starts at the main camera, and its length is capped by the distance argument,
        // not by the direction's magnitude.
        Ray ray = new Ray(center.position, center.forward * distance);
        Debug.DrawRay(center.position, center.forward * distance, Color.yellow);
        // Only colliders tagged "Target" receive the Targeting message; any other hit, or no hit,
        // clears the target flag.
        if (Physics.Raycast(ray, out hit, distance, raycastLayers) && hit.collider.tag.Equals("Target"))
        {
            hit.transform.SendMessage("Targeting");
        }
        else
        {
            target = false;
        }
    }

    /// <summary>
    /// The volume's tag names the event and its name the element: entering an "area" volume
    /// "switch" raises "switch-inside" with 1, leaving it "switch-outside" with 0.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        EventManager.TriggerEvent(other.tag, other.name + "-inside", 1);
    }

    void OnTriggerExit(Collider other)
    {
        EventManager.TriggerEvent(other.tag, other.name + "-outside", 0);
    }
}

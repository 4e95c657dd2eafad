/*
 * Base for world-space signals that decide every frame whether their marker can be seen. Awake
 * finds the camera, marker, panel, line, audio source and the two depth meters, hides the panel
 * and subscribes HandleHotspotEvent to hotspot events. LateUpdate sets isVisible from camera
 * distance, viewport position and a depth comparison, and the occluded and visible states each
 * have to hold for half a second. Subclasses read isVisible in their Update and override Show,
 * Hide and HandleHotspotEvent.
 */
using UnityEngine;

public class UISignal : MonoBehaviour
{
    // GameObject references
    public GameObject reference, panel, marker;

    // Reference camera
    protected string titleText;
    protected Camera cam;
    protected Transform parent;

    protected LineRenderer line;
    protected Animator anim;
    protected AudioSource audioSource;

    // Distance from marker

    protected float minDistance = 2.0f;
    protected float maxDistance = 20.0f;

    // State control
    protected bool isVisible;
    private bool inViewport, isOccluded;
    private float distance;
    private float timeOccluded, timeVisible;

    // Depth values
    private float markerDepth, sceneDepth;
    private PostProcessDepthGrayscale markerDepthMeter, sceneDepthMeter;

    // Position weight
    public float positionWeight = 2.0f;

    // Collision
    public Vector3 collisionVector = Vector3.zero;

    /// <summary>
    /// Awake runs when the object is created, so references are ready for Setup or Show called
    /// right after instantiation.
    /// </summary>
    private void Awake()
    {
        // Get references
        if (reference == null)
        {
            reference = GameObject.Find("MainCamera");
        }

        if (marker == null)
        {
            Transform markerTransform = transform.Find("Marker");
            if (markerTransform != null)
            {
                marker = markerTransform.gameObject;
            }
        }

        if (panel == null)
        {
            Transform panelTransform = transform.Find("Panel");
            if (panelTransform != null)
            {
                panel = panelTransform.gameObject;
            }
        }

        anim = GetComponent<Animator>();

        cam = reference.GetComponent<Camera>();

        // The panel must have a Line child with a LineRenderer, and the line starts hidden.
        line = panel.transform.Find("Line").GetComponent<LineRenderer>();
        line.enabled = false;

        sceneDepthMeter = GameObject.Find("SceneDepthCamera").GetComponent<PostProcessDepthGrayscale>();
        markerDepthMeter = GameObject.Find("MarkerDepthCamera").GetComponent<PostProcessDepthGrayscale>();


        panel.SetActive(false);
        isVisible = false;

        if (audioSource == null)
        {
            audioSource = panel.GetComponent<AudioSource>();
        }

        // Add listener
        EventManager.StartListening("hotspot", HandleHotspotEvent);
    }

    private void LateUpdate()
    {
        // Check camera distance

        distance = (transform.position - cam.transform.position).magnitude;

        // Distance is measured from this object, not from the marker; outside the default range of
        // 2 to 20 units the marker is hidden and the signal becomes invisible at once.
        if (distance > maxDistance || distance < minDistance)
        {
            marker.gameObject.SetActive(false);

            inViewport = false;
            isVisible = false;
        }
        else
        {
            marker.gameObject.SetActive(true);

            // Check viewport state
            Vector3 screenPoint = cam.WorldToViewportPoint(marker.transform.position);

            // The marker must sit in the central 90 percent of the viewport, so x 0.03 fails, and
            // its view depth must also fall inside the distance range.
            inViewport = screenPoint.x >= 0.05f && screenPoint.x <= 0.95f
                       && screenPoint.y >= 0.05f && screenPoint.y <= 0.95f
                       && screenPoint.z < maxDistance && screenPoint.z > minDistance;

            // Check occlusion state

            markerDepth = markerDepthMeter.GetDepthAtWorldPoint(marker.transform.position);
            sceneDepth = sceneDepthMeter.GetDepthAtWorldPoint(marker.transform.position);

            // Counts as unobstructed when the marker reading exceeds the scene reading or either
            // meter returns -1.
            bool open = (markerDepth > sceneDepth || markerDepth == -1.0f || sceneDepth == -1.0f);
            if (!open)
            {
                timeOccluded += Time.deltaTime;
            }
            else
            {
                timeOccluded = 0.0f;
            }

            // The closed state must hold for half a second before it counts, which filters
            // single-frame depth flicker.
            isOccluded = !open && (timeOccluded >= 0.5f);

            bool visible = inViewport && !isOccluded;
            if (visible)
            {
                timeVisible += Time.deltaTime;
            }
            else
            {
                timeVisible = 0.0f;
            }

            // At 60 frames per second this needs about 30 consecutive visible frames before
            // subclasses open their panels.
            isVisible = visible && (timeVisible >= 0.5f);
        }

    }

    public void SetMarkerPosition(Vector3 position)
    {
        marker.transform.position = position;
    }

    public Vector3 GetMarkerPosition()
    {
        return marker.transform.position;
    }

    public void SetTitle(string txt)
    {
        titleText = txt;
    }

    public void SetMinDistance(float distance)
    {
        minDistance = distance;
    }

    public void SetMaxDistance(float distance)
    {
        maxDistance = distance;
    }

    public virtual void Show()
    {

    }

    public virtual void Hide()
    {

    }

    public virtual void HandleHotspotEvent(string name, int val)
    {

    }

    /// <summary>
    /// Logs the tag of each collider that stays inside this object's trigger, once per physics
    /// step.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        Debug.Log(other.tag);
    }
}

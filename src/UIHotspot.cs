/*
 * Shows a hotspot info panel that floats in front of the camera while the user looks toward its
 * marker. The setters store text and image paths, and Setup copies them, with the title held by
 * UISignal, into the UI and the RemoteImage. Show needs the base class's isVisible, which UISignal
 * works out in LateUpdate. It raises a hotspot show event that every UISignal receives, so labels
 * and targets block themselves; Hide raises the matching hide event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHotspot : UISignal
{
    // References
    public Text title, payload;
    public Image image;
    private Vector3 target;
    public RemoteImage remoteImage;

    // State
    private bool isShown;
    private float timeShown;

    // References
    private string payloadText;
    private string imageDefault, imageLocal, imageURL;

    private void Update()
    {
        if (isShown)
        {
            // Counts time on screen; Hide refuses to close the panel until this exceeds one
            // second.
            timeShown += Time.deltaTime;

            // Target position
            target = (reference.transform.position + reference.transform.forward * 100);

            // Set panel destination
            panel.transform.position = Vector3.Lerp(panel.transform.position, target, Time.deltaTime * 5.0f);

            // Check distance to camera axis

            float distanceToAxis = Vector3.Dot((marker.transform.position - reference.transform.position).normalized, reference.transform.forward);
            // The value is the cosine of the angle between the view direction and the direction to
            // the marker, so below 0.8 means the marker is more than about 37 degrees off centre;
            // before one second has passed Hide ignores the call, and it is retried on the next
            // frame.
            if (distanceToAxis < 0.8f)
            {
                Hide();
            }

        }
        else
        {
            timeShown = 0.0f;
        }
    }

    /// <summary>
    /// Call after the setters and SetTitle, since it copies the stored strings; it also activates
    /// the panel.
    /// </summary>
    public void Setup(Transform parent)
    {
        // Set title
        title.text = titleText;

        // Set text
        payload.text = payloadText;

        // Enable panel
        panel.SetActive(true);

        // Setup images
        if (remoteImage == null)
        { 
            remoteImage = GetComponentInChildren<RemoteImage>();
        }

        remoteImage.imageDefault = imageDefault;
        remoteImage.imageLocal = imageLocal;
        remoteImage.imageURL = imageURL;

        // Assign parent
        this.parent = parent;
    }

    public void SetPayload(string txt)
    {
        payloadText = txt;
    }

    public void SetDefaultImage(string img)
    {
        imageDefault = img;
    }

    public void SetLocalImage(string img)
    {
        imageLocal = img;
    }

    public void SetImageURL(string url)
    {
        imageURL = url;
    }

    public override void Show()
    {
        if (isVisible && !isShown)
        {
            // Put canvas in front of the camera
            panel.transform.rotation = Quaternion.LookRotation(reference.transform.forward, reference.transform.up);
            panel.transform.position = reference.transform.position + reference.transform.forward * 100;

            // Enable UI panel
            if (!panel.activeSelf)
            {
                panel.SetActive(true);
            }
            
            // Trigger open event
            if (anim)
            {
                anim.SetBool("Open", true);
            }

            isShown = true;           

            // Sound
            if (audioSource != null)
            {

                audioSource.Play();
            }

            // Trigger screen dimming
            EventManager.TriggerEvent("hotspot", "show", 1);
        }
    }

    public override void Hide()
    {
        if (isShown && timeShown > 1.0f)
        {
            // Trigger close event
            if (anim)
            {
                anim.SetBool("Open", false);
            }

            isShown = false;

            // Trigger screen recovery
            EventManager.TriggerEvent("hotspot", "hide", 1);
        }
    }

    public override void HandleHotspotEvent(string name, int val)
    {

    }

}

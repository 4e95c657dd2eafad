/*
 * Works like UILabel: Update opens the panel once UISignal's LateUpdate reports the marker visible
 * and no hotspot is open, and closes it when either changes. While open, the panel drifts toward a
 * point beside the marker and a line links the two. It raises the same label show and hide events
 * as UILabel. HandleHotspotEvent, reached through the base class's hotspot listener, toggles
 * isBlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITarget : UISignal
{
    // References
    public Text payload;
    private Vector3 target;

    // State
    private bool isShown;
    private bool isBlocked;
    private float timeShown;

    // Update is called once per frame
    private void Update()
    {
        if (isShown)
        {
            // Hide only acts once timeShown is above zero, which it is not on the first frame
            // after Show, so the panel stays open for at least that frame.
            if (!isVisible || isBlocked)
            {
                Hide();
            }

            timeShown += Time.deltaTime;

            Vector3 view = cam.transform.forward;
            Vector3 origin = cam.transform.position;

            Ray axis = new Ray(origin, view);
            Vector3 intersection = axis.origin + axis.direction * Vector3.Dot(axis.direction, (marker.transform.position - axis.origin));

            Vector3 dif = intersection - marker.transform.position;
            // The pull toward the view axis grows with the marker's offset up to 4 units: at 1
            // unit shift is 0.25, which with positionWeight 2 moves the aim point half a unit.
            float shift = Mathf.Clamp01(dif.magnitude / 4.0f);

            Vector3 screenPoint = cam.WorldToScreenPoint(marker.transform.position + dif.normalized * shift * positionWeight - collisionVector * 0.1f);
            target = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 100));

            // Closes a share of the remaining gap equal to deltaTime times 2 each frame, about 3
            // percent at 60 frames per second, so the panel trails smoothly.
            panel.transform.position = Vector3.Lerp(panel.transform.position, target, Time.deltaTime * 2.0f);

            UpdateLine();
        }
        else
        {
            if (isVisible && !isBlocked)
            {
                Show();
            }

            timeShown = 0.0f;
        }
    }

    public void Setup(Transform parent)
    {
        // Set title
        payload.text = titleText;

        // Assign parent
        this.parent = parent;
    }

    public override void Show()
    {
        if (!isShown)
        {
            // Set panel position closer to the camera
            Vector3 screenPoint = cam.WorldToScreenPoint(marker.transform.position);
            // On opening, the panel jumps straight to the marker's screen position at depth 100,
            // so it does not slide in from an old spot.
            target = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 100.0f));
            panel.transform.position = target;

            // Enable UI panel
            panel.SetActive(true);

            // Trigger open event
            if (anim)
            {
                anim.SetBool("Open", true);
            }

            // Enable marker light
            marker.SetActive(true);

            // Update line
            UpdateLine();
            line.enabled = true;

            isShown = true;

            // Sound
            if (audioSource != null)
            {
                audioSource.Play();
            }

            // Trigger screen dimming
            EventManager.TriggerEvent("label", "show", 1);
        }
    }

    public override void Hide()
    {
        if (isShown && timeShown > 0.0f)
        {
            // Trigger close event
            if (anim)
            {
                anim.SetBool("Open", false);
            }

            // Disable marker light
            marker.SetActive(false);

            // Dissable line
            line.enabled = false;

            isShown = false;

            // Trigger screen recovery
            EventManager.TriggerEvent("label", "hide", 1);
        }

    }

    private void UpdateLine()
    {
        // Update line
        Vector3 from = marker.transform.position;
        Vector3 to = panel.transform.position;

        line.SetPosition(0, from);
        line.SetPosition(1, to);
    }

    public override void HandleHotspotEvent(string name, int val)
    {
        if (name.Equals("show"))
        {
            isBlocked = true;
        }
        else if (name.Equals("hide"))
        {
            isBlocked = false;
        }
    }
}

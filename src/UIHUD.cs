using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Heads-up display that faces the camera and hosts the status dot, indication notifications and a
/// debug text.
/// </summary>
public class UIHUD : MonoBehaviour
{
    // References
    public Transform reference;

    // UI Canvas
    public UICanvas canvas;

    // Scene controller
    public SceneController controller;

    // Distance
    private int distance;

    // Scene components
    private GameObject status;
    private GameObject indication;
    private GameObject guide;
    private GameObject debug;

    // Countdown
    private CountDown timer;

    // Start is called before the first frame update
    private void Start()
    {
        // Get references
        if (controller == null)
        {
            controller = GameObject.Find("SceneController").GetComponent<SceneController>();
        }

        if (canvas == null)
        {
            canvas = gameObject.GetComponent<UICanvas>();
        }

        if (reference == null)
        {
            reference = GameObject.Find("MainCamera").transform;
        }

        // Setup canvas distance from camera
        distance = canvas.distance;

        // Initialize elements pointers
        status = transform.Find("Group/Status").gameObject;
        indication = transform.Find("Group/Indication").gameObject;
        debug = transform.Find("Group/Debug").gameObject;

        // Show status, hide debug
        status.SetActive(true);
        debug.SetActive(false);

        // Applies the current mode once at start.
        SetStereoMode(SceneController.stereoMode);
    }

    // Update is called once per frame
    private void Update()
    {
        // Rotate to face camera
        transform.rotation = Quaternion.LookRotation(reference.forward, reference.up);
    }

    /// <summary>
    /// In stereo the canvas floats in front of the head; otherwise it stays where it is.
    /// </summary>
    public void SetStereoMode(bool stereo)
    {
        canvas.autoRotate = stereo;
    }

    /// <summary>
    /// id is a path under this transform; an unknown path throws because Find returns null.
    /// </summary>
    private void DisplayElement(string id, bool active)
    {
        transform.Find(id).gameObject.SetActive(active);
    }

    // Status

    private void SetStatus(float shift)
    {
        string id = "Group/Status";
        transform.Find(id + "/Dot").GetComponent<RectTransform>().localScale = new Vector3(shift, shift, shift);
        // Exact float comparison works because shift is assigned the literal 1.0 in the low-dot
        // branch; 0.75 itself also yields exactly 1.
        transform.Find(id + "/Sign").gameObject.SetActive(shift == 1.0f);
    }

    /// <summary>
    /// dot is expected to be a cosine between view directions. Below 0.75 the dot is full size and
    /// the sign is shown; above it the dot shrinks linearly to zero at 1.0, e.g. dot 0.9 gives 4 ×
    /// 0.1 = 0.4.
    /// </summary>
    public void ShowStatus(float dot)
    {
        // Calculate shift

        float shift = 0.0f;
        if (dot < 0.75f)
        {
            shift = 1.0f;
        }
        else
        {
            shift = Mathf.Clamp01(4*(1.0f - dot));
        }

        DisplayElement("Group/Status", true);
        SetStatus(shift);
    }

    public void HideStatus()
    {
        DisplayElement("Group/Status", false);
    }

    // Indication

    private void SetIndication(string text, int fontSize)
    { 
        string id = "Group/Indication";

        DisplayElement(id, true);
        transform.Find(id).gameObject.GetComponentInChildren<Text>().text = text;
        transform.Find(id).gameObject.GetComponentInChildren<Text>().fontSize = fontSize;
    }

    /// <summary>
    /// Forwards to the UINotification under Group/Indication; does nothing if none is found there.
    /// </summary>
    public void ShowIndication(string text, int fontSize, float seconds = 10.0f)
    {
        string id = "Group/Indication";
        UINotification notification = transform.Find(id).gameObject.GetComponentInChildren<UINotification>(true);
        if (notification != null)
        {
            notification.ShowNotification(text, fontSize, seconds);
        }
    }

    public void HideIndication()
    {
        string id = "Group/Indication";
        UINotification notification = transform.Find(id).gameObject.GetComponentInChildren<UINotification>(true);
        if (notification != null)
        {
            notification.HideNotification();
        }
    }

    // Debug

    public void DisplayDebug(string text)
    { 
        debug.SetActive(true);
        debug.GetComponentInChildren<Text>().text = text;
    }

    public void HideDebug()
    {
        debug.SetActive(false);
    }

    private void SetSelector(bool selected)
    { 
        transform.Find("Group/Selector/Mark").gameObject.SetActive(selected);
    }

    // Selector

    /// <summary>
    /// Shows the selector while a target is being chosen; selected adds its mark.
    /// </summary>
    public void ShowSelector(bool selected)
    { 
        DisplayElement("Group/Selector", true);
        SetSelector(selected);
    }

    public void HideSelector()
    {
        DisplayElement("Group/Selector", false);
    }
}

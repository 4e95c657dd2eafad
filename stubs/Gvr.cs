// Stand-in for the Google VR SDK (global namespace): GvrViewer records and logs the VR mode it is given;
// GvrPointerGraphicRaycaster is the gaze pointer's UI raycaster (a plain component here).
using UnityEngine;
using UnityEngine.UI;

public class GvrViewer : MonoBehaviour
{
    /// <summary>The viewer in the scene (set in its Awake), or null.</summary>
    public static GvrViewer Instance { get; private set; }

    private bool vrModeEnabled;

    public bool VRModeEnabled
    {
        get { return vrModeEnabled; }
        set { vrModeEnabled = value; Debug.Log("GvrViewer: VRModeEnabled = " + value); }
    }

    void Awake() { Instance = this; }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}

public class GvrPointerGraphicRaycaster : GraphicRaycaster { }

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Uses only the Unity UI raycaster outside headset mode and only the Google VR pointer raycaster
/// in it, rechecked every frame.
/// </summary>
public class UIRaycasterController : MonoBehaviour
{
    // References
    public GraphicRaycaster raycaster;
    public GvrPointerGraphicRaycaster raycasterVR;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (raycaster)
        {
            raycaster.enabled = !SceneController.stereoMode;
        }

        if (raycasterVR)
        {
            raycasterVR.enabled = SceneController.stereoMode;
        }
    }
}

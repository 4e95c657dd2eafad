using UnityEngine;

/// <summary>
/// Depth meter of a camera: answers the grayscale depth the camera rendered at a world point's
/// screen position.
/// </summary>
public class PostProcessDepthGrayscale : MonoBehaviour
{
    // Depth image read back from the camera's render; empty until something renders it
    public Texture2D depthTexture;

    // Reference camera
    private Camera cam;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    /// <summary>
    /// -1 when the point is outside the camera's view or nothing has been rendered.
    /// </summary>
    public float GetDepthAtWorldPoint(Vector3 point)
    {
        Vector3 viewportPoint = cam.WorldToViewportPoint(point);

        bool inView = viewportPoint.z > 0 && viewportPoint.x >= 0 && viewportPoint.x <= 1
                   && viewportPoint.y >= 0 && viewportPoint.y <= 1;
        if (depthTexture == null || !inView)
        {
            return -1.0f;
        }

        return depthTexture.GetPixelBilinear(viewportPoint.x, viewportPoint.y).grayscale;
    }
}

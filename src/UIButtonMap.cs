using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Minimap button that toggles between its layout size and maxSize with an eased animation, pausing
/// the scene while enlarged.
/// </summary>
public class UIButtonMap : UIButton
{
    /// <summary>
    /// Width read from the RectTransform in Start; the button is treated as square, so height
    /// follows width during animation.
    /// </summary>
    private float baseSize;
    public float maxSize = 256.0f;
    private float targetSize;
    private float currentSize;
    private bool grow, animating;
    private RectTransform renderRect;
    private SceneController sceneController;
    private CanvasRenderer canvasRenderer;

    // Start is called before the first frame update
    private new void Start()
    {
        // Get references
        if (cameraReference == null)
        {
            cameraReference = GameObject.Find("MainCamera").transform;
        }

        // Get SceneController
        sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();

        // Get the canvas component
        canvasRenderer = gameObject.GetComponent<CanvasRenderer>();

        // Get renderer transform
        renderRect = canvasRenderer.gameObject.GetComponent<RectTransform>();

        // Audio source
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        // Calculate base size
        baseSize = renderRect.sizeDelta.x;
        // Both sizes start equal, so Animate exits at once until a trigger changes targetSize.
        targetSize = baseSize;
        currentSize = baseSize;
    }

    /// <summary>
    /// text must hold at least two entries: index 0 goes to the left label, index 1 to the right.
    /// </summary>
    public void Setup(RenderTexture texture, string[] text)
    {
        // Set render texture
        transform.Find("Mask/Image").GetComponent<RawImage>().texture = texture;

        // Set text
        transform.Find("LeftText").GetComponent<Text>().text = text[0];
        transform.Find("RightText").GetComponent<Text>().text = text[1];
    }

    /// <summary>
    /// Click path, used only outside stereo mode; in a headset the gaze enter and exit handlers
    /// drive the map instead.
    /// </summary>
    public override void TriggerEvent()
    {
        // User event
        grow = !grow;
        // grow flips before this check, so a click in stereo mode still inverts the toggle state
        // without animating.
        if (!SceneController.stereoMode)
        {
            if (grow)
            {
                // Set target size
                targetSize = maxSize;

                
                // Never true here because the outer branch already requires non-stereo mode.
                if (SceneController.stereoMode)
                    targetSize = maxSize * 0.85f;

                // Trigger pause
                sceneController.Pause(false);

                // Play new sound on user action
                PlaySound();

                // Trigger screen darkening
                EventManager.TriggerEvent("minimap", "open", 0);
            }
            else
            {
                // Reset target size
                targetSize = baseSize;

                // Trigger play
                sceneController.Play(false);

                // Play new sound on user action
                PlaySound();

                // Trigger screen darkening
                EventManager.TriggerEvent("minimap", "close", 0);
            }

            // Start coroutine if not working
            if (!animating)
            {
                // The animating flag keeps a second coroutine from running when the user clicks
                // again mid-animation; the running one just picks up the new targetSize.
                animating = true;
                StartCoroutine(Animate());
            }
        }

    }

    /// <summary>
    /// Gaze enter enlarges the map in stereo mode, to 85% of maxSize, e.g. 256 becomes 217.6.
    /// </summary>
    public override void TriggerOnEnterEvent()
    {
        if (SceneController.stereoMode)
        {

            // Set target size
            targetSize = maxSize;

            if (SceneController.stereoMode)
                targetSize = maxSize * 0.85f;

            // Started without the animating flag, so quick enter/exit pairs can run several
            // Animate coroutines at once, all easing toward the same targetSize.
            StartCoroutine(Animate());
            // Trigger pause
            sceneController.Pause(false);

            // Play new sound on user action
            PlaySound();

            // Trigger screen darkening
            EventManager.TriggerEvent("minimap", "open", 0);
        }

    }

    public override void TriggerOnExitEvent()
    {
        if (SceneController.stereoMode)
        {
            // Reset target size
            targetSize = baseSize;
            StartCoroutine(Animate());

            // Trigger play
            sceneController.Play(false);

            // Play new sound on user action
            PlaySound();

            // Trigger screen darkening
            EventManager.TriggerEvent("minimap", "close", 0);
        }

    }


    /// <summary>
    /// Eases exponentially toward targetSize at rate 5 per second until within 0.01; at 60 fps each
    /// frame closes about 8% of the remaining gap.
    /// </summary>
    IEnumerator Animate()
    {
        while (Mathf.Abs(currentSize - targetSize) > 0.01f)
        {
            currentSize = Mathf.Lerp(currentSize, targetSize, Time.deltaTime * 5.0f);
            renderRect.sizeDelta = new Vector2(currentSize, currentSize);
            yield return 0;
        }
        animating = false;
    }
}

/*
 * Pauses the scene and plays the help animation, picking the "Fullscreen" or "Stereo" trigger from
 * the global stereo flag, then resumes the scene when AnimationEndsHandler runs; with help
 * switched off it resumes at once and deactivates itself.
 */
using UnityEngine;

public class UIHelp : MonoBehaviour
{
    // Animator
    public Animator anim;

    // State
    public bool skipHelp = false;

    // Scene controller
    private SceneController sceneController;

    // Start is called before the first frame update
    private void Start()
    {
        // Get Scene controller
        sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();

        // Get components
        if (anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }

        // Skip help
        if (skipHelp)
        {
            // Playing at ten times speed runs the animation through quickly, so skipHelp shortens
            // the help rather than bypassing it.
            anim.speed = 10.0f;
        }
    }

    public void AnimationEndsHandler()
    {
        sceneController.Play(false);
    }

    public void StartAnimation()
    {
        if (SceneController.showHelp)
        {
            // Pause scene
            sceneController.Pause(false);

            if (!SceneController.stereoMode)
            {
                anim.SetTrigger("Fullscreen");
            }
            else
            {
                anim.SetTrigger("Stereo");
            }
        }
        else
        {
            sceneController.Play(false);
            gameObject.SetActive(false);
        }
    }
}

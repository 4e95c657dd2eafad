using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen fade controller; fades wait for delay seconds, and the end of the fade animation hands
/// over to help or resumes playback.
/// </summary>
public class UIFader : MonoBehaviour
{
    // Reference
    public Animator anim;
    private SceneController sceneController;

    // UIHel reference
    public UIHelp helpUI;

    // Guide
    public GameObject guide;

    // State
    public float fadeSpeed = 0.5f;
    public float delay;
    public bool fadeOut, skip;

    // Show guide
    public bool showGuide;

    // Start is called before the first frame update
    private void Start()
    {
        // Get scene controller
        sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();

        // Get components
        if (anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }

        // Assign help UI
        if (helpUI == null)
        {
            helpUI = FindObjectOfType<UIHelp>();
        }

        // Show guides
        if (guide == null)
        {
            guide = transform.Find("Guide").gameObject;
        }
        guide.SetActive(showGuide);

        // Animator speed scales the whole fade clip, so 0.5 plays it at half speed.
        anim.speed = fadeSpeed;
    }

    /// <summary>
    /// Called from an animation event at the end of the fade. With help on but no UIHelp found,
    /// neither branch runs and the scene stays paused.
    /// </summary>
    public void AnimationEndsHandler()
    {
        if (SceneController.showHelp && helpUI != null)
        {
            helpUI.StartAnimation();
        }
        else if (!SceneController.showHelp)
        {
            sceneController.Play(false);
        }
    }

    public void ShowGuide()
    {
        showGuide = true;
        if (guide != null)
        {
            guide.SetActive(showGuide);
        }
    }

    public void HideGuide()
    {
        showGuide = false;
        if (guide != null)
        {
            guide.SetActive(showGuide);
        }
    }

    public void FadeOut()
    {
        fadeOut = true;
        // Started by name so both fades share the Delay routine; a pending delay is stopped, so
        // only the last call fades.
        StopCoroutine("Delay");
        StartCoroutine("Delay");
    }

    public void FadeIn()
    { 
        fadeOut = false;
        StopCoroutine("Delay");
        StartCoroutine("Delay");
    }

    IEnumerator Delay()
    { 
        yield return new WaitForSeconds(delay);
        if (!fadeOut)
        {
            anim.SetTrigger("FadeIn");
        }
        else
        {
            anim.speed = fadeSpeed;
            anim.SetTrigger("FadeOut");
        }
    }
}

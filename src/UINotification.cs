/*
 * Shows a timed text notification through an animator. Start closes the animator and deactivates
 * the object. ShowNotification updates the text, font size and timeout, and activates the object
 * and starts Show only if it is inactive. Show opens the animator, raises a notification show
 * event, waits for the timeout and starts Hide. Hide closes the animator, waits two seconds,
 * deactivates the object and raises a notification hide event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
    // Reference
    public Animator anim;
    public Text textObject;

    // State
    public float timeout = 0.0f;

    // Start is called before the first frame update
    private void Start()
    {
        if (anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }

        if (textObject == null)
        {
            textObject = gameObject.GetComponentInChildren<Text>();
        }

        if (anim != null)
        {
            anim.SetBool("Open", false);
        }

        gameObject.SetActive(false);
    }

    public void ShowNotification(string text, int fontSize, float seconds)
    {
        timeout = seconds;
        textObject.text = text;
        textObject.fontSize = fontSize;

        // Enble notification
        if (!gameObject.activeInHierarchy)
        { 
            // While the notification is already shown, only the text changes; the running wait
            // keeps the timeout it started with.
            gameObject.SetActive(true);
            StartCoroutine("Show");
        }
    }

    public void HideNotification()
    {
       StartCoroutine("Hide");
    }
 

    IEnumerator Show()
    {
        anim.SetBool("Open", true);

        // Trigger screen darkening
        EventManager.TriggerEvent("notification", "show", 1);

        yield return new WaitForSeconds(timeout);

        StartCoroutine("Hide");
    }

    IEnumerator Hide()
    {
        anim.SetBool("Open", false);
        yield return new WaitForSeconds(2.0f);

        gameObject.SetActive(false);

        // Trigger screen recovery
        EventManager.TriggerEvent("notification", "hide", 1);

    }
}

/*
 * Queues hints on a stack and shows them one at a time through an animator, so the most recently
 * queued hint appears first. Show loads the top hint into the title, payload and image fields and
 * starts ShowHint, or, if a hint is already up, waits until it is gone. ShowHint raises a hint
 * show event and hides the hint after its timeout. HideHint plays the hide trigger, waits a
 * second, then raises a hint hide event carrying the autoresume flag and clears isActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHint : MonoBehaviour
{

    // Reference
    public Animator anim;

    // Scene elements
    private Text title, payload;
    private Image image;

    // Time the hint will stay visible
    private float timeout;

    // Define what action is performed after the notification is displayed
    private bool autoresume;

    // Hint stack
    private Stack<Hint> hints = new Stack<Hint>();

    // Hint
    private Hint hint;

    /// <summary>
    /// True from the start of ShowHint until a second after hiding begins, so it also covers the
    /// hide animation and gates WaitAndShowHint.
    /// </summary>
    public bool isActive;

    // Start is called before the first frame update
    private void Start()
    {
        // Get components
        if (anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }

        title = transform.Find("Group/Title").GetComponent<Text>();
        image = transform.Find("Group/Image").GetComponent<Image>();
        payload = transform.Find("Group/Payload").GetComponent<Text>();

        // Clear hints
        hints.Clear();
    }

    // Update is called once per frame
    private void Update()
    { 
           
        // Rescaled every frame, so a change of stereo mode takes effect at once.
        if (SceneController.stereoMode)
        {
            transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }
        else
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }

    }

    public void SetHint(Hint item)
    {
        hints.Push(item);
    }

    public void SetHint(string id, string title, string payload, string image, float timeout = 10.0f)
    {
        Hint item = new Hint(id);
        item.Title = title;
        item.Payload = payload;
        item.Image = image;
        item.Timeout = timeout;
        // Hints built by this overload always ask to autoresume, so their hide event carries 1.
        item.Autoresume = true;

        hints.Push(item);
    }

    public Hint GetHint()
    {
        return hint;
    }

    private void LoadHint()
    {
        // With an empty stack nothing changes, so Show displays again the hint that was loaded
        // last.
        if (hints.Count > 0)
        {
            hint = hints.Pop();

            title.text = hint.Title;
            payload.text = hint.Payload;

            string path = hint.Image;
            // A bare file name is looked up in the tutorial images folder, so "swipe" becomes
            // "Images/Tutorial/swipe"; a path with a slash goes to Resources as it stands.
            if (!hint.Image.Contains("/"))
            { 
                path = "Images/Tutorial/" + hint.Image;
            }
            image.sprite = Resources.Load<Sprite>(path);

            timeout = hint.Timeout;
            autoresume = hint.Autoresume;
        }
    }

    public void Show()
    { 
        if (!isActive)
        {
            LoadHint();
            StartCoroutine("ShowHint");
        }
        else
        {
            StartCoroutine("WaitAndShowHint");
        }

    }

    public void Hide()
    {
        if (isActive)
        {
            StartCoroutine("HideHint");
        }

    }

    IEnumerator ShowHint()
    {
        
        anim.SetTrigger("show");
        EventManager.TriggerEvent("hint", "show", 1);

        isActive = true;
        Hint shown = hint;

        yield return new WaitForSeconds(timeout);

        // Skips auto-hide if the hint was already hidden, or another one shown, during the
        // timeout.
        if (isActive && hint == shown)
        {
            Hide();
        }

    }

    IEnumerator WaitAndShowHint()
    {
        yield return new WaitUntil(() => !isActive);
        LoadHint();
        StartCoroutine(ShowHint());
    }

    IEnumerator HideHint()
    {
        anim.SetTrigger("hide");
        yield return new WaitForSeconds(1.0f);

        EventManager.TriggerEvent("hint", "hide", autoresume ? 1 : 0);
        isActive = false;
    }
}

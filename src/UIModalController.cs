using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Dialog of the menu ("ModalCanvas"): one panel with a title, a payload, an optional image or input
/// field and up to two buttons. A button closes the panel, then runs its action (null does nothing);
/// a blocking panel has no buttons and only CancelModal closes it.
/// </summary>
public class UIModalController : Singleton<UIModalController> {

    public GameObject panel;
    public Text title;
    public Text payload;
    public GameObject image;
    public InputField input;
    public Button buttonPrimary;
    public Text buttonPrimaryText;
    public Button buttonSecondary;
    public Text buttonSecondaryText;

    private Action primaryAction;
    private Action secondaryAction;
    private Action<string> submitAction;

    public void DisplayInfoPanel (string title, string payload) {
        DisplayInfoPanel (title, payload, null, null, false, false);
    }

    public void DisplayInfoPanel (string title, string payload, Action primary) {
        DisplayInfoPanel (title, payload, primary, null, false, false);
    }

    /// <summary>
    /// showSecondary adds the secondary button; blocking shows no buttons at all.
    /// </summary>
    public void DisplayInfoPanel (string title, string payload, Action primary, Action secondary, bool showSecondary, bool blocking) {
        Display (title, payload, primary, secondary, null, showSecondary, blocking);
    }

    /// <summary>
    /// The primary button hands the typed text to submit; the secondary one only closes.
    /// </summary>
    public void DisplayInputPanel (string title, string payload, Action<string> submit) {
        Display (title, payload, null, null, submit, true, false);
        input.text = string.Empty;
        input.gameObject.SetActive (true);
    }

    public void DisplayImagePanel (string title, string payload, Action primary, Action secondary, bool showSecondary) {
        Display (title, payload, primary, secondary, null, showSecondary, false);
        image.SetActive (true);
    }

    public void DisplayBlockingPanel (string title, string payload) {
        DisplayInfoPanel (title, payload, null, null, false, true);
    }

    public void CancelModal () {
        panel.SetActive (false);
    }

    /// <summary>
    /// Overrides the secondary button's text until the next panel is displayed.
    /// </summary>
    public void SetButtonSecondaryText (string text) {
        buttonSecondaryText.text = text;
    }

    public void OnButtonPrimaryClick () {
        // Actions are taken before closing, since an action may display the next panel.
        Action action = primaryAction;
        Action<string> submit = submitAction;
        string text = input.text;
        CancelModal ();
        if (submit != null) {
            submit (text);
        } else if (action != null) {
            action ();
        }
    }

    public void OnButtonSecondaryClick () {
        Action action = secondaryAction;
        CancelModal ();
        if (action != null) {
            action ();
        }
    }

    private void Display (string titleText, string payloadText, Action primary, Action secondary, Action<string> submit, bool showSecondary, bool blocking) {
        primaryAction = primary;
        secondaryAction = secondary;
        submitAction = submit;

        title.text = titleText;
        payload.text = payloadText;
        image.SetActive (false);
        input.gameObject.SetActive (false);

        buttonPrimaryText.text = LanguageManager.GetValue ("accept");
        buttonSecondaryText.text = LanguageManager.GetValue ("cancel");
        buttonPrimary.gameObject.SetActive (!blocking);
        buttonSecondary.gameObject.SetActive (showSecondary && !blocking);

        panel.SetActive (true);
    }
}

using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Settings switch with an enabled and a disabled button: the clicked button runs its own action and
/// the toggle shows that state. Two-button sibling of UIButtonWidget.
/// </summary>
public class UIToggle : MonoBehaviour {

    public GameObject label;
    public GameObject buttonEnabled;
    public GameObject buttonDisabled;

    public bool active;
    private Color enabledColor = new Color32(228, 120, 37, 255);
    private Color disabledColor = new Color32(182, 68, 40, 255);

    public void SetLabel (string text) {
        label.GetComponent<Text>().text = text;
    }

    public void SetButtonEnabledText (string text) {
        buttonEnabled.GetComponentInChildren<Text>().text = text;
    }

    public void SetButtonDisabledText (string text) {
        buttonDisabled.GetComponentInChildren<Text>().text = text;
    }

    public void SetButtonEnabledAction (Action action) {
        SetButtonAction (buttonEnabled, true, action);
    }

    public void SetButtonEnabledAction (Action<string> action, string arg) {
        SetButtonAction (buttonEnabled, true, () => { action.Invoke(arg); });
    }

    public void SetButtonDisabledAction (Action action) {
        SetButtonAction (buttonDisabled, false, action);
    }

    public void SetButtonDisabledAction (Action<string> action, string arg) {
        SetButtonAction (buttonDisabled, false, () => { action.Invoke(arg); });
    }

    private void SetButtonAction (GameObject button, bool state, Action action) {
        Button b = button.GetComponent<Button>();
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(() => { OnButtonClick(state, action); });
    }

    /// <summary>
    /// The state is shown before the action runs, so the action can read it.
    /// </summary>
    private void OnButtonClick (bool state, Action action) {
        if (state) {
            Enable();
        } else {
            Disable();
        }
        action.Invoke();
    }

    /// <summary>
    /// The button of the current state takes the enabled colour, the other one the disabled colour.
    /// </summary>
    public void Enable () {
        active = true;
        buttonEnabled.GetComponent<Image>().color = enabledColor;
        buttonDisabled.GetComponent<Image>().color = disabledColor;
    }

    public void Disable () {
        active = false;
        buttonEnabled.GetComponent<Image>().color = disabledColor;
        buttonDisabled.GetComponent<Image>().color = enabledColor;
    }
}

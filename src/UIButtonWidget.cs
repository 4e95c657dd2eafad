/*
 * Drives a labelled button whose active flag and background tint follow the name of the object the
 * EventSystem reports as selected when it is clicked. Start resolves the EventSystem and the Label
 * and Button children, then enables the widget. Each SetButtonAction overload replaces all click
 * listeners with one that first updates the state and then runs the caller's action, so only the
 * latest action is kept.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UIButtonWidget : MonoBehaviour {

    private EventSystem eventSystem;

    public GameObject label;
    public GameObject button;

    public bool active;
    private Color enabledColor = new Color32(228, 120, 37, 255);
    private Color disabledColor = new Color32(182, 68, 40, 255);
      
    void Start () {
        // Needs a scene object named exactly "EventSystem"; the click handlers read its current
        // selection.
        eventSystem = GameObject.Find ("EventSystem").GetComponent<EventSystem> ();
        if (label == null) {
            // Children named "Label" and "Button" are looked up only when no object was assigned
            // in the Inspector.
            label = transform.Find ("Label").gameObject;
        }
        if (button == null) {
            button =  transform.Find ("Button").gameObject;
        }
        Enable();
    }
	
	void Update () {
	}
    
    public void SetLabel (string text) {
        if (label != null) {
            label.GetComponent<Text>().text = text;
        }
    }
    
    
    public void SetButtonWidgetText (string text) {
        if (button != null) {
             button.GetComponentInChildren <Text>().text = text;
        }
    }
    
    public void SetButtonWidgetAction (Action action) {
        SetButtonAction (button, action);        
    }

    public void SetButtonWidgetAction(Action<string> action, string arg)
    {
        SetButtonAction(button, action, arg);
    }

    public Button GetButtonWidget () {
        return button.GetComponent<Button>();
    }
    
    /// <summary>
    /// Leaves a single listener that only updates the enabled state and runs no caller action.
    /// </summary>
    private void ResetButtonAction (GameObject button) {
        if (button != null) {
            Button b = button.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { OnButtonClick(); });            
        }
    }
    
    private void SetButtonAction (GameObject button, Action action) {
        if (button != null) {
            Button b = button.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            // The lambda captures action, so it runs on every later click until the listeners are
            // replaced again.
            b.onClick.AddListener(() => { OnButtonClick(action); });            
        }
    }
    
    private void SetButtonAction (GameObject button, Action<string> action,  string arg) {
        if (button != null) {
            Button b = button.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { OnButtonClick(action, arg); });            
        }
    }
    
    public bool IsActive () {
        return active;
    }
    
    /// <summary>
    /// Tints the button's Image, so button must already be resolved; Start does this before its own
    /// call here.
    /// </summary>
    public void Enable () {
        active = true;
        button.GetComponent<Image>().color = enabledColor;
    }
    
    public void Disable () {
        active = false;
        button.GetComponent<Image>().color = disabledColor;
    }

    public void OnButtonClick ()
    {
        GameObject selection = eventSystem.currentSelectedGameObject;
        // Case-insensitive suffix test: a selected object named "SoundEnabled" becomes
        // "soundenabled" and enables, while "SoundDisabled" disables.
        if (selection.name.ToLower().EndsWith("enabled")) {
            Enable();
        }
        else {
            Disable();
        }
    }

    public void OnButtonClick (Action action)
    {
        GameObject selection = eventSystem.currentSelectedGameObject;
        if (selection.name.ToLower().EndsWith("enabled")) {
            Enable();
        }
        else {
            Disable();
        }
        // The action runs after the state change, so it sees the updated active flag.
        action.Invoke();
    }

    public void OnButtonClick(Action<string> action, string arg)
    {
        GameObject selection = eventSystem.currentSelectedGameObject;
        if (selection.name.ToLower().EndsWith("enabled")) {
            Enable();
        }
        else {
            Disable();
        }
        action.Invoke(arg);
    }
    
    public override string ToString ()
    {
        return base.ToString() + "\n";
    }    
}

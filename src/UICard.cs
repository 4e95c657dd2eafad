/*
 * Controls a content card made of an image, title text, payload text and a button, filling these
 * in and switching the card off. Start resolves any part left unassigned by its child name.
 * Disable clears the active flag and, through DisableAction, strips click listeners from both the
 * button and the image's button and greys the button. Enable only sets the flag back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UICard : MonoBehaviour {

    public GameObject image;
    public GameObject title;
    public GameObject payload;
    public GameObject button;
    private bool active = true;
    
    private Color primaryColor = new Color32( 0, 114, 100, 255 );
    private Color secondaryColor = new Color32( 228, 120, 37, 255 );
    private Color disabledColor = Color.grey;
    
    
    void Start () {
        if (image == null) {
            // Children named "Image", "Title", "Payload" and "Button" are used only when nothing
            // was assigned in the Inspector.
            image = transform.Find ("Image").gameObject;
        }
       
        if (title == null) {
            title = transform.Find ("Title").gameObject;
        }
       
        if (payload == null) {
            payload = transform.Find ("Payload").gameObject;
        }
        
        if (button == null) {
            Debug.Log(transform.name + "->" + transform.Find ("Button"));
            button =  transform.Find ("Button").gameObject;
        }
    }
	
	void Update () {
        
	}
    
    public void Disable () {
        active = false;
        DisableAction();
    }
    
    public void Enable () {
        // Listeners and the colour removed by DisableAction stay removed; only the flag changes.
        active = true;
    }
    
    public bool IsEnabled () {
        return active;
    }
    
    public void SetTitle (string text) {
        if (title) {
            title.GetComponent<Text>().text = text;        
        }
    }
    
    public void SetPayload (string text) {
        if (payload) {
            payload.GetComponent<Text>().text = text;
        }
    }
    
    public void SetImage (string name, string path = "Images/Content/") {
        // With the default path, SetImage("map") loads the sprite at "Images/Content/map" from
        // Resources.
        Sprite sprite = Resources.Load<Sprite>(path + name);
        if (sprite) {
            image.GetComponent<Image>().sprite = sprite;
        }
        else {
            // A missing sprite falls back to a placeholder instead of keeping the previous image.
            image.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Content/ui-placehold-480x320");
        }
    }

    public Button GetImageButton ()
    {
        return image.GetComponent<Button>();
    }
    
    public void SetButtonAction (Action action) {
        if (button) {
            Button b = button.GetComponent<Button>(); 
            b.onClick.RemoveAllListeners();
        }
    }

    public void SetButtonText (string text) {
        if (button) {
            button.GetComponentInChildren <Text>().text = text;
        }
    }
    
    public void SetButtonPrimaryColor (bool primary) {
        if (button) {
            Button btn = button.GetComponent<Button>();
            if (primary) {
                // Both tints are written to the Image on the same object as the Button.
                btn.GetComponent<Image>().color = primaryColor;
            }
            else {
                btn.GetComponent<Image>().color = secondaryColor;
            }
        }
    }    

    public Button GetButton ()
    {
        return button.GetComponent<Button>();
    }
    
    public void DisableAction () {
        if (button) {
            Button b = GetButton();
            b.onClick.RemoveAllListeners();  
            b.GetComponent<Image>().color = disabledColor;
        }
        if (image) {
            // Clearing the image's listeners as well stops a disabled card from reacting to taps
            // on its picture.
            Button b = GetImageButton();
            b.onClick.RemoveAllListeners();  
        }
    }
    
    public override string ToString ()
    {
        return base.ToString() + "\n";
    }    
}

/*
 * Holds one label's placement, distances and localised titles, and builds its scene object from
 * the Label prefab. It uses title_en for locale "en" and title_es for any other, scales the marker
 * button, and passes the title and distances to the prefab's UILabel before calling Setup.
 */
using System;
using UnityEngine;

public class Label : SignalItem
{
    // enums
    public enum LabelType { plain, exit };

    // variables
    public string texture;
    public LabelType labelType;
    public GameObject instance;

    // public methods
    public Label()
    {
        // Marks this item as a label in the signalType field it inherits.
        signalType = SignalItemType.label;
        position = new Vector3(0, 0, 0);
        rotation = new Vector3(0, 0, 0);
        scale = 1;
        title = "Label";
        labelType = LabelType.plain;
        minDistance = 1;
        maxDistance = 10;
    }

    public GameObject Instantiate()
    {
        if (locale.Equals("en"))
        {
            title = title_en;
        }
        else
        {
            title = title_es;
        }

        // The prefab must contain a UILabel component and a Marker/Button child.
        instance = GameObject.Instantiate(Resources.Load("Prefabs/UI/Label"), position, Quaternion.Euler(rotation)) as GameObject;
		instance.name = title;

        UILabel uiLabel = instance.GetComponentInChildren<UILabel>();
        
        GameObject button = instance.transform.Find("Marker/Button").gameObject;
        // This multiplies the prefab's own button scale, e.g. scale 0.5 halves each axis.
        button.transform.localScale = new Vector3(button.transform.localScale.x * scale, button.transform.localScale.y * scale, button.transform.localScale.z * scale);

        uiLabel.SetTitle(title);
        uiLabel.SetMaxDistance(maxDistance);
        uiLabel.SetMinDistance(minDistance);
        uiLabel.Setup(instance.transform);

        return instance;
    }

    public void SetLabelType(string t)
    {
        // The match ignores case, so "Exit" sets exit; any other text leaves the type as it was
        // rather than resetting it to plain.
        if (t.ToLower().Equals("exit"))
        {
            labelType = LabelType.exit;
        }
    }

    public override string ToString()
    {
        // Appends one "[name]: value" line per field to the base text.
        string value = base.ToString() + "\n";
        value += "[position]: " + position.ToString() + "\n";
        value += "[scale]: " + scale.ToString() + "\n";
        value += "[minDistance]: " + minDistance + "\n";
        value += "[maxDistance]: " + maxDistance + "\n";
        value += "[title]: " + title + "\n";
        return value;
    }
}

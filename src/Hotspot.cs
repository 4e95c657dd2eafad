/*
 * Holds one hotspot's placement, distances, localised titles, payload and image sources, and
 * builds its scene object from the Hotspot prefab. The setters fill these fields, and Instantiate
 * then reads them: it picks the title by locale, spawns the prefab at the stored position and
 * Euler rotation, passes the fields to the prefab's UIHotspot before calling Setup, and scales the
 * marker button.
 */
using System;
using UnityEngine;

public class Hotspot : SignalItem
{
    // variables
    public string imageLocal;
    public string imageURL;
    public string imageDefault;
    public string payload;
    public GameObject instance;
    public GameObject marker;

    // public methods
    public Hotspot()
    {
        // Until they are set, the image sources and payload stay empty and the visible range
        // defaults to 2 to 20.
        position = new Vector3(0, 0, 0);
        rotation = new Vector3(0, 0, 0);
        scale = 1;
        title = "Hotspot";
        imageLocal = string.Empty;
        imageURL = string.Empty;
        imageDefault = string.Empty;
        payload = string.Empty;
        minDistance = 2;
        maxDistance = 20;
    }

    public GameObject Instantiate()
    {
        // Any locale other than "en" falls back to title_es.
        if (locale.Equals("en"))
        {
            title = title_en;
        }
        else
        {
            title = title_es;
        }

        // The prefab must contain a UIHotspot component and a Marker/Button child, since both are
        // looked up below.
        instance = GameObject.Instantiate(Resources.Load("Prefabs/UI/Hotspot"), position, Quaternion.Euler(rotation)) as GameObject;
		// The object is named by the localised title, so hotspots with equal titles share a name.
		instance.name = title;

        UIHotspot uiHotspot = instance.GetComponentInChildren<UIHotspot>();
        uiHotspot.SetTitle(title);
        uiHotspot.SetPayload(payload);
        uiHotspot.SetMaxDistance(maxDistance);
        uiHotspot.SetMinDistance(minDistance);
        uiHotspot.SetDefaultImage(imageDefault);
        uiHotspot.SetLocalImage(imageLocal);
        uiHotspot.SetImageURL(imageURL);
        uiHotspot.Setup(instance.transform);

        GameObject button = instance.transform.Find("Marker/Button").gameObject;
        // This multiplies the prefab's own button scale, e.g. scale 2 turns (1,1,1) into (2,2,2).
        button.transform.localScale = new Vector3(button.transform.localScale.x * scale, button.transform.localScale.y * scale, button.transform.localScale.z * scale);

        return instance;
    }

    public void SetPayload(string text)
    {
        payload = text;
    }

    public void SetImageLocal(string text)
    {
        imageLocal = text;
    }

    public void SetImageURL(string text)
    {
        imageURL = text;
    }

    public void SetImageDefault(string text)
    {
        imageDefault = text;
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
        value += "[payload]: " + payload + "\n";
        value += "[imageLocal]: " + imageLocal + "\n";
        value += "[imageURL]: " + imageURL + "\n";
        value += "[imageDefault]: " + imageDefault + "\n";
        return value;
    }
}

/*
 * Holds one target's placement, distances, localised titles, ids and switch radius, and builds its
 * scene object from the Target prefab. Instantiate picks title_en for locale "en" and title_es for
 * any other, and names the object by targetId. It then passes the title and distances to UITarget,
 * scales the marker button, and configures UIButtonTarget: ids containing "targetscene" point at a
 * scene, and all others point at a target. TargetManager uses the switch id to group targets under
 * a shared parent.
 */
using System;
using UnityEngine;

public class Target : SignalItem
{
    // public variables
    public string targetId;
    public string switchId;
    public float switchRadius;
    public string nextSceneName;
    public string clip;
    public GameObject instance;

    // public methods
    public Target()
    {
        position = new Vector3(0, 0, 0);
        rotation = new Vector3(0, 0, 0);
        scale = 1;
        // The switch radius stays at 0.3 until SetSwitchRadius sets it.
        switchRadius = 0.3f;
        title = "Target";
        targetId = string.Empty;
        switchId = string.Empty;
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

        instance = GameObject.Instantiate(Resources.Load("Prefabs/UI/Target"), position, Quaternion.Euler(rotation)) as GameObject;
		// The object is named by targetId rather than by its title, as labels and hotspots are.
		instance.name = targetId;

        UITarget uiTarget = instance.GetComponentInChildren<UITarget>();
        uiTarget.SetTitle(title);
        uiTarget.SetMaxDistance(maxDistance);
        uiTarget.SetMinDistance(minDistance);
        uiTarget.Setup(instance.transform);

        GameObject button = instance.transform.Find("Marker/Button").gameObject;
        // This multiplies the prefab's own button scale, e.g. scale 2 doubles each axis.
        button.transform.localScale = new Vector3(button.transform.localScale.x * scale, button.transform.localScale.y * scale, button.transform.localScale.z * scale);

        UIButtonTarget uiTargetButton = instance.GetComponentInChildren<UIButtonTarget>();
        // For "targetscene-lobby" the button gets toScene true and target "lobby"; for
        // "target-door" it gets toScene false and "door". An id with neither prefix passes through
        // unchanged.
        if (targetId.Contains("targetscene"))
        {
            uiTargetButton.toScene = true;
            uiTargetButton.target = targetId.Replace("targetscene-", string.Empty);
        }
        else
        {
            uiTargetButton.toScene = false;
            uiTargetButton.target = targetId.Replace("target-", string.Empty);
        }

        return instance;
    }

    public void SetTargetId(string name)
    {
        targetId = name;
    }

    public void SetSwitchId(string name)
    {
        switchId = name;
    }

    public string GetSwitchId()
    {
        return switchId;
    }

    public void SetSwitchRadius(float radius)
    {
        switchRadius = radius;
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
        value += "[targetId]: " + targetId + "\n";
        value += "[switchId]: " + switchId + "\n";
        value += "[switchRadius]: " + switchRadius + "\n";
        return value;
    }
}

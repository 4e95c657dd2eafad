/*
 * Parses the labels for an id after setting the shared parser locale. When a list comes back, it
 * spawns each label under a root object named "Labels", reusing one already in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class LabelManager
{
    // private variables
    private string path;
    private GameObject emptyLabels;
    private List<Label> labels;

    public LabelManager(string id, string locale)
    {
        // The hotspot and target managers set this same static field.
        GoogleDriveJSONParser.locale = locale;
        labels = LabelParser.Parse(id);

        if (labels != null)
        {
            LoadLabels();
        }
    }

    void LoadLabels()
    {
        emptyLabels = GameObject.Find("Labels");
        if (emptyLabels == null)
        {
            emptyLabels = new GameObject("Labels");
        }
        foreach (Label label in labels)
        {
            GameObject instance = label.Instantiate();
            instance.transform.parent = emptyLabels.transform;
        }
    }

    /// <summary>
    /// Returns null when parsing produced no list.
    /// </summary>
    public List<Label> GetLabels()
    {
        return labels;
    }
}

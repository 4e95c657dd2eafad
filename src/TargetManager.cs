/*
 * Parses the targets for an id after setting the shared parser locale, then spawns each target
 * under a child of the "Targets" root named by its switch id. The root and any missing switch
 * group are created on first use, so targets that share a switch id end up under one parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetManager
{
    // private variables
    private string path;
    private GameObject emptyTargets;
    private List<Target> targets;

    public TargetManager(string id, string locale)
    {
        // The hotspot and label managers set this same static field.
        GoogleDriveJSONParser.locale = locale;
        targets = TargetParser.Parse(id);
        if (targets != null)
        {
            LoadTargets();
        }
    }

    void LoadTargets()
    {
        emptyTargets = GameObject.Find("Targets");
        if (emptyTargets == null)
        {
            emptyTargets = new GameObject("Targets");
        }
        foreach (Target target in targets)
        {
            GameObject instance = target.Instantiate();

            // For example, switch id "s1" looks up Targets/s1; the first target creates that
            // child, and later targets with "s1" reuse it.
            GameObject targetswitch = GameObject.Find("Targets/" + target.GetSwitchId());
            if (targetswitch == null)
            {
                targetswitch = new GameObject(target.GetSwitchId());
                targetswitch.transform.parent = emptyTargets.transform;
            }
            instance.transform.parent = targetswitch.transform;
        }
    }

    /// <summary>
    /// Returns null when parsing produced no list.
    /// </summary>
    public List<Target> GetTargets()
    {
        return targets;
    }
}

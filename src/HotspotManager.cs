/*
 * Parses the hotspot list for an id through HotspotParser after setting the shared parser locale.
 * When a list comes back, it spawns each hotspot under a root object named "Hotspots", reusing one
 * already in the scene. The parsed list stays available through GetHotspots.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotspotManager
{
    // private variables
    private string path;
    private GameObject emptyHotspots;
    private List<Hotspot> hotspots;

    public HotspotManager(string id, string locale)
    {
        // The label and target managers set this same static field.
        GoogleDriveJSONParser.locale = locale;
        hotspots = HotspotParser.Parse(id);
        if (hotspots != null)
        {
            LoadHotspots();
        }
    }

    void LoadHotspots()
    {
        emptyHotspots = GameObject.Find("Hotspots");
        if (emptyHotspots == null)
        {
            emptyHotspots = new GameObject("Hotspots");
        }
        foreach (Hotspot hotspot in hotspots)
        {
            GameObject instance = hotspot.Instantiate();
            instance.transform.parent = emptyHotspots.transform;
        }
    }

    /// <summary>
    /// Returns null when parsing produced no list.
    /// </summary>
    public List<Hotspot> GetHotspots()
    {
        return hotspots;
    }
}

/*
 * Resolves a locations file and parses it with CSVParser. When the remote content controller holds
 * the file under "Locations", its resolved path is parsed with true, but only if its type is
 * "CSV"; otherwise the given path is parsed as it is.
 */
using System.Collections.Generic;
using UnityEngine;
using Remote;

public class LocationManager
{
    // public variables
    public string path;

    // private variables
    private List<Location> locations;

    public LocationManager(string filepath)
    {
        if (RemoteContentController.IsAvailable("Locations", filepath))
        {
            path = RemoteContentController.GetFilePath("Locations", filepath);
            // A remote file of any other type leaves locations null, and GetLocations then returns
            // null.
            if (RemoteContentController.GetFileType("Locations", filepath) == "CSV")
            {
                locations = CSVParser.ParseLocations(path, true);
            }
        }
        else
        {
            path = filepath;
            locations = CSVParser.ParseLocations(path);
        }
    }

    public List<Location> GetLocations()
    {
        return locations;
    }
}

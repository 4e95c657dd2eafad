/*
 * Builds a list of Target objects from a JSON feed file. It prefers a downloaded copy from the
 * remote content controller and falls back to a bundled Resources asset. Parse first resets the
 * shared key table through Init, then LoadFile supplies the parsed root. Each entry under
 * feed/entry that has a title in the current locale becomes one Target. Entries without such a
 * title are dropped, and a missing file yields an empty list.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class TargetParser : GoogleDriveJSONParser
{

    void Start ()
    {
        
    }

    protected static void Init ()
    {
        // Clearing first lets Init run on every Parse call without adding the same keys twice.
        dict.Clear();
        dict.Add("Point0", "gsx$point0");
        dict.Add("Point1", "gsx$point1");
        dict.Add("Point2", "gsx$point2");
        dict.Add("Scale", "gsx$scale");
        dict.Add("MinDistance", "gsx$mindistance");
        dict.Add("MaxDistance", "gsx$maxdistance");
        dict.Add("TitleEN", "gsx$titleen");
        dict.Add("TitleES", "gsx$titlees");
        dict.Add("TargetId", "gsx$targetid");
        dict.Add("SwitchId", "gsx$switchid");
        dict.Add("SwitchRadius", "gsx$switchradius");
        initialized = true;
    }

    protected static JSONNode LoadFile (string file)
    {
        // A downloaded copy in the "Target" category takes precedence over the bundled asset of
        // the same name.
        if (Remote.GoogleDriveContentController.IsAvailable("Target", file))
        {
            string contents = System.IO.File.ReadAllText(Remote.GoogleDriveContentController.GetFilePath("Target", file));
            return JSON.Parse(contents);

        }
        else
        {
            string path = "IO/JSON/Target/" + file;
            // Resources paths are relative to a Resources folder and omit the file extension; Load
            // returns null when nothing matches, which falls through to the null return.
            TextAsset loaded = (TextAsset)Resources.Load (path, typeof(TextAsset));
            if (loaded != null)
            {
                return JSON.Parse (loaded.text);
            }
        }
        return null;
    }

    public static List<Target> Parse (string file)
    {
        Init();
        List<Target> list = new List< Target >();
        JSONNode data = LoadFile (file);
        if (data != null) {
            JSONArray nodes = data["feed"]["entry"].AsArray;
            for (int i = 0; i < nodes.Count; i++) {
				JSONNode node = nodes[i];
                // Rows lacking a title for the current locale are skipped; with locale "es" the
                // key looked up is "TitleES".
                if (GetValue (node, "Title" + locale.ToUpper()).Value != string.Empty) {
                    Target target = new Target();
                    target.SetLocale(locale);
                    target.SetPosition (new Vector3 (GetValue (node, "Point0").AsFloat, GetValue (node, "Point1").AsFloat, GetValue (node, "Point2").AsFloat));                
                    target.SetMinDistance (GetValue (node, "MinDistance").AsFloat);                
                    target.SetMaxDistance (GetValue (node, "MaxDistance").AsFloat);                
                    target.SetScale (GetValue (node, "Scale").AsFloat);                
                    target.SetTitle (GetValue (node, "Title" + locale.ToUpper()).Value, locale.ToLower());
                    target.SetTargetId (GetValue (node, "TargetId").Value);                
                    target.SetSwitchId (GetValue (node, "SwitchId").Value);
                    target.SetSwitchRadius (GetValue (node, "SwitchRadius").AsFloat);
                    
                    list.Add(target);
                }
            }
        }
        return list;
    }
}

/*
 * Base for Google Sheets JSON parsers: GetValue maps a key through dict to a column name and
 * returns that cell's "$t" node.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GoogleDriveJSONParser
{
	public const string resourcesFolder = "IO/JSON/";

    protected static bool initialized = false;
    protected static Dictionary<string, string> dict = new Dictionary<string, string>();
    public static string locale = "en";

    protected static JSONNode GetValue(JSONNode data, string key) {
        return data[dict[key]]["$t"];
    }
}

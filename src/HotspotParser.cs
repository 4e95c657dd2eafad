using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HotspotParser : GoogleDriveJSONParser
{

	void Start()
	{
			
	}

	/// <summary>
	/// Rebuilds the shared map from column keys to the feed's field names. Clearing it first lets
	/// Parse run this on every call without adding the same keys twice.
	/// </summary>
	protected static void Init()
	{
		dict.Clear();
		dict.Add("Point0", "gsx$point0");
		dict.Add("Point1", "gsx$point1");
		dict.Add("Point2", "gsx$point2");
		dict.Add("Scale", "gsx$scale");
		dict.Add("MinDistance", "gsx$mindistance");
		dict.Add("MaxDistance", "gsx$maxdistance");		
		dict.Add("TitleEN", "gsx$titleen");
		dict.Add("TitleES", "gsx$titlees");
		dict.Add("PayloadEN", "gsx$payloaden");
		dict.Add("PayloadES", "gsx$payloades");
		dict.Add("ImageDefault", "gsx$imagedefault");
		dict.Add("ImageEN", "gsx$imageen");
		dict.Add("ImageES", "gsx$imagees");
        dict.Add("UrlEN", "gsx$urlen");
        dict.Add("UrlES", "gsx$urles");

		initialized = true;
	}
	
	/// <summary>
	/// Prefers the downloaded copy when the content controller reports one, and otherwise uses the
	/// bundled text asset. Returns null if neither exists, so Parse then gives an empty list.
	/// </summary>
	protected static JSONNode LoadFile(string file)
	{
		string data;

		if (Remote.GoogleDriveContentController.IsAvailable("Hotspot", file))
		{
			data = File.ReadAllText(Remote.GoogleDriveContentController.GetFilePath("Hotspot", file));
		}
		else
		{
		    var filePath = "IO/JSON/Hotspot/" + file;
			var source = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
			if (source != null)
			{
				data = source.text;
			}
			else
			{
				return null;
			}
		}

		return JSON.Parse(data);
	}

	/// <summary>
	/// Keeps only rows that have a title in the current locale. With locale "es", "Title" + "ES"
	/// maps to "gsx$titlees", and rows that are blank there are skipped.
	/// </summary>
	public static List<Hotspot> Parse(string file)
	{
		Init();

		List<Hotspot> hotspots = new List<Hotspot> ();

        var feed = LoadFile(file);

        if (feed != null)
		{
			// Each entry under feed.entry is one row, and its fields are looked up through the map
			// built in Init.
			var entries = feed["feed"]["entry"].AsArray;
			
			for (int i = 0; i < entries.Count; i++)
			{
				var entry = entries[i];
				
				if (GetValue(entry, "Title" + locale.ToUpper()).Value != string.Empty)
				{
					Hotspot newHotspot = new Hotspot();
					newHotspot.SetLocale(locale);
					newHotspot.SetPosition(new Vector3(
						GetValue(entry, "Point0").AsFloat,
						GetValue(entry, "Point1").AsFloat,
						GetValue(entry, "Point2").AsFloat));
					newHotspot.SetMinDistance(GetValue(entry, "MinDistance").AsFloat);
					newHotspot.SetMaxDistance(GetValue(entry, "MaxDistance").AsFloat);
					newHotspot.SetScale(GetValue(entry, "Scale").AsFloat);						
					// Field keys use the upper-case locale, while the hotspot stores the
					// lower-case form with its title.
					newHotspot.SetTitle(GetValue(entry, "Title" + locale.ToUpper()).Value, locale.ToLower());
					newHotspot.SetPayload(GetValue(entry, "Payload" + locale.ToUpper()).Value);
					newHotspot.SetImageLocal(GetValue(entry, "Image" + locale.ToUpper()).Value);
					newHotspot.SetImageURL(GetValue(entry, "Url" + locale.ToUpper()).Value);	
					// The default image is read the same way for every locale, alongside the
					// localized image and URL.
					newHotspot.SetImageDefault(GetValue(entry, "ImageDefault").Value);
					
					hotspots.Add(newHotspot);
				}
			}			
		}

		return hotspots;
	}	
}

/*
 * Builds a list of Label objects from a spreadsheet-style JSON feed. It prefers a copy held by
 * Remote.GoogleDriveContentController and falls back to a bundled Resources text asset. Parse
 * first resets the inherited column map through Init, then walks feed.entry and keeps only rows
 * whose title for the current locale is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LabelParser : GoogleDriveJSONParser
{
	void Start ()
	{
	}

	protected static void Init ()
	{
		dict.Clear();
		// Each field name maps to its feed column key, and these names are the ones Parse passes
		// to GetValue.
		dict.Add("Point0", "gsx$point0");
		dict.Add("Point1", "gsx$point1");
		dict.Add("Point2", "gsx$point2");
		dict.Add("Scale", "gsx$scale");
		dict.Add("MinDistance", "gsx$mindistance");
		dict.Add("MaxDistance", "gsx$maxdistance");
		dict.Add("TitleEN", "gsx$titleen");
		dict.Add("TitleES", "gsx$titlees");
		initialized = true;
	}

	protected static JSONNode LoadFile (string file)
	{
		string s;
		if (Remote.GoogleDriveContentController.IsAvailable("Label", file))
		{
			s = System.IO.File.ReadAllText(Remote.GoogleDriveContentController.GetFilePath("Label", file));
		}
		else
		{
			string path = "IO/JSON/Label/" + file;
			// Resources.Load takes a path relative to a Resources folder, without the file
			// extension.
			TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));

			if (textAsset != null )
				s = textAsset.text;
			else
				return null;
		}
		return JSON.Parse(s);
	}

	public static List<Label> Parse (string file)
	{
		Init();
		List<Label> list = new List<Label>();
		JSONNode o = LoadFile(file);
		if (o != null)
		{
			JSONArray arr = o["feed"]["entry"].AsArray;
			for (int i = 0; i < arr.Count; i++)
			{
				JSONNode node = arr[i];
				// For locale "en" this reads TitleEN, so rows with no title in that language are
				// skipped.
				if (GetValue(node, "Title" + locale.ToUpper()).Value != string.Empty)
				{
					Label label = new Label();
					label.SetLocale(locale);
					label.SetPosition(new Vector3(GetValue(node, "Point0").AsFloat, GetValue(node, "Point1").AsFloat, GetValue(node, "Point2").AsFloat));
					label.SetMinDistance(GetValue(node, "MinDistance").AsFloat);
					label.SetMaxDistance(GetValue(node, "MaxDistance").AsFloat);
					label.SetScale(GetValue(node, "Scale").AsFloat);

					label.SetTitle(GetValue(node, "Title" + locale.ToUpper()).Value, locale.ToLower());

					list.Add(label);
				}
			}
		}
		return list;
	}
}

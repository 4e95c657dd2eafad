/*
 * Builds Label, Location, Target and Hotspot objects from comma-separated rows. Each parser reads
 * either a Resources text asset under IO/CSV/<kind>/ or, with fullPath, a file on disk, and both
 * sources are split on newlines. Every parser skips the header row and blank lines and then reads
 * each row by fixed column positions. The static locale chooses which of each pair of text columns
 * is used, so SetLocale must run before parsing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class CSVParser : MonoBehaviour {

	/// <summary>
	/// Root path inside Resources. Each parser appends its own subfolder and the file name, which
	/// must have no extension because Resources.Load expects none.
	/// </summary>
	private static string folder = "IO/CSV/";


    /// <summary>
    /// Only tested with Contains("es"). Any value holding "es", such as "es/" or "es-MX/", selects
    /// the second column of each text pair.
    /// </summary>
    public static string locale = "en/";


    /// <summary>
    /// A missing asset gives null, which the parsers turn into an empty list. Only '\n' is split
    /// on, so lines from CRLF files keep their trailing '\r'.
    /// </summary>
    private static string[] LoadResource (string file) {
		TextAsset textAsset = (TextAsset)Resources.Load(file, typeof(TextAsset));
		
		if (textAsset != null) {
			return textAsset.text.Split(new char[]{'\n'});
		}
		
		return null;
	}

    /// <summary>
    /// Unlike LoadResource, a missing file makes File.ReadAllText throw rather than return null.
    /// </summary>
    private static string[] LoadFile (string file) {
        string text = System.IO.File.ReadAllText(file);

        if (text != null) {
            return text.Split(new char[] { '\n' });
        }

        return null;
    }

    /// <summary>
    /// Forces a trailing slash, so "es" becomes "es/" and "en/" stays as it is. A null argument
    /// throws.
    /// </summary>
    public static void SetLocale(string loc) {
        if (!loc.EndsWith("/"))
        {
            locale = loc + "/";
        }
        else
        {
            locale = loc;
        }
    }

    public static List<Label> ParseLabels(string file) {
        return ParseLabels(file, false);
    }

	/// <summary>
	/// Label columns are 0-2 position, 3-5 rotation, 6 scale, 8 or 9 title, 13 max distance and 14
	/// min distance. A row needs at least 9 fields, or 10 when column 9 is chosen, or the indexing
	/// throws.
	/// </summary>
	public static List<Label> ParseLabels(string file, bool fullPath) {
		string[] lines = null;

		if (fullPath) {
			lines = LoadFile(file);
		} else {
			lines = LoadResource(folder + "Labels/" + file);
		}

		List<Label> labels = new List<Label>();

		// get lines - starting from 1 to omit head
		if (lines != null) {					
			// Index 0 is the header row. A file holding only a header yields an empty list.
			for (int i = 1; i < lines.Length; i++) {
				// Only a truly empty line is skipped, such as the one left after a trailing
				// newline.
				if (lines[i] != string.Empty) {
					// The split ignores quotes, so a comma inside a title shifts every later
					// column.
					string[] data = lines[i].Split (new char[]{ ',' });
					
					Label label = new Label ();
					// Invariant culture keeps '.' as the decimal separator on every device, so
					// "1.5" parses as 1.5 even where ',' is the local separator.
					label.SetPosition (new Vector3 (float.Parse(data [0], CultureInfo.InvariantCulture), float.Parse (data [1], CultureInfo.InvariantCulture), float.Parse (data [2], CultureInfo.InvariantCulture)));
					
					// Rotation is read only when column 3 has text, and then columns 4 and 5 must
					// parse as well. Otherwise SetRotation is never called.
					if (data[3] != null && data[3] != string.Empty)
					{
						label.SetRotation (new Vector3(float.Parse (data[3], CultureInfo.InvariantCulture), float.Parse(data[4], CultureInfo.InvariantCulture), float.Parse(data[5], CultureInfo.InvariantCulture)));
					}
					
					if (data[6] != null && data[6] != string.Empty)
					{
						label.SetScale (float.Parse (data[6], CultureInfo.InvariantCulture));
					}

                    // IS ORIGINAL MEANT FOR ENGLISH!!
					if (locale.Contains("es")) {
						label.SetTitle (data[9]);
					} else {
                        label.SetTitle(data[8]);
					}

                    // The length check makes the distance columns optional. A 13-field row, or one
                    // whose column 13 is blank, gets a max of 20, and column 14 falls back to 2 in
                    // the same way.
                    if (data.Length > 13 && data[13] != null && data[13] != string.Empty)
                    {
                        label.SetMaxDistance(float.Parse(data[13], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        label.SetMaxDistance(20); // Default
                    }
                    if (data.Length > 14 && data[14] != null && data[14] != string.Empty)
                    {
                        label.SetMinDistance(float.Parse(data[14], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        label.SetMinDistance(2); // Default
                    }

                    labels.Add (label);
				}
			}
		}

		return labels;
	}

	public static List<Location> ParseLocations(string file) {
        return ParseLocations(file, false);
    }

    /// <summary>
    /// A location row is two integers and a string passed to the constructor. Unlike the float
    /// columns, int.Parse here uses the current culture.
    /// </summary>
    public static List<Location> ParseLocations(string file, bool fullPath)
    {
        string[] lines = null;

        if (fullPath)
        {
            lines = LoadFile(file);
        }
        else
        {
            lines = LoadResource(folder + "Minimap/" + file);
        }

        List<Location> locations = new List<Location>();

        // get lines - starting from 1 to omit head
        if (lines != null)
        {
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i] != string.Empty)
                {
                    string[] data = lines[i].Split(new char[] { ',' });

                    // After construction, clip is set to the bare file name for a disk path (for
                    // example "/data/Tour.csv" gives "Tour") or to the resource name exactly as
                    // passed.
                    Location location = new Location(int.Parse(data[0]), int.Parse(data[1]), data[2]);

                    // Clip List
                    location.clip = fullPath ? Path.GetFileNameWithoutExtension(file) : file;

                    locations.Add(location);
                }
            }
        }

        return locations;
    }

	public static List<Target> ParseTargets(string file) {
        return ParseTargets(file, false);
    }

    /// <summary>
    /// Targets use the label layout plus column 7 as the id, 11 as the switch id and 12 as the
    /// switch radius. Columns 11 and 12 are required, so a row needs at least 13 fields.
    /// </summary>
    public static List<Target> ParseTargets(string file, bool fullPath)
    {
        string[] lines = null;

        if (fullPath)
        {
            lines = LoadFile(file);
        }
        else
        {
            lines = LoadResource(folder + "Targets/" + file);
        }

        List<Target> targets = new List<Target>();

        // get lines - starting from 1 to omit head
        if (lines != null)
        {
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i] != string.Empty)
                {
                    string[] data = lines[i].Split(new char[] { ',' });

                    Target target = new Target();
                    target.SetPosition(new Vector3(float.Parse(data[0], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[2], CultureInfo.InvariantCulture)));

                    if (data[3] != null && data[3] != string.Empty)
                    {
                        target.SetRotation(new Vector3(float.Parse(data[3], CultureInfo.InvariantCulture), float.Parse(data[4], CultureInfo.InvariantCulture), float.Parse(data[5], CultureInfo.InvariantCulture)));
                    }

                    if (data[6] != null && data[6] != string.Empty)
                    {
                        target.SetScale(float.Parse(data[6], CultureInfo.InvariantCulture));
                    }

                    if (data[7] != null)
                    {
                        target.SetTargetId(data[7]);
                    }

                    if (locale.Contains("es"))
                    {
                        target.SetTitle(data[9]);
                    }
                    else
                    {
                        target.SetTitle(data[8]);
                    }

                    target.SetSwitchId(data[11]);
                    // The radius has no default. A blank column 12 throws a FormatException and
                    // stops the whole parse.
                    target.SetSwitchRadius(float.Parse(data[12], CultureInfo.InvariantCulture));

                    if (data.Length > 13 && data[13] != null && data[13] != string.Empty)
                    {
                        target.SetMaxDistance(float.Parse(data[13], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        target.SetMaxDistance(20); // Default
                    }
                    if (data.Length > 14 && data[14] != null && data[14] != string.Empty)
                    {
                        target.SetMinDistance(float.Parse(data[14], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        target.SetMinDistance(2); // Default
                    }

                    // Clip List
                    target.clip = fullPath ? Path.GetFileNameWithoutExtension(file) : file;

                    // Added after clip is set the same way as in ParseLocations, so every target
                    // from one file shares one clip.
                    targets.Add(target);
                }
            }
        }

        return targets;
    }

    public static List<Hotspot> ParseHotspots(string file) {
        return ParseHotspots(file, false);
    }

    /// <summary>
    /// In hotspot rows the text columns come in pairs: 8/9 title, 10/11 payload and 12/13 default
    /// image. Max and min distance move one column later, to 14 and 15, with the same defaults of
    /// 20 and 2.
    /// </summary>
    public static List<Hotspot> ParseHotspots(string file, bool fullPath)
    {
        string[] lines = null;

        if (fullPath)
        {
            lines = LoadFile(file);
        }
        else
        {
            lines = LoadResource(folder + "Hotspots/" + file);
        }

        List<Hotspot> hotspots = new List<Hotspot>();

        // get lines - starting from 1 to omit head
        if (lines != null)
        {
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i] != string.Empty)
                {
                    string[] data = lines[i].Split(new char[] { ',' });

                    Hotspot hotspot = new Hotspot();
                    hotspot.SetPosition(new Vector3(float.Parse(data[0], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[2], CultureInfo.InvariantCulture)));

                    if (data[3] != null && data[3] != string.Empty)
                    {
                        hotspot.SetRotation(new Vector3(float.Parse(data[3], CultureInfo.InvariantCulture), float.Parse(data[4], CultureInfo.InvariantCulture), float.Parse(data[5], CultureInfo.InvariantCulture)));
                    }

                    if (data[6] != null && data[6] != string.Empty)
                    {
                        hotspot.SetScale(float.Parse(data[6], CultureInfo.InvariantCulture));
                    }

                    if (locale.Contains("es"))
                    {
                        hotspot.SetTitle(data[9]);
                    }
                    else
                    {
                        hotspot.SetTitle(data[8]);
                    }

                    // The payload and the image follow the same locale test as the title, so one
                    // locale picks all three fields from the same side of their pairs.
                    if (locale.Contains("es"))
                    {
                        hotspot.SetPayload(data[11]);
                    }
                    else
                    {
                        hotspot.SetPayload(data[10]);
                    }

                    if (locale.Contains("es"))
                    {
                        hotspot.SetImageDefault(data[13]);
                    }
                    else
                    {
                        hotspot.SetImageDefault(data[12]);
                    }

                    if (data.Length > 14 && data[14] != null && data[14] != string.Empty)
                    {
                        hotspot.SetMaxDistance(float.Parse(data[14], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        hotspot.SetMaxDistance(20); // Default
                    }
                    if (data.Length > 15 && data[15] != null && data[15] != string.Empty)
                    {
                        hotspot.SetMinDistance(float.Parse(data[15], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        hotspot.SetMinDistance(2); // Default
                    }

                    hotspots.Add(hotspot);
                }
            }
        }

        return hotspots;
    }
}

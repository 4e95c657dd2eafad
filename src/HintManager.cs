/*
 * Loads hint text from a bundled JSON resource once in Awake and, on request, turns the part for
 * the current language, scene and display mode into Hint objects. The three selectors are static
 * fields set independently, and GetHints reads all of them, so they must name entries present in
 * the resource.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class HintManager : Singleton<HintManager>
{
	private static string language;
	private static string sceneId;
	private static string mode;

	private static JSONObject root;
	/// <summary>
	/// Replaced by a new list on each GetHints call.
	/// </summary>
	private static List<Hint> hints;

	void Awake()
	{
		TextAsset file = Resources.Load<TextAsset>("IO/JSON/hints");
		root = new JSONObject(file.ToString());

		language = "English";
		mode = "fullscreen";
		hints = new List<Hint>();
	}
	
	// Language
	public static string GetLanguage()
	{
		return language;
	}
	
	public static void SetLanguage(string value)
	{
		language = value;
	}

	public static void SetSceneId(string id)
	{
		sceneId = id;
	}

	public static string GetSceneId()
	{
		return sceneId;
	}

	public static void SetMode(string m)
	{
		mode = m;
	}

	public static string GetMode()
	{
		return mode;
	}

	/// <summary>
	/// Builds hints from root[language][sceneId][key][mode]; with no scene id the result is empty.
	/// Timeout is parsed from the number's text and autoresume from a "true" or "false" string.
	/// </summary>
	public static List<Hint> GetHints()
	{
		hints = new List<Hint>();
		if (sceneId != null) {
			JSONObject items = root.GetField(language).GetField(sceneId);

			foreach (string hint_key in items.keys.ToArray()) {
				JSONObject hint_json = items.GetField(hint_key).GetField(mode);

				Hint hint = new Hint(hint_key);
				hint.Title = hint_json.GetField("title").str;
				hint.Payload = hint_json.GetField("payload").str;
				hint.Image = hint_json.GetField("image").str;
				hint.Timeout = int.Parse(hint_json.GetField("timeout").ToString());
				hint.Autoresume = bool.Parse(hint_json.GetField("autoresume").str);
				hints.Add(hint);
			}
		}
		return hints;
	}
}

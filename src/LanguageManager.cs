/*
 * Holds UI strings per language, loaded in Awake from the remote copy when one is available and
 * otherwise from the bundled resource, and looks them up by key for the current language. Start
 * then applies the current language, which also fills the list of available language names.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class LanguageManager : Singleton<LanguageManager> {
	public static string language = "English";
	public static string[] languages;
	private static JSONObject root;

	// Remote
	private string fileId = "language";

	void Awake()
	{
		Load();
	}

	void Start() 
	{
		SetLanguage(LanguageManager.language);
	}

	// Load from document
	private void Load()
	{
		if (Remote.RemoteContentController.IsAvailable("UI", fileId)) {
			string path = Remote.RemoteContentController.GetFilePath("UI", fileId);
			
			root = new JSONObject(Remote.RemoteContentController.LoadFile(path));
		} else {
			TextAsset file = Resources.Load<TextAsset>("IO/JSON/language");
			root = new JSONObject(file.ToString());
		}
	}

	public static void SetLanguage(string lang)
	{
		language = lang;

		if (root != null) {
			// The document's top-level keys are the language names.
			languages = root.keys.ToArray();
		}
	}

	/// <summary>
	/// Returns the key itself when the current language lacks it, and turns the two-character
	/// sequence backslash-n into a real line break.
	/// </summary>
	public static string GetValue(string name)
	{
		if (root && root.GetField(language).GetField(name) != null) {
			return root.GetField(language).GetField(name).str.Replace("\\n", "\n");
		}
		return name;
	}
}

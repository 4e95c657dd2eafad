/*
 * Holds playback data for one scene: its frame range, number and name, and its clips keyed by id,
 * as built by ContentManager.PopulateSceneItem. The clip count chooses the playback style, driven
 * with more than one clip and guided otherwise.
 */
using System;
using System.Collections.Generic;

/*
	A ContentItem class representing the Scene entity
	This class defines frames, clips, etc. for video playback
*/
public class SceneItem : ContentItem
{
	private int startFrame;
	private int endFrame;
	private int sceneNumber;
	private string sceneName;
	private Dictionary<string, ClipItem> clips;
	
	public SceneItem(string id)
	{
		this.id = id;
		this.startFrame = 0;
		this.endFrame = 0;
		// -1 marks an unset number, which GetSceneNumber reports as 0.
		this.sceneNumber = -1;
		this.sceneName = string.Empty;
		this.clips = new Dictionary<string, ClipItem>();
	}
	
	// Playback Frame Positions
	public void SetStartFrame(int frame)
	{
		this.startFrame = frame;
	}
	
	public int GetStartFrame()
	{
		return this.startFrame;
	}
	
	public void SetEndFrame(int frame)
	{
		this.endFrame = frame;
	}
	
	public int GetEndFrame()
	{
		return this.endFrame;
	}
	
	// Scene
	public void SetSceneNumber(int number)
	{
		this.sceneNumber = number;
	}
	
	public int GetSceneNumber()
	{
		// Returns the stored zero-based number plus one, so a JSON Number of 0 reads as scene 1;
		// ToString prints the raw value.
		return this.sceneNumber+1;
	}
	
	public void SetSceneName(string name)
	{
		this.sceneName = name;
	}
	
	public string GetSceneName()
	{
		return this.sceneName;
	}

	public void AddClip(string key, ClipItem clip)
	{
		this.clips.Add(key, clip);
	}

	public int GetClipNumber(string key)
	{
		ClipItem temp;
		// TryGetValue leaves temp at its default when key is absent, so key should be one added
		// through AddClip.
		this.clips.TryGetValue(key, out temp);
		return temp.GetNumber();
	}

	public string GetClipName(string key, string locale)
	{
		ClipItem temp;
		this.clips.TryGetValue(key, out temp);
		return temp.GetName(locale);
	}
	
	public Dictionary<string, ClipItem> GetClips()
	{
		return this.clips;
	}

	public bool IsDriven()
	{
		// IsDriven and IsGuided are exact complements: zero or one clip counts as guided.
		return this.clips.Count > 1;
	}

	public bool IsGuided()
	{
		return this.clips.Count <= 1;
	}
	
	public override string ToString()
	{
		string result = base.ToString();
		result += "[sceneNumber]: " + this.sceneNumber.ToString() + "\n";
		result += "[sceneName]: " + this.sceneName + "\n";
		result += "[startFrame]: " + this.startFrame.ToString() + "\n";
		result += "[endFrame]: " + this.endFrame + "\n";
		result += "[clips]: " + this.clips.Count + "\n";
		return result;
	}
}

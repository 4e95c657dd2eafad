/*
	A ContentItem class representing the PlayableItem entity
	NOTE: PlayableItem objects are expected to contain a SceneItem and a preview image
*/
public class PlayableItem : ContentItem
{
	private string preview;
	private SceneItem scene;

	public PlayableItem()
	{
	
	}

	public void SetPreviewImage(string name)
	{
		this.preview = name;
	}

	public string GetPreviewImage()
	{
		return this.preview;
	}
	
	public void SetScene(SceneItem scene)
	{
		this.scene = scene;
	}
	
	public SceneItem GetScene()
	{
		return this.scene;
	}
	
	/// <summary>
	/// True only after SetScene; the loader calls it only when the JSON has a "Scene".
	/// </summary>
	public override bool HasScene()
	{
		return this.scene != null;
	}
	
	public override string ToString()
	{
		string result = base.ToString();
		result += "\n[preview]: " + this.preview + "\n";
		if (this.scene != null) {
			result += "[scene]: " + this.scene.GetSceneName() + "\n";
		}
		return result;
	}
}

/*
	A ContentItem class representing the Clip entity
	A clip is one animation of a SceneItem; driven scenes hold several
*/
public class ClipItem : ContentItem
{
	private int number;

	public ClipItem(string id)
	{
		this.id = id;
		// Fixes the type the base class's IsProduct and IsSystem checks read.
		this.type = ContentItem.ContentItemType.clip;
	}

	public void SetNumber(int number)
	{
		this.number = number;
	}

	public int GetNumber()
	{
		return this.number;
	}
}

using System.Linq;

/*
	A ContentItem class representing the System entity
*/
public class SystemItem : ContentItem
{	
	public SystemItem(string id)
	{
		this.id = id;
		this.type = ContentItem.ContentItemType.system;
	}
	
	public bool HasSubsystems()
	{
		// Only the first child is checked; GetTracts relies on this to decide whether tracts sit
		// directly under the system.
		return HasChildren() && this.children.First().type == ContentItem.ContentItemType.subsystem;
	}
}

using System.Linq;

/*
	A ContentItem class representing the Subsystem entity
*/
public class SubsystemItem : ContentItem
{
	public SubsystemItem(string id)
	{
		this.id = id;
		this.type = ContentItem.ContentItemType.subsystem;
	}
	
	public bool HasTracts()
	{
		// Only the first child is checked; the children are assumed to share one type.
		return HasChildren() && this.children.First().type == ContentItem.ContentItemType.tract;
	}
}

using System.Linq;

/*
	A ContentItem class representing the Tract entity
*/
public class TractItem : PlayableItem
{
	public TractItem(string id)
	{
		this.id = id;
		this.type = ContentItem.ContentItemType.tract;
	}
	
	public bool HasItineraries()
	{
		// Only the first child is checked; the children are assumed to share one type.
		return HasChildren() && this.children.First().type == ContentItem.ContentItemType.itinerary;
	}
}

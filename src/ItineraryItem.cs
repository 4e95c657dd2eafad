/*
	A ContentItem class representing the Itinerary entity
*/
public class ItineraryItem : PlayableItem
{
	/// <summary>
	/// The loader attaches each itinerary under a tract.
	/// </summary>
	public ItineraryItem(string id)
	{
		this.id = id;
		this.type = ContentItem.ContentItemType.itinerary;
	}
}

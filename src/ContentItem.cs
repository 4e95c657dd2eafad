/*
 * Holds one node of the content catalog tree: its kind, id, English and Spanish texts, image
 * names, a parent link, its child items and the scenes it holds. An item counts as active only
 * while both its catalog status and its own active flag are true, so either one can switch it off
 * on its own. Parent and child links are set by separate calls, and AddChild does not set the
 * child's parent, so callers must keep both sides in step.
 */
using System.Collections.Generic;

/*
	The base class of the content entities: systems, subsystems, tracts, itineraries, products, scenes and clips
	NOTE: an item is active when the catalog enables it and no unpurchased product holds it
*/
public class ContentItem
{
	public enum ContentItemType
	{
		system,
		subsystem,
		tract,
		itinerary,
		product,
		scene,
		clip
	}
	public ContentItemType type;

	protected string id;
	protected List<ContentItem> children;

	private string name_en;
	private string name_es;
	private string description_en;
	private string description_es;
	private string icon;
	private string preview;
	private bool status = true;
	private bool visible = true;
	private bool active = true;
	private ContentItem parent;
	private List<SceneItem> scenes;

	public ContentItem()
	{
		// Both lists start empty, so HasChildren and ContainsScene give false until items are
		// added; nothing in this class removes entries.
		this.children = new List<ContentItem>();
		this.scenes = new List<SceneItem>();
	}

	// Id Attribute
	public string GetId()
	{
		return this.id;
	}

	// Name Attribute
	public void SetName(string text, string locale="en")
	{
		// Any locale other than "es", null included, selects the English field; GetName and the
		// description pair follow the same rule.
		if (locale == "es") {
			this.name_es = text;
		} else {
			this.name_en = text;
		}
	}

	public string GetName(string locale="en")
	{
		if (locale == "es") {
			return this.name_es;
		} else {
			return this.name_en;
		}
	}

	// Description Attribute
	public void SetDescription(string text, string locale="en")
	{
		if (locale == "es") {
			this.description_es = text;
		} else {
			this.description_en = text;
		}
	}

	public string GetDescription(string locale="en")
	{
		if (locale == "es") {
			return this.description_es;
		} else {
			return this.description_en;
		}
	}

	// Icon and Preview images
	public void SetIcon(string name)
	{
		this.icon = name;
	}

	public void SetPreview(string name)
	{
		this.preview = name;
	}

	public string GetPreview()
	{
		return this.preview;
	}

	// Catalog status ("enabled")
	public void SetStatus(bool status)
	{
		this.status = status;
	}

	// Visibility
	public void SetVisibility(bool visible)
	{
		this.visible = visible;
	}

	public bool IsVisible()
	{
		return this.visible;
	}

	// Activity: a product's items are disabled until it is purchased
	public void SetActive(bool active)
	{
		this.active = active;
	}

	public void Disable()
	{
		this.active = false;
	}

	public bool IsActive()
	{
		// Both flags start true; for example SetStatus(false) followed by SetActive(true) still
		// gives false, because SetActive cannot override a disabled catalog status.
		return this.status && this.active;
	}

	// Parent
	public void SetParent(ContentItem item)
	{
		this.parent = item;
	}

	public ContentItem GetParent()
	{
		return this.parent;
	}

	public bool HasParent()
	{
		return this.parent != null;
	}

	// Children
	public void AddChild(ContentItem item)
	{
		this.children.Add(item);
	}

	public List<ContentItem> GetChildren()
	{
		// Returns the live list, so a caller adding to it changes this item's children.
		return this.children;
	}

	public bool HasChildren()
	{
		return this.children.Count > 0;
	}

	// Scenes held by this item or below it
	public void AddScene(SceneItem scene)
	{
		this.scenes.Add(scene);
	}

	public bool ContainsScene(SceneItem scene)
	{
		// List.Contains uses SceneItem's Equals, which is reference equality unless that type
		// overrides it; AddScene does not skip duplicates.
		return this.scenes.Contains(scene);
	}

	public virtual bool HasScene()
	{
		// A base item reports no scene; the method is virtual so a subclass can answer otherwise.
		return false;
	}

	public bool IsProduct()
	{
		return this.type == ContentItemType.product;
	}

	public bool IsSystem()
	{
		return this.type == ContentItemType.system;
	}

	public override string ToString()
	{
		// Starts with the object's default text, its type name; the descriptions, preview and
		// scene list are left out.
		string result = base.ToString();
		result += "\n[id]: " + this.id + "\n";
		result += "[type]: " + this.type.ToString() + "\n";
		result += "[name_en]: " + this.name_en + "\n";
		result += "[name_es]: " + this.name_es + "\n";
		result += "[icon]: " + this.icon + "\n";
		result += "[status]: " + this.status.ToString() + "\n";
		result += "[visible]: " + this.visible.ToString() + "\n";
		result += "[active]: " + this.active.ToString() + "\n";
		result += "[children]: " + this.children.Count + "\n";
		return result;
	}
}

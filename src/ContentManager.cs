/*
 * Builds the app's content catalogue from a JSON document and tracks which item the user has
 * selected at each level of it. LoadItems reads the remote copy when one is available and
 * otherwise the bundled resource. It then walks systems, optional subsystems, tracts and
 * itineraries, handing each node to PopulateItem, which links parents and children and builds a
 * SceneItem for tracts and itineraries. Products are parsed last so they can point at content
 * already built. All state is static and shared: the three lists, the four selection fields and
 * the version strings, and the selection methods expect higher levels to be chosen before lower
 * ones.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class ContentManager : Singleton<ContentManager>
{
	/// <summary>
	/// Set to the Systems node while systems are parsed, then replaced by the Products node, which
	/// it keeps after LoadItems.
	/// </summary>
	public static JSONObject rootJSON;
	/// <summary>
	/// Holds only top-level system items; deeper items are reached through their children lists.
	/// </summary>
	private static List<ContentItem> items = new List<ContentItem>();
	private static List<ContentItem> products = new List<ContentItem>();
	/// <summary>
	/// Every SceneItem built during loading, appended in parse order.
	/// </summary>
	private static List<ContentItem> scenes = new List<ContentItem>();
	public static string language;

	// Selected
	public static ContentItem system;
	/// <summary>
	/// Reset clears each of these selections together with every level below it.
	/// </summary>
	public static ContentItem subsystem;
	public static ContentItem tract;
	public static ContentItem itinerary;

	// Remote
	private static string fileId = "content";

	// Version
	public static string versionNumber;
	public static string buildNumber;

	/// <summary>
	/// Loads only while the system list is still empty, so a later Start does not parse the content
	/// again; the selection is then cleared.
	/// </summary>
	void Start()
	{
		language = "English";

		if (items != null && items.Count == 0) {
			LoadItems();
			Reset();
		}
	}

	/// <summary>
	/// Clears the named level and every level below it; "all" behaves like "systems", and an
	/// unrecognised type clears nothing. For example Reset("tracts") keeps system and subsystem but
	/// nulls tract and itinerary.
	/// </summary>
	public static void Reset(string type = "all")
	{
		if (type.Equals("systems") || type.Equals("all")) {
			system = null;
			subsystem = null;
			tract = null;
			itinerary = null;
		} else if (type.Equals("subsystems")) {
			subsystem = null;
			tract = null;
			itinerary = null;
		} else if (type.Equals("tracts")) {
			tract = null;
			itinerary = null;
		} else if (type.Equals("itineraries")) {
			itinerary = null;
		}
	}

	/// <summary>
	/// Stores the name only; no content is reloaded here.
	/// </summary>
	public static void SetLanguage(string lang, bool force = false)
	{
		if (lang != language) {
			language = lang;
		}
	}

	/// <summary>
	/// Clears the selection before rebuilding, because the old selected objects are not part of the
	/// freshly built lists, then asks the UI controller to reset through Unity's SendMessage.
	/// </summary>
	public static void ReloadUI()
	{
		Reset();
		LoadItems();

		UIController uiController = Singleton<UIController>.Instance;
		uiController.SendMessage("Reset", true);
	}

	private static void LoadItems()
	{
		// Emptying the lists first makes a reload replace the catalogue rather than append to it.
		items.Clear();
		products.Clear();
		scenes.Clear();

		JSONObject root;

		// A remote copy takes priority over the one bundled under Resources.
		if (Remote.RemoteContentController.IsAvailable("UI", fileId)) {
			string path = Remote.RemoteContentController.GetFilePath("UI", fileId);

			root = new JSONObject(Remote.RemoteContentController.LoadFile(path));
		} else {
			root = new JSONObject(Resources.Load<TextAsset>("IO/JSON/content").ToString());
		}

		// Version and Build are optional; when absent the values from an earlier load are kept.
		if (root.HasField("Version"))	versionNumber = root.GetField("Version").str;
		if (root.HasField("Build"))		buildNumber = root.GetField("Build").str;

		// Content Systems
		rootJSON = root.GetField("Systems");
		// Each system becomes a SystemItem that is added to items only after all its descendants
		// are attached.
		foreach (string sys_key in rootJSON.keys.ToArray()) {
			JSONObject sys_json = rootJSON.GetField(sys_key);
			SystemItem systemItem = new SystemItem(sys_key);
			ContentManager.PopulateItem(sys_json, systemItem);
			
			// Content Subsystems
			if (sys_json.HasField("Subsystems")) {
				// With a Subsystems field the tree is system, subsystem, tract, itinerary, and
				// every subsystem must carry a Tracts object.
				foreach (string sub_key in sys_json.GetField("Subsystems").keys.ToArray()) {
					JSONObject sub_json = sys_json.GetField("Subsystems").GetField(sub_key);
					SubsystemItem subsystemItem = new SubsystemItem(sub_key);
					ContentManager.PopulateItem(sub_json, subsystemItem, parent:systemItem);
					
					// Content Tracts
					foreach (string tract_key in sub_json.GetField("Tracts").keys.ToArray()) {
						JSONObject tract_json = sub_json.GetField("Tracts").GetField(tract_key);
						TractItem tractItem = new TractItem(tract_key);
						ContentManager.PopulateItem(tract_json, tractItem, parent:subsystemItem);
						
						// Content Itineraries
						if (tract_json.HasField("Itineraries")) {
							// Itineraries are optional under each tract.
							foreach (string itinerary_key in tract_json.GetField("Itineraries").keys.ToArray()) {
								JSONObject itinerary_json = tract_json.GetField("Itineraries").GetField(itinerary_key);
								ItineraryItem itineraryItem = new ItineraryItem(itinerary_key);
								ContentManager.PopulateItem(itinerary_json, itineraryItem, parent:tractItem);
							}
						}
					}
				}
			} else {
				// Content Tracts
				foreach (string tract_key in sys_json.GetField("Tracts").keys.ToArray()) {
					// Without Subsystems the tracts hang directly under the system, so
					// SystemItem.HasSubsystems reports false for it.
					JSONObject tract_json = sys_json.GetField("Tracts").GetField(tract_key);
					TractItem tractItem = new TractItem(tract_key);
					ContentManager.PopulateItem(tract_json, tractItem, parent:systemItem);
					
					// Content Itineraries
					if (tract_json.HasField("Itineraries")) {
						foreach (string itinerary_key in tract_json.GetField("Itineraries").keys.ToArray()) {
							JSONObject itinerary_json = tract_json.GetField("Itineraries").GetField(itinerary_key);
							ItineraryItem itineraryItem = new ItineraryItem(itinerary_key);
							ContentManager.PopulateItem(itinerary_json, itineraryItem, parent:tractItem);
						}
					}
				}
			}
			if (items != null) items.Add(systemItem);
		}

		// Products
		rootJSON = root.GetField("Products");
		// In demo mode no products are built, so the products list stays empty and
		// IsSceneAvailable finds no purchased product.
		if (!Singleton<DemoManager>.Instance.demoIsAvailable) {
			foreach (string prod_key in rootJSON.keys.ToArray()) {
				JSONObject prod_json = rootJSON.GetField(prod_key);
				ProductItem productItem = new ProductItem(prod_key);
				ContentManager.PopulateItem(prod_json, productItem);

				// Purchased Status 
				if (prod_json.HasField("Purchased")) {
					// Purchased is stored as text and must read "true" or "false", in any letter
					// case Boolean.Parse accepts.
					productItem.Purchase(System.Boolean.Parse(prod_json.GetField("Purchased").str));
				}
				// Price
				if (prod_json.HasField("Price")) {
					// Price is read through its text form with the invariant culture, so 4.99
					// parses the same on devices whose locale uses a decimal comma.
					productItem.SetPrice(float.Parse(prod_json.GetField("Price").ToString(), CultureInfo.InvariantCulture));
				}
				// Type
				if (prod_json.HasField("Type")) {
					// Any Type other than "bundle", compared after lowering its case, becomes
					// system.
					if (prod_json.GetField("Type").str.ToLower().Equals("bundle")) {
						productItem.SetProductType(ProductItem.ProductItemType.bundle);
					} else {
						productItem.SetProductType(ProductItem.ProductItemType.system);
					}
				}
				// Apple Store Id
				if (prod_json.HasField("AppleStoreId")) {
					productItem.SetAppleStoreId(prod_json.GetField("AppleStoreId").str);
				}
				// Google Play Id
				if (prod_json.HasField("GooglePlayId")) {
					productItem.SetGooglePlayId(prod_json.GetField("GooglePlayId").str);
				}
				// Content Items
				if (prod_json.HasField("Items")) {
					JSONObject item_json = prod_json.GetField("Items");
					// A single string id is matched among top-level systems only, while an array
					// of ids is searched through the tree with FindItem; each item found is
					// disabled before being attached to the product.
					if (item_json.type == JSONObject.Type.STRING) {
						ContentItem item_content = ContentManager.GetItem(item_json.str);
						if (item_content != null) {
							item_content.Disable();
							productItem.AddContentItem(item_content);
						}
					} else if (item_json.type == JSONObject.Type.ARRAY) {
						foreach (JSONObject sub_item_json in item_json.list) {
							ContentItem item_content = ContentManager.FindItem(sub_item_json.str, items);
							if (item_content != null) {
								item_content.Disable();
								productItem.AddContentItem(item_content);
							}
						}
					}
				}
				// Related Products
				if (prod_json.HasField("Products")) {
					JSONObject item_json = prod_json.GetField("Products");
					if (item_json.type == JSONObject.Type.ARRAY) {
						foreach (JSONObject sub_prod_json in item_json.list) {
							// Related products are looked up only among products already added, so
							// a product can refer only to those parsed before it; the cast expects
							// that list to hold ProductItems.
							ProductItem item_content = (ProductItem)ContentManager.FindItem(sub_prod_json.str, products);
							if (item_content != null) {
								productItem.AddRelatedProduct(item_content);
							}
						}
					}
				}

				if (products != null) products.Add(productItem);
			}
		}
	}
	
	/// <summary>
	/// Copies the fields shared by every content node onto item: status, visibility, English and
	/// Spanish names and descriptions, icon and preview, then links it to parent in both
	/// directions. In demo mode every item is enabled and any item with a Visible field is shown
	/// whatever its value. Outside demo mode Status must be present, and only the exact text
	/// "enabled" enables the item. Tracts and itineraries continue into PopulateSceneItem.
	/// </summary>
	private static void PopulateItem(JSONObject json, ContentItem item, ContentItem parent = null)
	{
		// Demo Mode
		if (Singleton<DemoManager>.Instance.demoIsAvailable) {
			item.SetStatus(true);
			if (json.HasField("Visible")) {
				item.SetVisibility(true);
			}
		} else {
			item.SetStatus(json.GetField("Status").str.Equals("enabled"));
			if (json.HasField("Visible")) {
				item.SetVisibility(System.Boolean.Parse(json.GetField("Visible").str));
			}
		}
		item.SetName(json.GetField("en").GetField("Name").str, "en");
		item.SetName(json.GetField("es").GetField("Name").str, "es");
		item.SetDescription(json.GetField("en").GetField("Description").str, "en");
		item.SetDescription(json.GetField("es").GetField("Description").str, "es");

		// Icon and Preview image
		if (json.HasField("Icon"))		item.SetIcon(json.GetField("Icon").str);
		if (json.HasField("Preview"))	item.SetPreview(json.GetField("Preview").str);

		// Set item parent
		if (parent != null) {
			item.SetParent(parent);
			parent.AddChild(item);
		}

		// Scene item
		if (item.type == ContentItem.ContentItemType.tract || item.type == ContentItem.ContentItemType.itinerary) {
			ContentManager.PopulateSceneItem(json, item);
		}
	}
	
	/// <summary>
	/// Requires item to be a PlayableItem, which TractItem and ItineraryItem are, and an Image
	/// field. A Scene object yields a SceneItem that carries the item's localized names, an
	/// optional number and name, and its clips; the scene is stored on the playable item, appended
	/// to scenes and registered on the item and all its ancestors.
	/// </summary>
	private static void PopulateSceneItem(JSONObject json, ContentItem item)
	{
		PlayableItem playableItem = (PlayableItem)item;
		playableItem.SetPreviewImage(json.GetField("Image").str);

		// Scene Item
		if (json.HasField("Scene")) {
			JSONObject scene_json = json.GetField("Scene");

			SceneItem sceneItem = new SceneItem(scene_json.GetField("Id").str);
			sceneItem.SetName(item.GetName("en"), "en");
			sceneItem.SetName(item.GetName("es"), "es");
			// The number is parsed from the JSON value's text form.
			if (scene_json.HasField("Number"))	sceneItem.SetSceneNumber(int.Parse( scene_json.GetField("Number").ToString() ));
			if (scene_json.HasField("Name"))	sceneItem.SetSceneName(scene_json.GetField("Name").str);
			// Scene clips
			if (scene_json.HasField("Clips")) {
				foreach (string clip_key in scene_json.GetField("Clips").keys.ToArray()) {
					JSONObject clip_json = scene_json.GetField("Clips").GetField(clip_key);

					ClipItem clip = new ClipItem(clip_key);
					clip.SetNumber(int.Parse(clip_json.GetField("Number").ToString()));
					if (clip_json.HasField("en"))	clip.SetName(clip_json.GetField("en").GetField("Name").str, "en");
					if (clip_json.HasField("es"))	clip.SetName(clip_json.GetField("es").GetField("Name").str, "es");


					// Only the clip numbered 0 supplies the scene's frame range; a scene without
					// such a clip keeps startFrame and endFrame at 0.
					if (int.Parse(clip_json.GetField("Number").ToString()) == 0) {
						if (clip_json.HasField("StartFrame"))	sceneItem.SetStartFrame( int.Parse( clip_json.GetField("StartFrame").ToString() ));
						if (clip_json.HasField("EndFrame"))	sceneItem.SetEndFrame( int.Parse ( clip_json.GetField("EndFrame").ToString() ));
					}

					// AddClip uses Dictionary.Add, which throws on a key already present.
					sceneItem.AddClip(clip_key, clip);
				}
			}

			playableItem.SetScene(sceneItem);
			scenes.Add(sceneItem);

			// The loop registers the scene on the item and on each ancestor that still has a
			// parent, and the call after it covers the root. For an itinerary under a tract,
			// subsystem and system, the loop adds to the itinerary, tract and subsystem, and the
			// last call adds to the system.
			while (item.HasParent()) {
				item.AddScene(sceneItem);
				item = item.GetParent();
			}

			// Hub / System
			item.AddScene(sceneItem);
		}
	}

	#region Get Content
	/// <summary>
	/// Maps a case-insensitive level name to its list; "store" means products and any other value
	/// returns null. For systems and store the manager's own lists are returned, so changing them
	/// changes the catalogue.
	/// </summary>
	public static List<ContentItem> GetItems(string type)
	{
		if (string.Equals(type, "systems", StringComparison.OrdinalIgnoreCase))			return GetSystems();
		if (string.Equals(type, "subsystems", StringComparison.OrdinalIgnoreCase))		return GetSubsystems();
		if (string.Equals(type, "tracts", StringComparison.OrdinalIgnoreCase))			return GetTracts();
		if (string.Equals(type, "itineraries", StringComparison.OrdinalIgnoreCase))		return GetItineraries();
		if (string.Equals(type, "store", StringComparison.OrdinalIgnoreCase)) 			return GetProducts();
		return null;
	}

	public static string GetVersionNumber()
	{
		return versionNumber;
	}
	public static string GetBuildNumber()
	{
		return buildNumber;
	}
	/// <summary>
	/// Compares ids ordinally, and case-sensitively, against top-level systems only; used for a
	/// product's single-string Items.
	/// </summary>
	private static ContentItem GetItem(string id)
	{
		foreach (ContentItem item in items) {
			if (string.Equals(item.GetId(), id)) {
				return item;
			}
		}
		return null;
	}
	public static ContentItem FindItem(string id)
	{
		return ContentManager.FindItem(id, items);
	}
	public static ContentItem FindItem(string id, List<ContentItem> items)
	{
		foreach (ContentItem item in items) {
			if (item.HasChildren()) {
				foreach (ContentItem child in item.GetChildren()) {
					if (child.HasChildren()) {
						foreach (ContentItem subchild in child.GetChildren()) {
							if (subchild.HasChildren()) {
								foreach (ContentItem subsubchild in subchild.GetChildren()) {
									if (string.Equals(subsubchild.GetId(), id)) {
										return subsubchild;
									}
								}
							}
							if (string.Equals(subchild.GetId(), id)) {
								return subchild;
							}
						}
					}
					if (string.Equals(child.GetId(), id)) {
						return child;
					}
				}
			}
			if (string.Equals(item.GetId(), id)) {
				return item;
			}
		}
		return null;
	}
	/// <summary>
	/// Routes the item to the selection field for its type; any other type leaves the selection
	/// unchanged.
	/// </summary>
	public static void SetItem(ContentItem item)
	{
		if (item.type == ContentItem.ContentItemType.system) {
			ContentManager.SetSystem(item);
		} else if (item.type == ContentItem.ContentItemType.subsystem) {
			ContentManager.SetSubsystem(item);
		} else if (item.type == ContentItem.ContentItemType.tract) {
			ContentManager.SetTract(item);
		} else if (item.type == ContentItem.ContentItemType.itinerary) {
			ContentManager.SetItinerary(item);
		}
	}
	/// <summary>
	/// Selects the first item in the list whose id equals id; with no match the selection stays as
	/// it was.
	/// </summary>
	public static void SetItem(string id, List<ContentItem> items)
	{
		foreach (ContentItem item in items) {
			if (item.GetId().Equals(id)) {
				ContentManager.SetItem(item);
				break;
			}
		}
	}
	public static ContentItem GetSelectedItem(string type)
	{
		if (string.Equals(type, "systems", StringComparison.OrdinalIgnoreCase))			return system;
		if (string.Equals(type, "subsystems", StringComparison.OrdinalIgnoreCase))		return subsystem;
		if (string.Equals(type, "tracts", StringComparison.OrdinalIgnoreCase))			return tract;
		if (string.Equals(type, "itineraries", StringComparison.OrdinalIgnoreCase))		return itinerary;
		return null;
	}
	/// <summary>
	/// Filters by IsActive into a new list; a null input, such as GetSubsystems with no system
	/// selected, yields an empty list rather than null.
	/// </summary>
	private static List<ContentItem> GetActiveItems(List<ContentItem> items)
	{
		List<ContentItem> temp = new List<ContentItem>();
		if (items != null) {
			foreach (ContentItem item in items) {
				if (item.IsActive()) temp.Add(item);
			}
		}
		return temp;
	}
	#endregion

	#region Systems
	public static void SetSystem(ContentItem item)
	{
		system = item;
	}
	/// <summary>
	/// Looks only among top-level systems.
	/// </summary>
	public static void SetSystem(string id)
	{
		ContentManager.SetItem(id, items);
	}
	public static bool IsSystemSet()
	{
		return system != null;
	}
	public static ContentItem GetSystem()
	{
		return system;
	}
	
	public static List<ContentItem> GetSystems()
	{
		return items;
	}

	public static List<ContentItem> GetActiveSystems()
	{
		return GetActiveItems(GetSystems());
	}
	#endregion

	#region Subsystems
	public static void SetSubsystem(ContentItem item)
	{
		subsystem = item;
	}
	/// <summary>
	/// Does nothing while no system is selected.
	/// </summary>
	public static void SetSubsystem(string id)
	{
		if (system != null) {
			ContentManager.SetItem(id, system.GetChildren());
		}
	}
	public static bool IsSubsystemSet()
	{
		return subsystem != null;
	}
	public static ContentItem GetSubsystem()
	{
		return subsystem;
	}
	
	public static List<ContentItem> GetSubsystems()
	{
		if (system != null) {
			return system.GetChildren();
		}
		return null;
	}

	public static List<ContentItem> GetActiveSubsystems()
	{
		return GetActiveItems(GetSubsystems());
	}
	#endregion

	#region Tracts
	public static void SetTract(ContentItem item)
	{
		tract = item;
	}
	/// <summary>
	/// With no subsystem selected the tract is taken from the system's own children, so a system
	/// must be selected first.
	/// </summary>
	public static void SetTract(string id)
	{
		if (subsystem != null) {
			ContentManager.SetItem(id, subsystem.GetChildren());
		} else {
			ContentManager.SetItem(id, system.GetChildren());
		}
	}
	public static bool IsTractSet()
	{
		return tract != null;
	}
	public static ContentItem GetTract()
	{
		return tract;
	}
	
	/// <summary>
	/// Returns the selected subsystem's children, or the system's children when that system has no
	/// subsystems, and null when the system has subsystems but none is selected. When no subsystem
	/// is set, a system must be selected.
	/// </summary>
	public static List<ContentItem> GetTracts()
	{
		if (subsystem != null) {
			return subsystem.GetChildren();
		} else {
			SystemItem temp = (SystemItem)system;
			if (!temp.HasSubsystems()) {
				return system.GetChildren();
			}
		}
		return null;
	}

	public static List<ContentItem> GetActiveTracts()
	{
		return GetActiveItems(GetTracts());
	}
	#endregion

	#region Itineraries
	public static void SetItinerary(ContentItem item)
	{
		itinerary = item;
	}
	/// <summary>
	/// Does nothing while no tract is selected.
	/// </summary>
	public static void SetItinerary(string id)
	{
		if (tract != null) {
			ContentManager.SetItem(id, tract.GetChildren());
		}
	}
	public static bool IsItinerarySet()
	{
		return itinerary != null;
	}
	public static ContentItem GetItinerary()
	{
		return itinerary;
	}
	
	public static List<ContentItem> GetItineraries()
	{
		if (tract != null) {
			return tract.GetChildren();
		}
		return null;
	}
	
	public static List<ContentItem> GetActiveItineraries()
	{
		return GetActiveItems(GetItineraries());
	}
	#endregion

	#region Products
	public static List<ContentItem> GetProducts()
	{
		return products;
	}
	
	/// <summary>
	/// Returns the first product with an equal id, or null.
	/// </summary>
	public static ProductItem GetProduct(string id)
	{
		foreach (ContentItem item in products) {
			ProductItem prod = (ProductItem)item;
			if (string.Equals(prod.GetId(), id)) {
				return prod;
			}
		}
		return null;
	}
	#endregion

	#region Scenes
	public static List<ContentItem> GetScenes()
	{
		return scenes;
	}
	
	/// <summary>
	/// Returns the first scene with an equal id, or null.
	/// </summary>
	public static SceneItem GetScene(string id)
	{
		foreach (ContentItem i in scenes) {
			SceneItem scene = (SceneItem) i;
			if (string.Equals(scene.GetId(), id)) {
				return scene;
			}
		}
		return null;
	}
	
	/// <summary>
	/// True only when a purchased product holds a content item whose registered scenes include
	/// scene; it depends on PopulateSceneItem having added each scene to all its ancestors.
	/// </summary>
	public static bool IsSceneAvailable(SceneItem scene)
	{
		foreach (ContentItem i in products) {
			ProductItem prod = (ProductItem)i;
			foreach (ContentItem j in prod.GetContentItems()) {
				if (prod.IsPurchased() && j.ContainsScene(scene)) {
					return true;
				}
			}
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Joins the English names of the set levels with hyphens and skips unset ones; a system "A"
	/// and tract "C" with no subsystem give "A-C", while a subsystem set without a system yields a
	/// leading hyphen.
	/// </summary>
	public static string GetFullPath()
	{
		string path = string.Empty;
		
		if (IsSystemSet())		path += GetSystem().GetName("en"); 
		if (IsSubsystemSet())	path += "-" + GetSubsystem().GetName("en");
		if (IsTractSet())		path += "-" + GetTract().GetName("en");
		if (IsItinerarySet())	path += "-" + GetItinerary().GetName("en");
		
		return path;
	}
}

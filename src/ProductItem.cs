/*
 * Describes a purchasable product: store identifiers for both app stores, price data, type,
 * purchase state, the content items it unlocks and its related products. ContentManager fills it
 * while parsing, and its IsPurchased and GetContentItems decide which scenes IsSceneAvailable
 * reports.
 */
using System;
using System.Linq;
using System.Collections.Generic;

/*
	A ContentItem class representing the Product entity
*/
public class ProductItem : ContentItem
{
	/// <summary>
	/// ContentManager assigns only bundle and system; system is also the default.
	/// </summary>
	public enum ProductItemType
	{
		system,
		subsystem,
		tract,
		itinerary,
		bundle
	}
	protected float price;
	protected float revenue;
	protected float tax;
	protected string category = string.Empty;
	/// <summary>
	/// Starts true, so a product whose JSON lacks Purchased counts as owned.
	/// </summary>
	protected bool purchased = true;
	protected ProductItemType productType = ProductItemType.system;

	protected string appleStoreId = string.Empty;
	protected string googlePlayId = string.Empty;
	
	private List<ContentItem> items;
	private List<ProductItem> products;
	
	public ProductItem(string id)
	{
		this.id = id;
		this.type = ContentItem.ContentItemType.product;
		this.items = new List<ContentItem>();
		this.products = new List<ProductItem>();
	}
	
	// Apple Store Id
	public void SetAppleStoreId(string id)
	{
		this.appleStoreId = id;
	}

	// Google Play Id
	public void SetGooglePlayId(string id)
	{
		this.googlePlayId = id;
	}

	public string GetAppleStoreId()
	{
		return this.appleStoreId;
	}

	public string GetGooglePlayId()
	{
		return this.googlePlayId;
	}

	public void SetProductType(ProductItemType type)
	{
		this.productType = type;
	}

	public ProductItemType GetProductType()
	{
		return this.productType;
	}
	
	public void SetCategory(string cat)
	{
		this.category = cat;
	}
	
	public string GetCategory()
	{
		return this.category;
	}
	
	public void SetPrice(float val)
	{
		this.price = val;
	}
	
	public float GetPrice()
	{
		return this.price;
	}
	
	public void SetRevenue(float val)
	{
		this.revenue = val;
	}
	
	public float GetRevenue()
	{
		return this.revenue;
	}
	
	public void SetTax(float val)
	{
		this.tax = val;
	}
	
	public float GetTax()
	{
		return this.tax;
	}
	
	public bool IsPurchased()
	{
		return this.purchased;
	}
	
	/// <summary>
	/// Stores status, then sets active every content item attached at the time of the call,
	/// whichever status is passed; items added afterwards are not touched.
	/// </summary>
	public void Purchase(bool status)
	{
		this.purchased = status;
		foreach (ContentItem item in this.items) {
			item.SetActive(true);
		}
	}

	// Content Items
	public void AddContentItem(ContentItem item)
	{
		this.items.Add(item);
	}
	
	/// <summary>
	/// Keeps the caller's list instance, so later changes through either reference are shared.
	/// </summary>
	public void SetContentItems(List<ContentItem> items)
	{
		this.items = items;
	}
	
	public ContentItem GetContentItem(string id)
	{
		foreach (ContentItem item in items) {
			if (item.GetId().Equals(id)) {
				return item;
			}
		}
		return null;
	}
	
	public List<ContentItem> GetContentItems()
	{
		return this.items;
	}
	
	public int GetNumberOfContentItems()
	{
		return this.items.Count;
	}
	
	// Contained Products
	public void AddRelatedProduct(ProductItem item)
	{
		this.products.Add(item);
	}
	
	public ProductItem GetRelatedProduct(string id)
	{
		foreach (ProductItem item in products) {
			if (item.GetId().Equals(id)) {
				return item;
			}
		}
		return null;
	}
	
	public List<ProductItem> GetRelatedProducts()
	{
		return this.products;
	}
	
	public bool IsBundle()
	{
		return this.productType == ProductItemType.bundle;
	}
	
	public override string ToString()
	{
		string result = base.ToString();
		result += "[productType]: " + this.productType.ToString() + "\n";
		result += "[appleStoreId]: " + this.appleStoreId + "\n";
		result += "[googlePlayId]: " + this.googlePlayId + "\n";
		result += "[purchased]: " + this.purchased.ToString() + "\n";
		result += "[price]: " + this.price.ToString() + "\n";
		
		if (this.items.Count() > 0) {
			result += "[items]: ";
			foreach (ContentItem item in items) {
				result += item.GetId() + ",";
			}
			// Drops the trailing comma, so items a and b print as "a,b".
			result = result.Remove(result.Length-1, 1);
		}
		
		return result;
	}
}

/*
 * Describes a signal placed in 3D space, with position, rotation, scale, a distance range and an
 * English and a Spanish title, typed as hotspot, label, target, indication or location. Values
 * come in through setters or public fields, and ToString lists them for inspection.
 */
using System;
using UnityEngine;

/*
	A class representing the Signal entity
*/
public class SignalItem
{
	public enum SignalItemType
	{
		hotspot,
		label,
		target,
		indication,
		location
	}
	protected string id;
	protected string title_en;
	protected string title_es;
	
	public Vector3 position;
	public Vector3 rotation;
	/// <summary>
	/// Separate from the localized titles; SetTitle does not fill it.
	/// </summary>
	public string title;
	public float scale;
	protected float minDistance;
	protected float maxDistance;
	
	/// <summary>
	/// A new signal is a label until its type is changed.
	/// </summary>
	public SignalItemType signalType = SignalItemType.label;
	/// <summary>
	/// Stored by SetLocale, while GetTitle uses its own locale argument.
	/// </summary>
	protected string locale = "en";
	
	public SignalItem()
	{
	}
	
	// Id Attribute
	public void SetId(string text)
	{
		this.id = text;
	}
	
	public string GetId()
	{
		return this.id;
	}
	
	// Locale
	public void SetLocale(string loc)
	{
		this.locale = loc;
	}
	
	// Position
	public void SetPosition(Vector3 pos)
	{
		this.position = pos;
	}
	
	// Rotation
	public void SetRotation(Vector3 rot)
	{
		this.rotation = rot;
	}
	
	// Scale
	public void SetScale(float val)
	{
		this.scale = val;
	}

	// Min Distance
	public void SetMinDistance(float radius)
	{
		this.minDistance = radius;
	}
	
	// Max Distance
	public void SetMaxDistance(float radius)
	{
		this.maxDistance = radius;
	}

	// Title Attribute
	public void SetTitle(string name, string locale="en")
	{ 
		// Any locale other than exactly "es", including "ES", stores the English title.
		if (locale == "es") {
			this.title_es = name;
		} else {
			this.title_en = name;
		}
	}
	
	public string GetTitle(string locale="en")
	{
		if (locale == "es") {
			return title_es;
		} else {
			return title_en;
		}
	}
	
	/// <summary>
	/// Only hotspot, label and target have predicates; indication and location are tested through
	/// signalType directly.
	/// </summary>
	public bool IsHotspot()
	{
		return this.signalType == SignalItemType.hotspot;
	}
	
	public bool IsLabel()
	{
		return this.signalType == SignalItemType.label;
	}
	
	public bool IsTarget()
	{
		return this.signalType == SignalItemType.target;
	}
	
	public override string ToString()
	{
		// The base here is object, whose ToString gives the type name before the fields.
		string result = base.ToString();
		result += "\n[id]: " + this.id + "\n";
		result += "[signalType]: " + this.signalType + "\n";
		result += "[position]: " + this.position.ToString() + "\n";
		result += "[scale]: " + this.scale + "\n";
		result += "[title_en]: " + this.title_en + "\n";
		result += "[title_es]: " + this.title_es + "\n";
		result += "[minDistance]: " + this.minDistance + "\n";
		result += "[maxDistance]: " + this.maxDistance + "\n";
		return result;
	}
}

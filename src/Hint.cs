/*
 * Holds one hint's data: an identifier fixed by the constructor, plus settable title, payload,
 * image, timeout and auto-resume values.
 */
using UnityEngine;

public class Hint {
	private string id;
	private string title;
	private string payload;
	private string image;
	private float timeout;
	private bool autoresume;

	/// <summary>
	/// Only the id is set here, so the other fields stay null, 0 or false until assigned.
	/// </summary>
	public Hint(string identifier) {
		id = identifier;
	}

	public string Id {
		get {
			return id;
		}
	}

	public string Title {
		get {
			return title;
		}
		set {
			title = value;
		}
	}

	public string Payload {
		get {
			return payload;
		}
		set {
			payload = value;
		}
	}

	public string Image {
		get {
			return image;
		}
		set {
			image = value;
		}
	}

	public float Timeout {
		get {
			return timeout;
		}
		set {
			timeout = value;
		}
	}

	public bool Autoresume {
		get {
			return autoresume;
		}
		set {
			autoresume = value;
		}
	}

	public override string ToString() {
		// The text starts with the object's default ToString, which gives the type name, and then
		// adds only the title line.
		string output = base.ToString() + "\n";
		output += "[title]: " + title + "\n";
		return output;
	}
}

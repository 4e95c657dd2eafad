using UnityEngine;

public static class DeviceHelper {

	/// <summary>
	/// A screen whose diagonal measures 7 inches or more is a tablet.
	/// </summary>
	public static bool IsTablet() {
		float width = Screen.width / Screen.dpi;
		float height = Screen.height / Screen.dpi;
		return width * width + height * height >= 7f * 7f;
	}
}

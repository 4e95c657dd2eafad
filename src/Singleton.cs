using UnityEngine;

/// <summary>
/// Base of the managers and controllers. Instance is the scene's object of type T, or, when the
/// scene has none, a new GameObject named after T holding one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A cached object destroyed with its scene compares equal to null, so the next scene's
			// object is looked up again.
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}

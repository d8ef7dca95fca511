using UnityEngine;

public class Singleton<T> : MonoBehaviour where T:MonoBehaviour
{
 	protected static T instance;
	public static T Instance {
		get {
			// Unity's == treats a destroyed object as null, so a stale reference from an earlier
			// scene triggers a fresh search.
			if (instance == null) { // if there's data from prev level, handle them.
				instance = (T) FindObjectOfType(typeof(T));
				if (instance == null) {
					// Logs and returns null when no instance exists.
					Debug.LogError("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Like Instance but logs nothing, for optional objects.
	/// </summary>
	public static bool IsThereInstance() {
		if (instance == null) { // if there's data from prev level, handle them.
			instance = (T) FindObjectOfType(typeof(T));
		}
		return instance != null;
	}
}

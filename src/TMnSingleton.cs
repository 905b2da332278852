/*
 * Lazy singleton for MonoBehaviour types. Instance first adopts an existing T found in the loaded
 * scenes; otherwise it creates a new GameObject named after the type and adds T to it. Either way
 * the object is kept alive across scene loads. Awake runs the same routine, so an object placed in
 * a scene registers itself.
 */
using UnityEngine;
 
public class TMnSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance = null;
	
	public static GameObject root {
		get { return Instance.gameObject; }
	}

	public static T Instance {
		get
		{
			if (TMnSingleton<T>._instance == null) {
				CreateInstance();
			}

			return TMnSingleton<T>._instance;
		}
	}

	public static T CreateInstance()
	{
		if (_instance != null) {
			return _instance;
		}

		T instance = (T)FindObjectOfType(typeof(T));

		// Only the first T found is adopted; other instances in the scene are left in place.
		if (TMnSingleton<T>._instance == null && instance != null) {
			TMnSingleton<T>._instance = instance;
			DontDestroyOnLoad(instance.gameObject);
		}

		if (_instance != null) {
			return _instance;
		}

		GameObject singleton = new GameObject();
		singleton.name = typeof(T).ToString();
		_instance = singleton.AddComponent<T>();
		DontDestroyOnLoad(singleton);
  
		return _instance;
	}

	protected virtual void Awake()
	{
		CreateInstance();
	}
 
	/// <summary>
	/// Only clears the static reference; the GameObject stays alive, and the next Instance access
	/// finds it again through FindObjectOfType.
	/// </summary>
	public virtual void Destory()
	{
		TMnSingleton<T>._instance = null;
	}
}

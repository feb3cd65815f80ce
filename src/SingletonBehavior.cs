using UnityEngine;

/// <summary>
/// Lazy scene singleton: the cached instance, else the one found in the loaded scenes, else a new
/// object that survives scene loads. Nothing is created once the application is quitting.
/// </summary>
public abstract class SingletonBehavior<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	/// <summary>
	/// Set when the application quits, so objects destroyed during shutdown do not bring a new
	/// singleton to life.
	/// </summary>
	public static bool ApplicationIsQuitting { get; private set; }

	public static T Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			_instance = FindObjectOfType<T>();

			if (_instance == null && !ApplicationIsQuitting)
			{
				var singletonObject = new GameObject(typeof(T).Name);
				_instance = singletonObject.AddComponent<T>();
				DontDestroyOnLoad(singletonObject);
			}

			return _instance;
		}
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	protected virtual void OnApplicationQuit()
	{
		ApplicationIsQuitting = true;
	}
}

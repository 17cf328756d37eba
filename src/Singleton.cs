/*
 * Gives lazy access to one component of type T: the first read of Instance finds one in the scene,
 * or else creates a GameObject holding a new T that survives scene loads. The lock keeps
 * concurrent readers from running the lookup twice.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static object _lock = new object();
	private static T _instance;
    public static T Instance
    {
        get
		{
			lock(_lock)
			{
				if( _instance == null )
				{
					_instance = (T)FindObjectOfType(typeof(T));
					
					// With duplicates present it logs an error and returns the first one found,
					// without creating another.
					if (FindObjectsOfType(typeof (T)).Length > 1)
					{
						Debug.LogError("More than one instance of singleton detected!");
						return _instance;
					}
					
					//Create script if it doesn't exist
					if( _instance == null )
					{
						GameObject obj = new GameObject();
						_instance = (T)obj.AddComponent(typeof(T));
						obj.name = "Single" + typeof(T).ToString();
						DontDestroyOnLoad(obj);
					}
				}
				
				return _instance;
			}
		}
    }
}

/*
 * Gives each MonoBehaviour subclass a lazily resolved shared instance: Instance first searches the
 * scene and, if none exists, creates a GameObject that persists across scene loads to host a new
 * component.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;
	private static T _instance;
	public static T Instance{

		get
		{
			if(applicationIsQuitting){
				return null; 
			}
			lock(_lock){
				if(_instance == null){
					_instance = (T)FindObjectOfType(typeof(T));

					if(FindObjectsOfType(typeof(T)).Length > 1){
						return _instance;
					}
					if(_instance == null){
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) "+ typeof(T).ToString();

						DontDestroyOnLoad(singleton);
					}
				}
				return _instance;
			}
		}
	}

	public void OnDestroy(){
		// Once any instance of this T is destroyed, Instance returns null from then on.
		applicationIsQuitting = true;
	}
}

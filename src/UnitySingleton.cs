/*
 * Provides a lazily found singleton per component type. The first Instance read searches the scene
 * for an existing T, or else creates a hidden GameObject holding a new T. The result is cached in
 * a static field kept separately for each closed generic type.
 */
using UnityEngine;

/// <summary>
/// mono单例，继承自该类的均为单例
/// </summary>
public class UnitySingleton<T> : MonoBehaviour where T : Component
{
    //定义instance对象
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // Unity's overloaded null check also treats a destroyed object as null, so the
                // search runs again after the cached instance is destroyed.
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent(typeof(T)) as T;
                }
            }
            return _instance;
        }
    }
}

/*
 * Gives a static instance of T, found in the scene by FindObjectOfType on first use and again
 * whenever the cached one compares equal to null, all under a shared lock.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;
    private static object _lock = new object();
	
	public static T instance
	{
		get
		{
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }

                return _instance;
            }
		}
	}
}

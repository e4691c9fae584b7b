/*
 * Instance returns the T in the scene, found on first use or else created on a new GameObject
 * named after T, and cached in a static field kept separately for each T.
 */
using UnityEngine;

public class XMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            //场景中的对象,没有就新建一个
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}

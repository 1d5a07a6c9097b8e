/*
 * Gives each manager type T one lazily created instance. The first Instance access reuses a T
 * found in the scene, or builds a GameObject named after the type under a persistent _Managers
 * root, and calls Initialize in either case. Destroy clears the reference and removes only an
 * object this class created.
 */
using UnityEngine;

public class MonoSingleton<T>: MonoBehaviour where T : MonoSingleton<T> {
	/// <summary>
	/// These fields are static in a generic class, so each T has its own pair.
	/// </summary>
	static protected GameObject _instanceObject = null;
	protected static T _instance;
       
	public static T Instance
	{
		get{
			if( _instance == null ) {
				_instance = FindObjectOfType( typeof(T) ) as T;

				if(_instance != null)
				{
					_instance.Initialize();
				}
				else
				{
					GameObject root = GameObject.Find("_Managers");
					if(root == null)
					{
						root = new GameObject("_Managers");
						DontDestroyOnLoad(root);
						root.transform.parent = null;
						root.transform.localPosition = Vector3.zero;
						root.transform.localRotation = Quaternion.identity;
						root.transform.localScale = Vector3.one;
					}

					_instanceObject = new GameObject();
					_instance = _instanceObject.AddComponent<T>();
					_instanceObject.name = _instance.GetType().Name;
					_instanceObject.transform.parent = root.transform;

					DontDestroyOnLoad(_instanceObject);
					_instance.Initialize();
				}

				return _instance;
			} else {
				return _instance;
			}
		}
	}
	
    
	protected virtual void Initialize() {

	}
    
    
    public virtual void Destroy() {
    	if(_instance != null) {
            _instance = null;
    	}

		if(_instanceObject != null)
		{
			GameObject.Destroy(_instanceObject);
			_instanceObject = null;
		}
    }

	/// <summary>
	/// Clears the reference on quit, so any Instance access after this point builds a new object.
	/// </summary>
	void OnApplicationQuit()
	{
		Destroy();
	}
}

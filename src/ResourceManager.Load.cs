/*
 * Loads a resource by type and path, returning a live cached object when present and passing new
 * loads to AddResource.
 */
using UnityEngine;

public partial class ResourceManager
{
    // 리소스 로드 (캐쉬에 있으면 캐쉬에서)
    public T Load<T>(string path, bool isCaching = false) where T : Object
    {
        Object cached;
        // The key joins the type name and path; a destroyed cached object compares equal to null
        // and is loaded again.
        if (_cachedResources.TryGetValue(typeof(T).Name + "|" + path, out cached) && cached != null)
        {
            return cached as T;
        }

        T loadedResource = Resources.Load<T>(path);
        if (loadedResource != null)
        {
            AddResource(typeof(T).Name, path, isCaching, loadedResource);
        }

        return loadedResource;
    }
}

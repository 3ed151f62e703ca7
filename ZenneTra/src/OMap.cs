/*
 * Type-keyed cache of Unity objects. Get returns the cached object, or on the first request takes
 * the first result of Resources.FindObjectsOfTypeAll, which also includes inactive objects and
 * assets, and caches it. Set registers or overrides an entry, and Remove drops one so the next Get
 * searches again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OMap
{

    private static readonly Dictionary<Type, UnityEngine.Object> _objectCache = new Dictionary<Type, UnityEngine.Object>();

    public static T Get<T>() where T : UnityEngine.Object
    {
        return (T)Get(typeof(T));
    }

    public static UnityEngine.Object Get(Type type)
    {
        UnityEngine.Object storedObject = null;

        if (!_objectCache.TryGetValue(type, out storedObject))
        {
            // With no object of the type, the result array is empty and indexing it throws; with
            // several, whichever comes first is used.
            storedObject = Resources.FindObjectsOfTypeAll(type)[0];

            if (storedObject != null)
            {
                // A cached object that is later destroyed stays in the cache and keeps being
                // returned until Set or Remove replaces it.
                _objectCache[type] = storedObject;
            }
        }

        return storedObject;
    }

    public static void Set<T>(T toStore) where T : UnityEngine.Object
    {
        Set(typeof(T), toStore);
    }

    public static void Set(Type type, UnityEngine.Object toStore)
    {
        _objectCache[type] = toStore;
    }

    public static void Remove<T>()
    {
        Remove(typeof(T));
    }

    public static void Remove(Type type)
    {
        if (_objectCache.ContainsKey(type))
        {
            _objectCache.Remove(type);
        }
    }
}

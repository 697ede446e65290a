/*
 * Keeps reusable copies of one prefab under this object so callers take an inactive copy instead
 * of creating one. Awake fills the list; GetPooledObject returns the next inactive copy
 * round-robin, growing the pool when all are busy; GetActivePooledObject also switches it on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolerScript : MonoBehaviour
{
    public string pooledObjectName;
    public GameObject pooledObject;
    internal List<GameObject> pooledObjects;
    public int pooledAmount = 40;

    /// <summary>
    /// Starts at -1 so the first search begins at slot 0.
    /// </summary>
    internal int index = -1;

    private void Awake()
    {
        if (pooledObject != null)
        {
            pooledObjects = new List<GameObject>();
            for (int i = 0; i < pooledAmount; i++)
            {
                GameObject obj = Instantiate(pooledObject, gameObject.transform);
                obj.name = pooledObjectName + " - " + i;
                obj.SetActive(true);
                // Toggling on then off lets each copy's components initialize once before it sits
                // inactive.
                obj.SetActive(false);

                pooledObjects.Add(obj);
            }
        }
    }

    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledAmount; i++)
        {
            index += 1;
            if (index == pooledAmount)
                index = 0;

            if (pooledObjects == null || pooledObjects[index] == null)
                return null;

            if (!pooledObjects[index].activeInHierarchy)
            {
                return pooledObjects[index];
            }
        }

        // All slots are busy, so a new inactive copy is appended and pooledAmount grows to match
        // the list.
        GameObject obj = Instantiate(pooledObject, gameObject.transform);
        obj.name = pooledObjectName + " - " + pooledAmount;
        obj.SetActive(false);
        pooledAmount++;
        pooledObjects.Add(obj);
        return obj;
    }

    internal GameObject GetActivePooledObject()
    {
        GameObject obj = GetPooledObject();
        obj.SetActive(true);
        return obj;
    }
}

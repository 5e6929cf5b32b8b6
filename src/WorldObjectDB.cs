/*
 * Loads the inspector-assigned world object assets into a lookup keyed by each object's objectID,
 * so other code can fetch one through a single shared instance. The first instance to wake keeps
 * the role and later copies destroy their own GameObject, so the lookup exists only after Awake
 * has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObjectDB : MonoBehaviour
{
    public static WorldObjectDB Instance { get; private set; }
    [Header("All world objects")]
    public WorldObjectSO[] allObjects;

    private Dictionary<string, WorldObjectSO> objectsByCode;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        objectsByCode = new Dictionary<string, WorldObjectSO>();
        foreach (var obj in allObjects)
        {
            if (obj != null && !string.IsNullOrEmpty(obj.objectID))
            {
                // Indexer assignment, so when two assets share an objectID the later one in the
                // array wins. Null entries and entries with an empty ID are left out.
                objectsByCode[obj.objectID] = obj; 
            }
        }
    }

    public WorldObjectSO GetWorldObjectByCode(string code)
    {
        // An unknown code leaves obj at its default, so the caller gets null.
        objectsByCode.TryGetValue(code, out WorldObjectSO obj);
        return obj;
    }
}

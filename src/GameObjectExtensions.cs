/*
 * Unity helpers that return an existing component or GameObject when one is found and otherwise
 * create it.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : MonoBehaviour
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    public static GameObject FindOrCreateGameObject(string name)
    {
        // GameObject.Find matches only active objects, so an inactive object with this name leads
        // to a second one being created.
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            go = new GameObject(name);
        }
        return go;
    }
}

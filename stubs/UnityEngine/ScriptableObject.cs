// Stands in for the Unity engine (UnityEngine): ScriptableObject, the base of the game's data assets.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("CreateInstance asked for a type that is not a concrete ScriptableObject: " + type);
                return null;
            }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}

// Stands in for the Unity engine (UnityEngine): Instantiate's deep copy (GameObject trees, components, ScriptableObjects, other assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate copies in two passes: Shell builds each GameObject, transform and component of
    /// the tree and records original-to-copy pairs in a reference map, then CopyFields fills the
    /// copied components, sending references into the tree through that map, before the copy is
    /// placed, joined to the scene and refreshed.
    /// </summary>
    internal static class Cloner
    {
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneTree(go, parent, worldSpace, placed, position, rotation, null);
            }
            if (original is Component component)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneTree(component.m_GameObject, parent, worldSpace, placed, position, rotation, map);
                return (Object)map[component];
            }
            if (original is ScriptableObject)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Object clone = (Object)s_MemberwiseClone.Invoke(original, null);
            clone.AssignNewInstanceId();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation, Dictionary<object, object> map)
        {
            map = map ?? new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = Shell(original, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = original.name + "(Clone)";

            Vector3 worldPosition = original.m_Transform.position;
            Quaternion worldRotation = original.m_Transform.rotation;
            copy.m_Transform.AttachRaw(parent);
            if (placed)
            {
                copy.m_Transform.rotation = rotation;
                copy.m_Transform.position = position;
            }
            else if (worldSpace || (parent is null && !(original.m_Transform.m_Parent is null)))
            {
                copy.m_Transform.rotation = worldRotation;
                copy.m_Transform.position = worldPosition;
            }
            copy.m_IsPrefabRoot = false;
            Lifecycle.SceneMembershipChanged(copy);
            Lifecycle.Refresh(copy);
            return copy;
        }

        /// <summary>Makes the copy's GameObjects, transforms and components (fields not yet copied, nothing alive yet).</summary>
        private static GameObject Shell(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.m_ActiveSelf = original.m_ActiveSelf;
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;

            Transform from = original.m_Transform;
            if (from is RectTransform fromRect)
            {
                RectTransform toRect = Transform.ReplaceWithRectTransform(copy);
                toRect.m_AnchorMin = fromRect.m_AnchorMin;
                toRect.m_AnchorMax = fromRect.m_AnchorMax;
                toRect.m_Pivot = fromRect.m_Pivot;
                toRect.m_SizeDelta = fromRect.m_SizeDelta;
                toRect.m_AnchoredPosition = fromRect.m_AnchoredPosition;
            }
            Transform to = copy.m_Transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            map[from] = to;

            foreach (Component component in original.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component made = Lifecycle.CreateComponent(component.GetType(), copy);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)made).m_Enabled = behaviour.m_Enabled;
                }
                copy.m_Components.Add(made);
                Engine.RegisterComponent(made);
                map[component] = made;
                pairs.Add(new KeyValuePair<Component, Component>(component, made));
            }
            foreach (Transform child in from.m_Children)
            {
                GameObject childCopy = Shell(child.m_GameObject, map, pairs);
                childCopy.m_IsPrefabRoot = false;
                childCopy.m_Transform.AttachRaw(to);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity would serialize: for the game's classes the serialized fields (public or [SerializeField]),
        /// for the stand-ins' own classes every field (their state stands for the engine's native data).
        /// References to objects of the copied tree point into the copy; other references are kept.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in Serialization.CopiedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // Null stays null, where Unity's serializer gives a null field of a serializable class
            // type a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out object mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate || value is Type)
            {
                return value;
            }
            // A plain object reached twice is copied once and shared by both fields, where Unity's
            // serializer gives each field its own copy.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                map[value] = dictionary;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dictionary[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                }
                return dictionary;
            }
            if (type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false))
            {
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                object copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

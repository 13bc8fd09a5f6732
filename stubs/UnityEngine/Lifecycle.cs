// Stands in for the Unity engine (UnityEngine): the component life cycle (Awake, OnEnable, OnDisable, callbacks found by name) and the scene's wiring of null serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal enum Callback
    {
        Awake,
        OnEnable,
        Start,
        FixedUpdate,
        Update,
        LateUpdate,
        OnGUI,
        OnDisable,
        OnDestroy
    }

    internal static class Lifecycle
    {
        private static readonly string[] s_CallbackNames = Enum.GetNames(typeof(Callback));
        private static readonly Dictionary<Type, MethodInfo[]> s_Callbacks = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();

        [ThreadStatic] internal static GameObject ConstructingOwner;
        [ThreadStatic] private static int s_FillDepth;

        // ---- callbacks ----

        internal static bool Has(MonoBehaviour behaviour, Callback callback)
        {
            return !(Methods(behaviour.GetType())[(int)callback] is null);
        }

        /// <summary>Calls the named message method if the behaviour's class declares one; an exception is logged and the caller goes on.</summary>
        internal static object Call(MonoBehaviour behaviour, Callback callback)
        {
            MethodInfo method = Methods(behaviour.GetType())[(int)callback];
            if (method is null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static MethodInfo[] Methods(Type type)
        {
            lock (s_Callbacks)
            {
                if (s_Callbacks.TryGetValue(type, out MethodInfo[] methods))
                {
                    return methods;
                }
                methods = new MethodInfo[s_CallbackNames.Length];
                for (int i = 0; i < methods.Length; i++)
                {
                    methods[i] = FindMessage(type, s_CallbackNames[i]);
                }
                s_Callbacks[type] = methods;
                return methods;
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        // ---- components ----

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            GameObject previous = ConstructingOwner;
            ConstructingOwner = owner;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            finally
            {
                ConstructingOwner = previous;
            }
            component.m_GameObject = owner;
            return component;
        }

        /// <summary>The components that must be on the GameObject first: [RequireComponent], and a RectTransform for UI components and Canvas.</summary>
        internal static Type[] RequiredComponents(Type type)
        {
            lock (s_Required)
            {
                if (s_Required.TryGetValue(type, out Type[] required))
                {
                    return required;
                }
                List<Type> list = new List<Type>();
                foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type t in new[] { attribute.m_Type0, attribute.m_Type1, attribute.m_Type2 })
                    {
                        if (t != null && !list.Contains(t))
                        {
                            list.Add(t);
                        }
                    }
                }
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    if ((t.Namespace == "UnityEngine.UI" || (t.Name == "Canvas" && t.Namespace == "UnityEngine")) && !list.Contains(typeof(RectTransform)))
                    {
                        list.Add(typeof(RectTransform));
                        break;
                    }
                }
                required = list.ToArray();
                s_Required[type] = required;
                return required;
            }
        }

        // ---- activity ----

        /// <summary>Brings the GameObject and its subtree in line with their effective activity: Awake/OnEnable or OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            bool now = go.IsAliveAndActive;
            if (now != go.m_WasActive)
            {
                go.m_WasActive = now;
                if (now)
                {
                    Activate(go);
                }
                else
                {
                    Deactivate(go);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (ReferenceEquals(child.m_Parent, go.m_Transform))
                {
                    Refresh(child.m_GameObject);
                }
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component component in go.m_Components.ToArray())
            {
                if (!go.m_WasActive || go.m_Destroyed)
                {
                    return;
                }
                if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed)
                {
                    BringUp(behaviour);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Coroutines.StopAll(behaviour);
                    if (behaviour.m_Running)
                    {
                        behaviour.m_Running = false;
                        Call(behaviour, Callback.OnDisable);
                    }
                }
            }
        }

        /// <summary>A behaviour on an active GameObject comes alive: wiring of null serialized fields and Awake once, then OnEnable if enabled.</summary>
        internal static void BringUp(MonoBehaviour behaviour)
        {
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                FillNullSerializedFields(behaviour);
                Call(behaviour, Callback.Awake);
            }
            if (!behaviour.m_Destroyed && behaviour.m_Enabled && !behaviour.m_Running && behaviour.m_GameObject.m_WasActive)
            {
                behaviour.m_Running = true;
                Call(behaviour, Callback.OnEnable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (behaviour.m_Enabled)
            {
                if (behaviour.m_Awoken && !behaviour.m_Running && behaviour.m_GameObject.m_WasActive)
                {
                    behaviour.m_Running = true;
                    Call(behaviour, Callback.OnEnable);
                }
            }
            else if (behaviour.m_Running)
            {
                behaviour.m_Running = false;
                Call(behaviour, Callback.OnDisable);
            }
        }

        /// <summary>After a parent change: the subtree is in the scene unless it hangs under a prefab asset.</summary>
        internal static void SceneMembershipChanged(GameObject go)
        {
            Transform parent = go.m_Transform.m_Parent;
            SetInScene(go, parent is null ? !go.m_IsPrefabRoot : parent.m_GameObject.m_InScene);
        }

        private static void SetInScene(GameObject go, bool inScene)
        {
            go.m_InScene = inScene;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                SetInScene(child.m_GameObject, inScene);
            }
        }

        // ---- what a scene would have wired ----

        /// <summary>
        /// Fills the behaviour's null serialized fields as a scene's loader would leave them: arrays and List&lt;&gt; empty;
        /// a field of an engine type (a UnityEngine.Object type of the stand-in assembly) a blank object: a component
        /// on a new child GameObject named after the field, a GameObject as a new child, an asset as a new blank asset.
        /// Fields whose type is one of the game's own classes stay null.
        /// </summary>
        private static void FillNullSerializedFields(MonoBehaviour behaviour)
        {
            // Blank components are wired in turn; a bound keeps a type that holds its own type from wiring without end.
            if (s_FillDepth >= 3)
            {
                return;
            }
            s_FillDepth++;
            try
            {
                foreach (FieldInfo field in Serialization.SerializedFields(behaviour.GetType()))
                {
                    if (field.GetValue(behaviour) != null)
                    {
                        continue;
                    }
                    object blank = Blank(field.FieldType, field.Name, behaviour);
                    if (blank != null)
                    {
                        field.SetValue(behaviour, blank);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_FillDepth--;
            }
        }

        private static object Blank(Type type, string name, MonoBehaviour owner)
        {
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!IsEngineObjectType(type))
            {
                return null;
            }
            // Unity never creates objects to fill null reference fields. In this stub, a null
            // GameObject or component field gets a new GameObject, named after the field, that is
            // parented under the owner; the field gets that object, its transform, or a component
            // added to it.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                bool rect = type == typeof(RectTransform) || owner.transform is RectTransform;
                GameObject child = new GameObject(name);
                if (rect)
                {
                    Transform.ReplaceWithRectTransform(child);
                }
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    return child.transform;
                }
                return child.AddComponent(type);
            }
            // A blank asset, such as a 2x2 texture or a sprite over one, is made here where Unity
            // would leave the field null. A type that BlankAsset cannot build returns null, so its
            // field stays null.
            Object asset = BlankAsset(type);
            if (!(asset is null))
            {
                asset.name = name;
            }
            return asset;
        }

        private static bool IsEngineObjectType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type)
                && type.Assembly == typeof(Object).Assembly
                && !type.IsAbstract
                && type != typeof(Object)
                && type != typeof(Component)
                && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour)
                && type != typeof(ScriptableObject);
        }

        /// <summary>A new blank asset of an engine type: a 2x2 texture, a sprite over one, an empty text, a clip, a material...</summary>
        internal static Object BlankAsset(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo ctor = type.GetConstructor(all, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return (Object)ctor.Invoke(null);
            }
            foreach (MethodInfo create in type.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                ParameterInfo[] p = create.GetParameters();
                if (create.Name == "Create" && create.ReturnType == type && p.Length == 3 && p[1].ParameterType == typeof(Rect) && p[2].ParameterType == typeof(Vector2))
                {
                    Object texture = BlankAsset(p[0].ParameterType);
                    return (Object)create.Invoke(null, new object[] { texture, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f) });
                }
            }
            ctor = type.GetConstructor(all, null, new[] { typeof(int), typeof(int) }, null);
            if (ctor != null)
            {
                return (Object)ctor.Invoke(new object[] { 2, 2 });
            }
            ctor = type.GetConstructor(all, null, new[] { typeof(string) }, null);
            if (ctor != null)
            {
                return (Object)ctor.Invoke(new object[] { string.Empty });
            }
            return null;
        }
    }
}

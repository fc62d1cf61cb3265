// Stand-in for the Unity engine: objects, game objects, components, transforms, cloning and destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object x, Object y)
        {
            if (x is null && y is null) return true;
            if (x is null) return y.destroyed;
            if (y is null) return x.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Clones a game object (or the object of a component) with its components and children.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go, parent, out _);
            if (original is Component c)
            {
                Cloner.Clone(c.gameObject, parent, out var map);
                return (T)map[c];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        /// <summary>Deferred to the end of the frame; at once when called outside a frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (PlayerLoop.inFrame) PlayerLoop.pendingDestroys.Add(obj);
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                DestroyTree(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Cannot destroy " + t.name + ".");
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                Registry.dirty = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            Registry.dirty = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = FindObjectsOfType(typeof(T), includeInactive);
            var result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }

        /// <summary>Live objects of the type, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            // Results come out in creation order here; Unity promises no order for the objects it
            // finds.
            var result = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (var go in Registry.objects)
                    if (!go.destroyed && (includeInactive || go.activeInHierarchy)) result.Add(go);
            }
            foreach (var c in Registry.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy)) result.Add(c);
            return result.ToArray();
        }
    }

    /// <summary>Every live game object and component, in creation order.</summary>
    static class Registry
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static bool dirty;

        internal static void Compact()
        {
            if (!dirty) return;
            dirty = false;
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly RectTransform rectTransform;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Registry.objects.Add(this);
            // Unity gives a new game object a plain Transform; here every one gets a
            // RectTransform, so casting any transform to RectTransform succeeds.
            rectTransform = (RectTransform)Attach(typeof(RectTransform));
        }

        /// <summary>Always a RectTransform: every object of this game sits on a canvas.</summary>
        public Transform transform => rectTransform;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parentTransform)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        /// <summary>
        /// Only the flag changes; Unity also sends OnEnable or OnDisable to the behaviours whose
        /// active state in the hierarchy changes.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>Adds a T when the object has none: every object of the game's scene carries what its code asks for.</summary>
        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T found) return found;
            // Unity returns null for a missing component; here a missing concrete Component type
            // is added and awoken instead, so null comes back only on a destroyed object or for a
            // type that is not a concrete Component.
            if (typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !destroyed)
                return (T)(object)AddComponent(typeof(T));
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component, fills its null serialized references and calls its Awake.</summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return rectTransform;
            var c = Attach(componentType);
            // Unity leaves unassigned serialized references null; filling them here can create new
            // child game objects under this one.
            Filler.Fill(c, new List<Component>());
            PlayerLoop.Awake(c);
            return c;
        }

        internal Component Attach(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            Registry.components.Add(c);
            if (c is MonoBehaviour mb) Registry.behaviours.Add(mb);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool started;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }

        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// Setting it sends no OnEnable or OnDisable, which Unity sends to a MonoBehaviour on an
        /// active object when this changes.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Setting it keeps the local values: there is no world space.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                // Unity's parent setter keeps the world position and changes the local one; here
                // the local values stay, so the child moves along with its new parent.
                if (value != null) value.children.Add(this);
            }
        }

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }

    public class Animator : Behaviour
    {
        readonly List<string> trueBools = new List<string>();

        public void SetBool(string name, bool value)
        {
            // Any name is accepted and stored; Unity warns when the controller has no parameter of
            // that name.
            trueBools.Remove(name);
            if (value) trueBools.Add(name);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point) => Contains(point);
        /// <summary>
        /// A plain Collider2D never contains a point here, while Unity tests the real shape of each
        /// kind of collider.
        /// </summary>
        internal virtual bool Contains(Vector2 point) => false;
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>Local coordinates, offset by the object's localPosition.</summary>
        public Vector2[] points { get; set; } = new Vector2[0];

        internal override bool Contains(Vector2 point)
        {
            var p = points;
            if (p == null || p.Length < 3) return false;
            // Only localPosition shifts the points; rotation, scale, parent transforms and the
            // collider's offset, which Unity applies to reach world space, are ignored.
            Vector3 offset = transform.localPosition;
            float px = point.x - offset.x, py = point.y - offset.y;
            bool inside = false;
            for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
            {
                if ((p[i].y > py) != (p[j].y > py) &&
                    px < (p[j].x - p[i].x) * (py - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                    inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>Fills a new component's null serialized references, standing in for what the scene or prefab holds.</summary>
    static class Filler
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <param name="chain">the components whose filling led here (a field of one of their types points back to it)</param>
        internal static void Fill(Component c, List<Component> chain)
        {
            chain.Add(c);
            for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    FillField(c, f, chain);
                }
            }
            chain.RemoveAt(chain.Count - 1);
        }

        static bool IsReference(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static void FillField(Component c, FieldInfo f, List<Component> chain)
        {
            Type ft = f.FieldType;
            object value = f.GetValue(c);
            if (IsReference(ft))
            {
                if (value == null) f.SetValue(c, Make(ft, f.Name, c, chain));
            }
            else if (ft.IsSZArray)
            {
                Type et = ft.GetElementType();
                var array = (Array)value;
                if (array == null) f.SetValue(c, Array.CreateInstance(et, 0));
                else if (IsReference(et))
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(Make(et, f.Name + "[" + i + "]", c, chain), i);
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = ft.GetGenericArguments()[0];
                var list = (IList)value;
                if (list == null) f.SetValue(c, Activator.CreateInstance(ft));
                else if (IsReference(et))
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] == null) list[i] = Make(et, f.Name + "[" + i + "]", c, chain);
            }
        }

        /// <summary>A new object named after the field, under the component's object, carrying the wanted component.</summary>
        static object Make(Type type, string name, Component holder, List<Component> chain)
        {
            if (type != typeof(GameObject))
            {
                foreach (var earlier in chain)
                    if (type.IsInstanceOfType(earlier)) return earlier;
                if (type.IsAbstract) return null;
            }
            var go = new GameObject(name);
            go.transform.parent = holder.transform;
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            var c = go.Attach(type);
            Fill(c, chain);
            PlayerLoop.Awake(c);
            return c;
        }
    }

    /// <summary>Object.Instantiate of a game object: a deep copy of its hierarchy.</summary>
    static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var root = CopyTree(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.transform.parent = parent;
            foreach (var (_, to) in pairs) PlayerLoop.Awake(to);
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            var ot = (RectTransform)original.transform;
            var ct = (RectTransform)copy.transform;
            ct.localPosition = ot.localPosition;
            ct.localRotation = ot.localRotation;
            ct.localScale = ot.localScale;
            ct.sizeDelta = ot.sizeDelta;
            map[original] = copy;
            map[ot] = ct;
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                var cc = copy.Attach(c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in ot.children)
            {
                var childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.parent = ct;
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    if (copy.Rank == 1)
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var e in list) newList.Add(Remap(e, map));
                    return newList;
                default:
                    return value;
            }
        }
    }
}

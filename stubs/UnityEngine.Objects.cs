// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours, transforms, Instantiate; no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

	public class Object
	{
		static int s_NextId;
		[SerializeField] string m_Name = "";
		readonly int m_Id = ++s_NextId;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public virtual string name { get => m_Name; set => m_Name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && m_Destroyed;
		public override int GetHashCode() => m_Id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		// Instantiate: a copy made as Unity's serialization does (see Cloner).
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, null, null, parent);

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t)
		{
			if (obj == null || obj.m_DestroyQueued) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			obj.m_DestroyQueued = true;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) => Destroy(obj, 0);
		public static void DestroyImmediate(Object obj) { if (obj != null) obj.DestroyNow(); }
		internal virtual void DestroyNow() { m_Destroyed = true; }
		// Instantiate of an asset that is not a game object (material, mesh...): its serialized fields copied.
		internal virtual Object CloneAsset()
		{
			var copy = (Object)Cloner.Fresh(GetType());
			Cloner.CopyFields(this, copy, new Dictionary<object, Object>(ReferenceEqualityComparer.Instance));
			return copy;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Only a child is accepted here: its root is kept across loads. Unity instead warns
			// and keeps only root objects or components on them.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { foreach (T o in FindObjectsOfType<T>()) return o; return null; }
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		public static Object[] FindObjectsOfType(Type t)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (t.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (Component c in go.m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true, m_ActiveState, m_IsAsset, m_DontDestroyOnLoad;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_ActiveState = !asset;
			Engine.Register(this);
		}

		// A GameObject that is an asset, as a prefab: never awakes nor updates, survives scene loads.
		public static GameObject CreateAsset(string name) => new GameObject(name, true);
		public bool isAsset => m_IsAsset;

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => !m_Destroyed && !m_IsAsset && ActiveChain;
		internal bool ActiveChain => m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.ActiveChain);
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Engine.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			if (m_ActiveState) Engine.Activate(new List<Component> { c });
			return c;
		}
		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.Register(c);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}
		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (go.m_Destroyed || (!includeInactive && !go.ActiveChain)) return;
			foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
			foreach (Transform child in go.transform.m_Children) CollectInChildren(child.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				// Inactive parents are searched too, unlike Unity, which returns components only
				// from active game objects in this overload.
				if (c != null && !c.Equals(null)) return c;
			}
			return default;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Engine.Send(this, methodName, value, options, false);
		public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, options, false);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			Engine.Send(this, methodName, parameter, options, true);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, options, true);

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		internal override void DestroyNow() => Engine.DestroyGameObject(this);
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_Live; // Awake done; OnEnable delivered (and no OnDisable since)

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		/// <summary>
		/// A tag that was never defined compares false here, unlike Unity, which reports an error
		/// for it.
		/// </summary>
		public bool CompareTag(string t) => m_GameObject.tag == t;

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_GameObject.BroadcastMessage(methodName, options);

		// Engine hooks: the lifecycle of built-in components (MonoBehaviour sends the script messages).
		internal virtual void OnEngineAwake() { }
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void OnEngineDestroy() { }
		internal virtual bool IsEnabled => true;
		internal override void DestroyNow() => Engine.DestroyComponent(this);
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject == null || m_Destroyed) return;
				if (!value) Engine.Disable(this);
				else if (m_Awoken) Engine.Enable(this);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
		internal override bool IsEnabled => m_Enabled;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		internal override void OnEngineAwake() => Engine.Call(this, "Awake");
		internal override void OnEngineEnable() => Engine.Call(this, "OnEnable");
		internal override void OnEngineDisable() => Engine.Call(this, "OnDisable");
		internal override void OnEngineDestroy() => Engine.Call(this, "OnDestroy");

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Engine.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component
	{
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Transform parent { get => m_Parent; set => SetParent(value); }
		public void SetParent(Transform p)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			m_Parent?.m_Children.Remove(this);
			m_Parent = p;
			p?.m_Children.Add(this);
			if (p != null && p.gameObject.m_IsAsset) MarkAsset(this);
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			Engine.RefreshActive(gameObject);
		}
		static void MarkAsset(Transform t)
		{
			t.gameObject.m_IsAsset = true;
			foreach (Transform c in t.m_Children) MarkAsset(c);
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount => m_Children.Count;

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		// Along the transform's own axes (Space.Self).
		public void Translate(Vector3 t) => position += rotation * t;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		internal void DetachFromParent() => SetParentRaw(null);
		internal void SetParentRaw(Transform p) { m_Parent?.m_Children.Remove(this); m_Parent = p; p?.m_Children.Add(this); }
	}

	// Instantiate as Unity's serialization copies: new instances (field initializers run), serialized fields copied,
	// references into the copied hierarchy remapped to the copies.
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component c) CopyFields(c, kv.Value, map);
			Transform t = copy.transform;
			if (parent != null) t.SetParentRaw(parent);
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			Engine.RefreshActive(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_ActiveState = false;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c is Transform) { map[c] = go.transform; continue; }
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_Children)
				CopyTree(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || IsList(t))
			{
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && Serializable(e);
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static object Copy(object v, Dictionary<object, Object> map, int depth)
		{
			if (v == null || depth > 10) return null; // Unity's serializer stops nesting too
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IList list && IsList(t))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in list) r.Add(Copy(e, map, depth));
				return r;
			}
			object fresh = Fresh(t);
			CopyFields(v, fresh, map, depth + 1);
			return fresh;
		}

		internal static object Fresh(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}
	}
}

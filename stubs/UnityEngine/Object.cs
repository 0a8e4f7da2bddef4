// Stand-in for the game engine's object model (not the engine itself): objects, game objects,
// components and behaviours, with the engine's null-on-destroy and copy semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Gives only the name; the engine's ToString also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Engine.destroyQueue.Add(obj);
		}

		/// <summary>Copies the object's whole hierarchy and answers the copy of what was given.</summary>
		public static Object Instantiate(Object original)
		{
			var source = original is Component c ? c.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			// The copy keeps the original's name; the engine names the copied root after the
			// original with "(Clone)" appended.
			var copy = source.CloneHierarchy(null, map);
			foreach (var pair in map)
				if (pair.Value is Component comp)
					comp.RemapFields(map);
			copy.RunActivation(true);
			return map[original];
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (var go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T asT) found.Add(asT);
				foreach (var comp in go.components)
					if (comp is T t && !comp.destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		internal object ShallowCopy() { return MemberwiseClone(); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		GameObject(bool unregistered) { }

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get { return activeSelfFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag) return;
			bool was = activeInHierarchy;
			if (!value && was) RunActivation(false);
			activeSelfFlag = value;
			if (value && activeInHierarchy) RunActivation(true);
		}

		/// <summary>Awake and OnEnable on activation, OnDisable on deactivation, for the whole hierarchy.</summary>
		internal void RunActivation(bool active)
		{
			if (!activeSelfFlag) return;
			foreach (var comp in components.ToArray())
			{
				if (comp is MonoBehaviour mb && !mb.destroyed)
				{
					if (active) Engine.Wake(mb);
					else Engine.Disable(mb);
				}
			}
			foreach (var child in transform.children.ToArray())
				child.gameObject.RunActivation(active);
		}

		void Attach(Component comp)
		{
			comp.gameObject = this;
			components.Add(comp);
			Engine.components.Add(comp);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var comp = (Component)Activator.CreateInstance(type);
			Engine.SetSerializedDefaults(comp);
			Attach(comp);
			comp.OnAdded();
			if (comp is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
			return comp;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (var comp in components)
				if (comp is T t && !comp.destroyed) return t;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : class
		{
			if (!activeInHierarchy) return;
			foreach (var comp in components)
				if (comp is T t && !comp.destroyed) found.Add(t);
			foreach (var child in transform.children)
				child.gameObject.Collect(found);
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.objects)
				if (!go.destroyed && go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		internal GameObject CloneHierarchy(Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(false) { name = name, layer = layer, tag = tag, activeSelfFlag = activeSelfFlag };
			Engine.objects.Add(copy);
			map[this] = copy;
			foreach (var comp in components)
			{
				if (comp.destroyed) continue;
				var compCopy = comp.CloneFor(copy);
				map[comp] = compCopy;
				if (comp is Transform) copy.transform = (Transform)compCopy;
			}
			copy.transform.SetParentRaw(parent);
			foreach (var child in transform.children)
				child.gameObject.CloneHierarchy(copy.transform, map);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		/// <summary>
		/// Any string is accepted here; the engine throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }
		public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
		public Animation animation { get { return gameObject.GetComponent<Animation>(); } }
		public Rigidbody2D rigidbody2D { get { return gameObject.GetComponent<Rigidbody2D>(); } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }

		internal virtual void OnAdded() { }

		internal virtual Component CloneFor(GameObject owner)
		{
			var copy = (Component)ShallowCopy();
			copy.gameObject = owner;
			owner.components.Add(copy);
			Engine.components.Add(copy);
			copy.OnCloned();
			return copy;
		}

		internal virtual void OnCloned() { }

		/// <summary>Points the copy's references into the original hierarchy at their copies.</summary>
		internal void RemapFields(Dictionary<Object, Object> map)
		{
			if (this is Transform) return;
			for (var type = GetType(); type != typeof(Component); type = type.BaseType)
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					field.SetValue(this, Remap(field.GetValue(this), map, 0));
		}

		static object Remap(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 3) return value;
			if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : value;
			var type = value.GetType();
			if (value is Array array && !type.GetElementType().IsPrimitive && !type.GetElementType().IsValueType)
			{
				var newArray = (Array)array.Clone();
				for (var i = 0; i < newArray.Length; i++)
					newArray.SetValue(Remap(newArray.GetValue(i), map, depth + 1), i);
				return newArray;
			}
			if (value is IList list && type.IsGenericType)
			{
				var newList = (IList)Activator.CreateInstance(type);
				foreach (var item in list) newList.Add(Remap(item, map, depth + 1));
				return newList;
			}
			if (Engine.IsSerializableClass(type))
			{
				var copy = Engine.ShallowCopy(value);
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					field.SetValue(copy, Remap(field.GetValue(copy), map, depth + 1));
				return copy;
			}
			return value;
		}
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (!(this is MonoBehaviour mb) || !mb.awoken) return;
				if (value) Engine.Enable(mb);
				else Engine.Disable(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		internal override void OnCloned()
		{
			awoken = started = live = false;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartRoutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var method = Engine.FindMethod(GetType(), methodName);
			return Engine.StartRoutine(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopRoutines(r => r.owner == this && r.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopRoutines(r => r.owner == this);
		}
	}
}

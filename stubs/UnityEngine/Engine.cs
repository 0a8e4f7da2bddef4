// Stand-in for the game engine's player loop (not the engine itself): lifecycle messages,
// frames, coroutines, destroys and level loads, driven one frame at a time by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Routine> routines = new List<Routine>();

		/// <summary>The builder of each level, registered by the host.</summary>
		public static Dictionary<int, Action> Levels = new Dictionary<int, Action>();
		/// <summary>Every error logged, including exceptions thrown by scripts.</summary>
		public static List<string> Errors = new List<string>();
		public static bool QuitRequested;

		internal static int pendingLevel = -1;
		static bool building;
		static bool mouseWasDown;
		static Collider mouseDownCollider;
		static Dictionary<Renderer, bool> visible = new Dictionary<Renderer, bool>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Empties the running game: no objects, PlayerPrefs unread, input and time at rest.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			components.Clear();
			destroyQueue.Clear();
			routines.Clear();
			visible.Clear();
			Errors.Clear();
			pendingLevel = -1;
			QuitRequested = false;
			mouseWasDown = false;
			mouseDownCollider = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
		}

		/// <summary>Destroys the current level and builds the given one, as a scene load does.</summary>
		public static void LoadLevel(int index)
		{
			pendingLevel = -1;
			foreach (var go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			destroyQueue.Clear();
			routines.Clear();
			visible.Clear();
			building = true;
			try
			{
				Levels[index]();
			}
			finally
			{
				building = false;
			}
			foreach (var comp in components.ToArray())
				if (comp is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		public static void Frames(int count)
		{
			for (var i = 0; i < count && !QuitRequested; i++) Frame();
		}

		/// <summary>
		/// Neither FixedUpdate nor OnGUI is sent here, where Unity sends both.
		/// </summary>
		public static void Frame()
		{
			Time.Advance();
			MouseMessages();
			foreach (var mb in Live())
				if (!mb.started)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			foreach (var mb in Live())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "Update");
			RunRoutines(false);
			foreach (var mb in Live())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "LateUpdate");
			Visibility();
			RunRoutines(true);
			while (destroyQueue.Count > 0)
			{
				var queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var obj in queue)
					if (!obj.destroyed) DestroyNow(obj);
			}
			if (pendingLevel >= 0) LoadLevel(pendingLevel);
		}

		static List<MonoBehaviour> Live()
		{
			var live = new List<MonoBehaviour>();
			foreach (var comp in components.ToArray())
				if (comp is MonoBehaviour mb && !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) live.Add(mb);
			return live;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (building) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.live || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.live = true;
			Send(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.live) return;
			mb.live = false;
			Send(mb, "OnDisable");
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[(type, name)] = found;
		}

		/// <summary>Calls a message method, public or not; one that returns IEnumerator runs as a coroutine.</summary>
		internal static void Send(MonoBehaviour mb, string message)
		{
			var method = FindMethod(mb.GetType(), message);
			if (method == null) return;
			try
			{
				if (method.Invoke(mb, null) is IEnumerator routine) StartRoutine(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}

		static void SendAll(GameObject go, string message)
		{
			foreach (var comp in go.components.ToArray())
				if (comp is MonoBehaviour mb && mb.enabled && !mb.destroyed) Send(mb, message);
		}

		internal class Routine
		{
			public MonoBehaviour owner;
			public string methodName;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public Coroutine handle = new Coroutine();
			public Coroutine waitFor;
			public int waitFrame;
			public float waitUntil;
			public bool endOfFrame, done;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string methodName)
		{
			var routine = new Routine { owner = owner, methodName = methodName };
			routine.stack.Push(body);
			routines.Add(routine);
			Step(routine);
			return routine.handle;
		}

		internal static void StopRoutines(Predicate<Routine> match)
		{
			foreach (var routine in routines)
				if (match(routine)) routine.done = true;
		}

		static void Step(Routine r)
		{
			r.waitFor = null;
			r.waitUntil = 0;
			r.endOfFrame = false;
			while (!r.done)
			{
				var top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					r.stack.Clear();
					r.done = r.handle.finished = true;
					return;
				}
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0)
					{
						r.done = true;
						r.handle.finished = true;
					}
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				if (current is Coroutine other && other.finished) continue;
				r.waitFrame = Time.frameCount;
				if (current is Coroutine waitOn) r.waitFor = waitOn;
				else if (current is WaitForSeconds seconds) r.waitUntil = Time.time + seconds.seconds - 0.00001f;
				else if (current is WaitForEndOfFrame) r.endOfFrame = true;
				return;
			}
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (var r in routines.ToArray())
			{
				if (r.done) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					r.done = true;
					continue;
				}
				if (r.endOfFrame != endOfFrame) continue;
				if (!endOfFrame && (r.waitFrame >= Time.frameCount || Time.time < r.waitUntil || (r.waitFor != null && !r.waitFor.finished))) continue;
				Step(r);
			}
			routines.RemoveAll(r => r.done);
		}

		static void MouseMessages()
		{
			// Only OnMouseDown and OnMouseUpAsButton are sent, and only for the left button, where
			// Unity also sends OnMouseUp, OnMouseDrag, OnMouseEnter, OnMouseOver and OnMouseExit.
			var down = Input.GetMouseButton(0);
			if (down != mouseWasDown)
			{
				Collider hitCollider = null;
				RaycastHit hit;
				if (Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
					hitCollider = hit.collider;
				if (down)
				{
					mouseDownCollider = hitCollider;
					if (hitCollider != null) SendAll(hitCollider.gameObject, "OnMouseDown");
				}
				else
				{
					if (hitCollider != null && hitCollider == mouseDownCollider) SendAll(hitCollider.gameObject, "OnMouseUpAsButton");
					mouseDownCollider = null;
				}
			}
			mouseWasDown = down;
		}

		static void Visibility()
		{
			foreach (var comp in components.ToArray())
			{
				if (!(comp is Renderer r) || r.destroyed || !Listens(r.gameObject)) continue;
				// Only the centre of the bounds is passed to the cameras, so a renderer that is
				// partly in view can count as unseen, where Unity tests the whole bounds.
				var seen = r.enabled && r.gameObject.activeInHierarchy && Camera.SeenByAny(r.bounds.center);
				visible.TryGetValue(r, out var was);
				if (seen == was) continue;
				visible[r] = seen;
				SendAll(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		static bool Listens(GameObject go)
		{
			foreach (var comp in go.components)
				if (comp is MonoBehaviour && (FindMethod(comp.GetType(), "OnBecameVisible") != null || FindMethod(comp.GetType(), "OnBecameInvisible") != null)) return true;
			return false;
		}

		static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) go.RunActivation(false);
				DestroyHierarchy(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void DestroyHierarchy(GameObject go)
		{
			foreach (var child in go.transform.children.ToArray()) DestroyHierarchy(child.gameObject);
			foreach (var comp in go.components.ToArray()) DestroyComponent(comp);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component comp)
		{
			if (comp is MonoBehaviour mb)
			{
				Disable(mb);
				if (mb.awoken) Send(mb, "OnDestroy");
				StopRoutines(r => r.owner == mb);
			}
			comp.destroyed = true;
			components.Remove(comp);
		}

		/// <summary>What the serializer gives a scene object's public fields that are left null.</summary>
		internal static void SetSerializedDefaults(Component comp)
		{
			foreach (var field in comp.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.IsInitOnly || field.IsNotSerialized || field.GetValue(comp) != null) continue;
				var type = field.FieldType;
				object value = null;
				if (type == typeof(string)) value = "";
				else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
				else if (type == typeof(AnimationCurve) || IsSerializableClass(type)) value = Activator.CreateInstance(type);
				if (value != null) field.SetValue(comp, value);
			}
		}

		internal static bool IsSerializableClass(Type type)
		{
			return type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null;
		}

		internal static object ShallowCopy(object value)
		{
			return memberwise.Invoke(value, null);
		}
	}
}

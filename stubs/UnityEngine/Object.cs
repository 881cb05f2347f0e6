// Stand-in for the Unity engine's scene objects: objects, GameObjects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool bDestroyed;
		public virtual string name { get; set; }

		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) => (a is null || a.bDestroyed) ? (b is null || b.bDestroyed) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj, float t = 0) => PlayerLoop.Destroy(obj, t);

		// Clones the whole hierarchy; references inside it point at the clone's counterparts.
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			foreach (GameObject go in root.Hierarchy())
			{
				map[go] = (Object)go.MemberwiseClone();
				foreach (Component c in go.components)
					map[c] = (Object)c.MemberwiseClone();
			}
			foreach (Object clone in map.Values)
				for (Type t = clone.GetType(); t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(clone, Remap(f.GetValue(clone), map));
			GameObject rootClone = (GameObject)map[root];
			rootClone.name = root.name + "(Clone)";
			rootClone.transform.parentTransform = null;
			rootClone.transform.localPosition = root.transform.position;
			foreach (Object clone in map.Values)
				if (clone is GameObject go)
					PlayerLoop.sceneObjects.Add(go);
			return (T)map[original];
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out Object c) ? c : v;
			if (v is Array a)
			{
				a = (Array)a.Clone();
				for (int i = 0; i < a.Length; ++i)
					a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l)
					n.Add(Remap(e, map));
				return n;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.sceneObjects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() where T : class => (T)(object)components.Find(c => c is T);

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		// Calls the method of that name, public or not, on every component that has one.
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = PlayerLoop.FindMethod(c, methodName);
				// A message that nothing handles is ignored here, whereas Unity's default logs an
				// error.
				if (m != null)
					m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}

		internal List<GameObject> Hierarchy()
		{
			var list = new List<GameObject> { this };
			foreach (Transform child in transform.children)
				list.AddRange(child.gameObject.Hierarchy());
			return list;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	// A child's position is kept relative to its parent, so it moves with it.
	public class Transform : Component
	{
		internal Vector3 localPosition;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Vector3 position
		{
			// Only the parent's position is added here. Unity also applies the parent's rotation
			// and scale.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 vWorld = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = vWorld;
			}
		}
	}
}

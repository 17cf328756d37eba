// Stand-in for Unity's GameObject (the engine is not rebuilt; plain stand-in that lets the game's code run).
// On a placeholder (scene or prefab asset the host did not build), GetComponent<T>() adds T when missing, but
// not on what the host's tap hits: a raycast hit has what it has.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool placeholder;
		internal bool asset;
		internal bool dontDestroy;
		readonly Transform xform;

		public GameObject() : this("New Game Object") { }

		internal GameObject(string name)
		{
			this.name = name;
			xform = new Transform();
			xform.go = this;
			components.Add(xform);
			Host.all.Add(this);
		}

		public Transform transform { get { return xform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		/// <summary>Active and inside the scene (a prefab asset is not).</summary>
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (xform.parent == null ? !asset : xform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if(active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			Host.ActiveChanged(this, was);
		}

		internal Component Find(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public T GetComponent<T>()
		{
			var c = Find(typeof(T));
			if(c == null && placeholder && this != Host.tapped && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
				c = AddComponent(typeof(T));
			return c is T t ? t : default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Host.AddComponent(this, componentType);
		}

		public T GetComponentInChildren<T>()
		{
			var found = GetComponentsInChildren<T>();
			if(found.Length > 0)
				return found[0];
			return placeholder ? GetComponent<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			if(!go.activeInHierarchy && !go.asset)
				return;
			list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
			foreach(var child in go.xform.children.ToList())
				Collect(child.gameObject, list);
		}

		public static GameObject Find(string name)
		{
			return Host.FindActive(name);
		}
	}
}

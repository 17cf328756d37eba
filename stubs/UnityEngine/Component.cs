// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform (the engine is not rebuilt; plain
// stand-in). Transforms hold local positions; world position adds the parents' positions (no rotation or scale).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Host.FindMethod(GetType(), methodName);
			var args = method.GetParameters().Length == 0 ? null : new[] { value };
			return Host.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Host.StopCoroutine(this, methodName);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 localEulerAngles { get; set; }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { Host.SetParent(this, value); }
		}

		internal Transform Root()
		{
			return parentTransform == null ? this : parentTransform.Root();
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach(var part in name.Split('/'))
			{
				var next = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				// Under a placeholder a missing child is made on demand, whereas Unity's Find
				// returns null.
				if(next == null && t.gameObject.placeholder)
					next = Host.Placeholder(part, t).transform;
				if(next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return children.Where(c => !c.destroyed).ToList().GetEnumerator();
		}
	}
}

// Stands in for the Unity engine (written from the game's calls, not from Unity's code):
// objects, components, the transform hierarchy and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which turns toward the given up vector, this stub ignores the up argument and
	/// uses LookRotation's default up.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null and tests false, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool a_gone = (object)a == null || a.destroyed;
			bool b_gone = (object)b == null || b.destroyed;
			if (a_gone || b_gone)
				return a_gone && b_gone;
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object o) { Engine.to_destroy.Add(o); }

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var turn = rotation * Quaternion.Inverse(original.transform.rotation);
			var copy = CopyTree(original, null, map, original.transform.position, position, turn);
			// References to parts of the original point at the copy's parts.
			foreach (var part in map.Values.OfType<Component>().ToArray())
			{
				for (var type = part.GetType(); type != typeof(Component); type = type.BaseType)
				{
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var value = field.GetValue(part);
						if (value is Object o && map.TryGetValue(o, out var mapped))
							field.SetValue(part, mapped);
						else if (value is Object[] array)
						{
							var copied = (Object[])array.Clone();
							for (int i = 0; i < copied.Length; i++)
								if ((object)copied[i] != null && map.TryGetValue(copied[i], out mapped))
									copied[i] = mapped;
							field.SetValue(part, copied);
						}
					}
				}
			}
			Engine.changes.Add("appeared " + copy.name);
			Engine.Wake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map, Vector3 from, Vector3 to, Quaternion turn)
		{
			// Unlike Unity, which appends "(Clone)" to the name of the copied root, this stub
			// gives every copy the same name as its original.
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			copy.active_self = original.active_self;
			copy.transform.parent = parent;
			copy.transform.position = to + turn * (original.transform.position - from);
			copy.transform.rotation = turn * original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var part in original.components.Where(c => !(c is Transform)))
			{
				var copied = part.Copy();
				copied.gameObject = copy;
				copy.components.Add(copied);
				map[part] = copied;
			}
			foreach (var child in original.transform.children.ToArray())
				CopyTree(child.gameObject, copy.transform, map, from, to, turn);
			return copy;
		}

		// The components of this type on active objects.
		public static T[] FindObjectsOfType<T>()
		{
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal bool active_self = true;
		internal bool prefab;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active_self; } }

		// A prefab and everything under it never runs.
		public bool activeInHierarchy
		{
			get { return active_self && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active_self == value)
				return;
			active_self = value;
			if (Engine.loading)
				return;
			Engine.changes.Add((value ? "shown " : "hidden ") + name);
			if (value)
				Engine.Wake(this);
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			var found = GetComponent<T>();
			foreach (var child in transform.children)
				if (found == null && child.gameObject.activeSelf)
					found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var part = new T { gameObject = this };
			if (part is Transform && transform != null)
				components.Remove(transform);
			if (part is Transform t)
				transform = t;
			components.Add(part);
			return part;
		}

		// Calls the named method, private or public, on every script of this object.
		public void SendMessage(string method, object value = null)
		{
			foreach (var script in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(script, method, value);
		}

		public static GameObject Find(string name)
		{
			// This stub matches the name whole, whereas Unity reads a name that holds a slash as a
			// path down the hierarchy.
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
	}

	public class HideInInspector : Attribute { }

	// Positions and rotations are kept in world space; children move and turn with their parent.
	public class Transform : Component
	{
		Vector3 world_position;
		Quaternion world_rotation = Quaternion.identity;
		Transform parent_transform;
		internal List<Transform> children = new List<Transform>();
		/// <summary>
		/// In this stub scale belongs to each object alone and never moves or resizes its children,
		/// while in Unity children follow their parent's scale.
		/// </summary>
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 position
		{
			get { return world_position; }
			set
			{
				var delta = value - world_position;
				world_position = value;
				foreach (var child in children)
					child.position += delta;
			}
		}

		public Quaternion rotation
		{
			get { return world_rotation; }
			set
			{
				var turn = value * Quaternion.Inverse(world_rotation);
				world_rotation = value;
				foreach (var child in children)
				{
					child.position = world_position + turn * (child.position - world_position);
					child.rotation = turn * child.rotation;
				}
			}
		}

		public Transform parent
		{
			get { return parent_transform; }
			set
			{
				if ((object)parent_transform != null)
					parent_transform.children.Remove(this);
				parent_transform = value;
				if ((object)value != null)
					value.children.Add(this);
			}
		}

		public Vector3 forward
		{
			get { return world_rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public void LookAt(Vector3 target, Vector3 up)
		{
			if (target - world_position != Vector3.zero)
				rotation = Quaternion.LookRotation(target - world_position);
		}
	}

	public class RectTransform : Transform { }
}

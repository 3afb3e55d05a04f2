// A stand-in for Unity: the objects of a scene (Object, GameObject, Component, Transform, MonoBehaviour)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		
		//
		// A GameObject and its children leave the scene at the end of the frame, a Component at once
		//
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if(go != null)
			{
				go.destroyed = true;
				foreach(Transform child in go.transform.children)
				{
					Destroy(child.gameObject);
				}
			}
			else if(component != null)
			{
				component.gameObject.components.Remove(component);
			}
		}
		
		//
		// Copies a GameObject with its children and components into the scene
		//
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Copy((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach(MonoBehaviour script in copy.components.OfType<MonoBehaviour>())
			{
				script.Send("Awake");
			}
			return copy;
		}
		
		//
		// Copies one GameObject and, under it, its children
		//
		static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.transform.parentTransform = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach(Component component in original.components)
			{
				Component clone = component.Copy();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach(Transform child in original.transform.children)
			{
				copy.transform.children.Add(Copy(child.gameObject, copy.transform).transform);
			}
			return copy;
		}
	}
	
	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform = new Transform();
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		
		//
		// A new object stands in the scene
		//
		public GameObject(string name)
		{
			this.name = name;
			transform.gameObject = this;
			Host.scene.Add(this);
		}
		
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		
		//
		// The first component of that type, or null
		//
		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}
		
		//
		// Adds a new component; a script wakes at once
		//
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			MonoBehaviour script = component as MonoBehaviour;
			if(script != null)
			{
				script.Send("Awake");
			}
			return component;
		}
		
		//
		// The scene's objects with that tag
		//
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.scene.Where(go => go.tag == tag).ToArray();
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Animation animation { get { return gameObject.animation; } }
		
		//
		// The first component of that type on this object, or null
		//
		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
		
		//
		// An engine component copies its state
		//
		internal virtual Component Copy()
		{
			return (Component)MemberwiseClone();
		}
	}
	
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		
		//
		// Setting the parent keeps the world position and rotation
		//
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 keptPosition = position;
				Quaternion keptRotation = rotation;
				parentTransform = value;
				value.children.Add(this);
				position = keptPosition;
				rotation = keptRotation;
			}
		}
		
		//
		// The child of that name, or null
		//
		public Transform FindChild(string name)
		{
			return children.FirstOrDefault(child => child.gameObject.name == name);
		}
		
		//
		// Moves along the transform's own axes
		//
		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}
	}
	
	public class MonoBehaviour : Component
	{
		internal bool started;
		
		//
		// Calls the method of that name after the time, in scaled seconds
		//
		public void Invoke(string methodName, float time)
		{
			Host.invokes.Add(new Host.Call { script = this, method = methodName, due = Time.time + time });
		}
		
		//
		// Runs the coroutine at once to its first yield
		//
		public void StartCoroutine(IEnumerator routine)
		{
			Host.Resume(new Host.Call { script = this, routine = routine });
		}
		
		//
		// Starts the coroutine method of that name
		//
		public void StartCoroutine(string methodName)
		{
			StartCoroutine((IEnumerator)Send(methodName));
		}
		
		//
		// Calls a message by name whatever its access, if the script has it
		//
		internal object Send(string message, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method == null ? null : method.Invoke(this, args);
		}
		
		//
		// A copied script is a new instance with the public fields copied
		//
		internal override Component Copy()
		{
			Component copy = (Component)Activator.CreateInstance(GetType());
			foreach(FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				field.SetValue(copy, field.GetValue(this));
			}
			return copy;
		}
	}
}

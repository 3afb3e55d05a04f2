// A stand-in for Unity: the host's side of the engine, for the start and the tests only.
// It registers scenes and prefabs, runs the frames, holds keys, clicks buttons and shows what was drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		//=============
		// WHAT THE HOST SEES
		public static List<GameObject> scene = new List<GameObject>(); //The scene's objects, children too
		public static List<string> buttons = new List<string>(); //The buttons drawn in the last frame
		public static Color? overlay; //The overlay drawn in the last frame, if any
		public static bool quit; //Application.Quit was called
		public static int frames; //Frames run, of 1/60 s each
		
		//=============
		// PRIVATE
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string click; //The label clicked in this frame
		internal static string level; //The scene to load at the end of this frame
		internal static List<Call> invokes = new List<Call>();
		static List<Call> routines = new List<Call>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		
		internal class Call
		{
			public MonoBehaviour script;
			public string method; //An Invoke's method
			public IEnumerator routine; //A coroutine
			public float due; //When it is due, in scaled time
			public int frame; //The frame it was last run in
		}
		
		//
		// Registers the builder of a scene
		//
		public static void AddScene(string name, Action build)
		{
			scenes[name] = build;
		}
		
		//
		// Registers a prefab under its name and takes it out of the scene
		//
		public static void AddPrefab(GameObject prefab)
		{
			prefabs[prefab.name] = prefab;
			scene.RemoveAll(go => go.transform.root == prefab.transform);
		}
		
		//
		// Starts afresh: time, keys and quit reset, the scene of that name built
		//
		public static void Start(string name)
		{
			Time.time = 0;
			Time.timeScale = 1.0f;
			frames = 0;
			quit = false;
			Input.held.Clear();
			Input.pressed.Clear();
			Load(name);
		}
		
		//
		// Every scene object goes, then the scene of that name is built
		//
		static void Load(string name)
		{
			scene.Clear();
			invokes.Clear();
			routines.Clear();
			touching.Clear();
			level = null;
			scenes[name]();
		}
		
		public static void Hold(KeyCode key) { Input.held.Add(key); }
		public static void Release(KeyCode key) { Input.held.Remove(key); }
		
		//
		// Clicks the button of that label in the next frame; false if that frame does not draw it
		//
		public static bool Click(string label)
		{
			click = label;
			Frame();
			click = null;
			return buttons.Contains(label);
		}
		
		//
		// Runs one frame of 1/60 s
		//
		public static void Frame()
		{
			frames++;
			Time.deltaTime = Time.timeScale / 60;
			Time.time += Time.deltaTime;
			Input.last = Input.pressed;
			Input.pressed = new HashSet<KeyCode>(Input.held);
			SendAll("Start", false);
			SendAll("Update", true);
			Collide();
			foreach(Call call in invokes.Where(call => call.due <= Time.time).ToList())
			{
				invokes.Remove(call);
				if(!call.script.gameObject.destroyed)
				{
					call.script.Send(call.method);
				}
			}
			foreach(Call call in routines.Where(call => call.frame < frames && call.due <= Time.time).ToList())
			{
				routines.Remove(call);
				if(!call.script.gameObject.destroyed)
				{
					Resume(call);
				}
			}
			foreach(Animation animation in Live().SelectMany(go => go.components.OfType<Animation>()).ToList())
			{
				animation.Advance();
			}
			buttons.Clear();
			overlay = null;
			SendAll("OnGUI", true);
			scene.RemoveAll(go => go.destroyed);
			if(level != null)
			{
				Load(level);
			}
		}
		
		//
		// The scene's objects that are not destroyed
		//
		static List<GameObject> Live()
		{
			return scene.Where(go => !go.destroyed).ToList();
		}
		
		//
		// Sends a message to the scene's scripts that have started, or to the new ones, which then start
		//
		static void SendAll(string message, bool started)
		{
			foreach(MonoBehaviour script in Live().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(script => script.started == started).ToList())
			{
				if(!script.gameObject.destroyed)
				{
					script.started = true;
					script.Send(message);
				}
			}
		}
		
		//
		// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its time
		//
		internal static void Resume(Call call)
		{
			if(call.routine.MoveNext())
			{
				WaitForSeconds wait = call.routine.Current as WaitForSeconds;
				call.due = Time.time + (wait == null ? 0 : wait.seconds);
				call.frame = frames;
				routines.Add(call);
			}
		}
		
		//
		// Boxes on different roots that begin to overlap: a trigger, or a collision, for the scripts on each root
		//
		static void Collide()
		{
			List<BoxCollider> boxes = Live().SelectMany(go => go.components.OfType<BoxCollider>()).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for(int i = 0; i < boxes.Count; i++)
			{
				for(int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i];
					BoxCollider b = boxes[j];
					Vector3 distance = a.transform.position - b.transform.position;
					Vector3 reach = (a.size + b.size) * 0.5f;
					if(a.transform.root != b.transform.root && Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y
						&& Math.Abs(distance.z) < reach.z && now.Add((a, b)) && !touching.Contains((a, b)))
					{
						Touch(a, b);
						Touch(b, a);
					}
				}
			}
			touching = now;
		}
		
		//
		// The scripts on own's root learn that it touched other
		//
		static void Touch(Collider own, Collider other)
		{
			GameObject root = own.transform.root.gameObject;
			foreach(MonoBehaviour script in root.components.OfType<MonoBehaviour>().ToList())
			{
				if(root.destroyed)
				{
					return;
				}
				if(own.isTrigger || other.isTrigger)
				{
					script.Send("OnTriggerEnter", other);
				}
				else
				{
					script.Send("OnCollisionEnter", new Collision { gameObject = other.transform.root.gameObject });
				}
			}
		}
	}
}

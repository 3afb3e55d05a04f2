// A stand-in for Unity: the engine's services and components (time, input, GUI, resources, rendering, colliders, animation)
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime; //This frame's time, scaled
		public static float time; //Scaled time since the start
		public static float timeScale = 1.0f;
	}
	
	public class WaitForSeconds
	{
		internal float seconds;
		
		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
	
	public enum KeyCode
	{Escape, Space, LeftShift, UpArrow, DownArrow, LeftArrow, RightArrow};
	
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(); //Held now, set by the host
		internal static HashSet<KeyCode> last = new HashSet<KeyCode>(); //Held in the frame before
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		
		public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !pressed.Contains(key) && last.Contains(key); }
		
		//
		// -1, 0 or 1 from the arrow keys
		//
		public static float GetAxis(string axisName)
		{
			KeyCode plus = axisName == "Horizontal" ? KeyCode.RightArrow : KeyCode.UpArrow;
			KeyCode minus = axisName == "Horizontal" ? KeyCode.LeftArrow : KeyCode.DownArrow;
			return (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
		}
	}
	
	public static class GUI
	{
		public static Color color = new Color(1, 1, 1, 1);
		
		//
		// True on the frame the host clicks that label
		//
		public static bool Button(Rect position, string text)
		{
			Host.buttons.Add(text);
			return text == Host.click;
		}
		
		//
		// The host sees the overlay's colour
		//
		public static void DrawTexture(Rect position, Texture image)
		{
			Host.overlay = color;
		}
	}
	
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}
	
	public class Texture : Object
	{
	}
	
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}
	
	public static class Resources
	{
		//
		// The prefab the host registered under that name, or null
		//
		public static Object Load(string path)
		{
			return Host.prefabs.GetValueOrDefault(path);
		}
	}
	
	public static class Application
	{
		public static void Quit() { Host.quit = true; }
		public static void LoadLevel(string name) { Host.level = name; }
	}
	
	public class Material : Object
	{
		public Color color = new Color(1, 1, 1, 1);
		
		//
		// "_Color" is the main colour
		//
		public void SetColor(string propertyName, Color color)
		{
			if(propertyName == "_Color")
			{
				this.color = color;
			}
		}
		
		//
		// Takes the colour the fraction t of the way from start to end
		//
		public void Lerp(Material start, Material end, float t)
		{
			color = Color.Lerp(start.color, end.color, t);
		}
	}
	
	public class Renderer : Component
	{
		public Material material = new Material();
		
		//
		// Each copy gets its own material
		//
		internal override Component Copy()
		{
			Renderer copy = (Renderer)base.Copy();
			copy.material = new Material { color = material.color };
			return copy;
		}
	}
	
	public class Collider : Component
	{
		public bool isTrigger;
	}
	
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
	}
	
	public class Collision
	{
		public GameObject gameObject;
	}
	
	public class AnimationClip : Object
	{
	}
	
	public class AnimationState
	{
		public float speed = 1.0f;
		public float normalizedTime;
		internal bool playing;
	}
	
	public class Animation : Component
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		
		public AnimationState this[string name] { get { return states.GetValueOrDefault(name); } }
		
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(); }
		public void Play(string animation) { states[animation].playing = true; }
		
		//
		// Playing states move by their speed, one-second clips, and stop at either end
		//
		internal void Advance()
		{
			foreach(AnimationState state in states.Values)
			{
				if(state.playing)
				{
					state.normalizedTime = System.Math.Clamp(state.normalizedTime + state.speed * Time.deltaTime, 0, 1);
					state.playing = state.speed > 0 ? state.normalizedTime < 1 : state.normalizedTime > 0;
				}
			}
		}
		
		//
		// Each copy gets its own states
		//
		internal override Component Copy()
		{
			Animation copy = (Animation)base.Copy();
			copy.states = new Dictionary<string, AnimationState>();
			foreach(KeyValuePair<string, AnimationState> state in states)
			{
				copy.states[state.Key] = new AnimationState { speed = state.Value.speed, normalizedTime = state.Value.normalizedTime };
			}
			return copy;
		}
	}
}

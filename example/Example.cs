// The start of the game. It plays the part of Unity's editor: it builds MainScene and the blank placeholder
// prefabs through the UnityEngine stand-in's Host, runs the frames, takes typed commands and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example
{
	//
	// Registers the prefabs and MainScene, then loads MainScene
	//
	public static void Setup()
	{
		GameObject player = BuildPlayer("Player");
		player.AddComponent<PlayerController>();
		Host.AddPrefab(player);
		GameObject pastPlayer = BuildPlayer("PastPlayer");
		pastPlayer.AddComponent<PastController>();
		Host.AddPrefab(pastPlayer);
		GameObject point = new GameObject("Point");
		point.tag = "Objective";
		point.AddComponent<BoxCollider>().isTrigger = true;
		Host.AddPrefab(point);
		Host.AddScene("MainScene", BuildMainScene);
		Host.Start("MainScene");
	}
	
	//
	// MainScene: the game controller with its scripts
	//
	static void BuildMainScene()
	{
		GameObject gameController = new GameObject("GameController");
		gameController.AddComponent<GameController>().pastColors = new Color[] {new Color(1,0,0,1), new Color(0,1,0,1), new Color(0,0,1,1), new Color(1,1,0,1)};
		gameController.AddComponent<BasicFade>();
		gameController.AddComponent<BasicTimer>();
	}
	
	//
	// A blank body, clear, with a wing either side
	//
	static GameObject BuildPlayer(string name)
	{
		GameObject body = new GameObject(name);
		body.tag = name;
		body.AddComponent<Renderer>().material.color = new Color(0,0,0,0);
		BuildWing(body, "Player_WingR", "WingROpen", 0.75f);
		BuildWing(body, "Player_WingL", "WingLOpen", -0.75f);
		return body;
	}
	
	//
	// A wing with its renderer, collider and opening animation
	//
	static void BuildWing(GameObject body, string name, string clip, float x)
	{
		GameObject wing = new GameObject(name);
		wing.transform.parent = body.transform;
		wing.transform.position = new Vector3(x, 0, 0);
		wing.AddComponent<Renderer>();
		wing.AddComponent<BoxCollider>();
		wing.AddComponent<Animation>().AddClip(new AnimationClip(), clip);
	}
	
	//
	// Reads commands, one a line, until the input ends or the game quits, printing the screen after each
	//
	public static void Main()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Setup();
		Print();
		string line;
		while(!Host.quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Run(line.Trim());
			Print();
		}
	}
	
	//
	// wait SECONDS, down KEY, up KEY or click LABEL
	//
	static void Run(string line)
	{
		string[] words = line.Split(' ', 2);
		string argument = words.Length > 1 ? words[1].Trim() : "";
		KeyCode key;
		float seconds;
		if(words[0] == "wait" && float.TryParse(argument, out seconds))
		{
			for(int frame = 0; frame < seconds * 60 && !Host.quit; frame++)
			{
				Host.Frame();
			}
		}
		else if((words[0] == "down" || words[0] == "up") && Enum.TryParse(argument, out key) && Enum.IsDefined(key))
		{
			if(words[0] == "down")
			{
				Host.Hold(key);
			}
			else
			{
				Host.Release(key);
			}
		}
		else if(words[0] == "click")
		{
			if(!Host.Click(argument))
			{
				Console.WriteLine("no button " + argument + " on the screen");
			}
		}
		else
		{
			Console.WriteLine("unknown command or key: " + line);
		}
	}
	
	//
	// The screen as text: time, buttons, overlay, then each object
	//
	static void Print()
	{
		Console.WriteLine("time {0:F2}s  buttons: {1}  overlay: {2}{3}", Host.frames / 60f, string.Join(" | ", Host.buttons),
			Host.overlay == null ? "none" : Rgba(Host.overlay.Value), Host.quit ? "  (quit)" : "");
		foreach(GameObject go in Host.scene.Where(go => go.transform.parent == null))
		{
			Vector3 position = go.transform.position;
			Console.Write("  {0}  tag {1}  at ({2:F1}, {3:F1}, {4:F1})  y {5:F0}", go.name, go.tag, position.x, position.y, position.z, go.transform.rotation.eulerAngles.y);
			Transform wing = go.transform.FindChild("Player_WingR");
			if(wing != null)
			{
				Console.Write("  wings {0:F2} open, {1}", wing.animation["WingROpen"].normalizedTime, Rgba(wing.renderer.material.color));
			}
			Console.WriteLine();
		}
	}
	
	//
	// A colour as r,g,b,a
	//
	static string Rgba(Color color)
	{
		return string.Format("{0:F2},{1:F2},{2:F2},{3:F2}", color.r, color.g, color.b, color.a);
	}
}

// The game's tests: each plays MainScene and the prefabs from example/ through the UnityEngine stand-in's Host
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each fact, so the constructor below runs before every test.
/// Host.Start then clears time, frames, quit, held keys, scene objects, invokes, coroutines and
/// contacts.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Host.buttons is a List filled in the order the frame's GUI.Button calls run. Assert.Equal
	/// against these arrays therefore checks the order as well as the labels.
	/// </summary>
	static readonly string[] StartMenu = {"Start", "Credits / Controls", "Quit"};
	static readonly string[] GameOverMenu = {"Retry", "Main Menu"};
	
	//=============
	// HELPERS
	
	//
	// Each test starts the game afresh, as the start does
	//
	public GameTests()
	{
		Example.Setup();
	}
	
	/// <summary>
	/// The lookup runs again on every use, so after a reload it returns the new scene's controller.
	/// First throws if no object with that name is in the scene.
	/// </summary>
	static GameController Controller { get { return Host.scene.First(go => go.name == "GameController").GetComponent<GameController>(); } }
	/// <summary>
	/// Host.Frame drops destroyed objects at its end, so a lookup between frames sees the live
	/// ones. AddPrefab took the prefabs out of the scene, so they are never found.
	/// </summary>
	static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }
	
	//
	// Runs frames for the time
	//
	static void Wait(float seconds)
	{
		// Wait(2) runs 120 frames. Each frame adds timeScale/60 to Time.time, so while the game is
		// paused the frames still run but scaled time stands still.
		for(int frame = 0; frame < seconds * 60; frame++)
		{
			Host.Frame();
		}
	}
	
	//
	// Holds a key for the time
	//
	static void Press(KeyCode key, float seconds)
	{
		// Hold only fills Input.held, which the next Frame copies into Input.pressed. Press(key,
		// 1/60f) therefore gives a single frame where GetKeyDown is true, and the frame after it
		// sees GetKeyUp.
		Host.Hold(key);
		Wait(seconds);
		Host.Release(key);
	}
	
	//
	// Past the opening fade, clicks Start; returns the first round's player in the frame it spawns
	//
	static GameObject StartGame()
	{
		Wait(3.1f);
		// Click runs one frame with the label set and returns whether that frame drew the button.
		Assert.True(Host.Click("Start"));
		// This gives the player at most 90 frames (1.5 s) to appear. Single then throws if none or
		// more than one is tagged.
		for(int frame = 0; frame < 90 && Tagged("Player").Length == 0; frame++)
		{
			Host.Frame();
		}
		return Tagged("Player").Single();
	}
	
	//
	// Equal to a hundredth
	//
	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// The message shows only x and z, but a difference in y still counts toward the distance.
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected.x + "," + expected.z + " != " + actual.x + "," + actual.z);
	}
	
	//
	// Places the player on the objective for a frame
	//
	static void Reach(GameObject player)
	{
		// Each wing sits 0.75 from the body's centre, inside the reach of 1 that two unit boxes
		// give. Both wings start overlapping the trigger in the next frame.
		player.transform.position = Tagged("Objective").Single().transform.position;
		Wait(1 / 60f);
	}
	
	//
	// Moves the objective out of the player's way
	//
	static void MoveObjectiveAway()
	{
		Tagged("Objective").Single().transform.position = new Vector3(0, -50, 0);
	}
	
	//
	// Places a past player that stays at the position for the number of recorded steps
	//
	static GameObject PlacePastPlayer(Vector3 position, int steps)
	{
		// Both recorded lists repeat the same pose steps times. Instantiate appends to Host.scene,
		// so the newest past player is the last one tagged.
		Controller.AddPastPlayer(position, Quaternion.identity, Enumerable.Repeat(position, steps).ToList(), Enumerable.Repeat(Quaternion.identity, steps).ToList());
		return Tagged("PastPlayer").Last();
	}
	
	/// <summary>
	/// Renderer.Copy gives each clone its own Material. A colour set on one past player therefore
	/// leaves the others and the prefab unchanged.
	/// </summary>
	static Color WingColor(GameObject go) { return go.transform.FindChild("Player_WingL").renderer.material.color; }
	/// <summary>
	/// The child and clip names are built the same way as in BuildWing: "WingR" gives Player_WingR
	/// and WingROpen.
	/// </summary>
	static float WingOpen(GameObject go, string wing) { return go.transform.FindChild("Player_" + wing).animation[wing + "Open"].normalizedTime; }
	
	//=============
	// PLAYING THE GAME
	
	[Fact]
	public void LaunchFadesFromBlackToTheStartMenu()
	{
		Wait(1 / 60f);
		Assert.True(Host.overlay.Value.a > 0.99f);
		Assert.Equal(StartMenu, Host.buttons);
		Wait(1.5f);
		Assert.InRange(Host.overlay.Value.a, 0.45f, 0.55f);
		Wait(1.6f);
		// Host.overlay is reset each frame and set only by DrawTexture. Null means BasicFade's
		// alpha has reached 0, so OnGUI drew nothing.
		Assert.Null(Host.overlay);
	}
	
	[Fact]
	public void CreditsAndBackToTheStartMenu()
	{
		Wait(3.1f);
		Assert.True(Host.Click("Credits / Controls"));
		Wait(1.1f);
		Assert.Equal(new[] {"Main Menu"}, Host.buttons);
		Assert.True(Host.Click("Main Menu"));
		Wait(1.1f);
		Assert.Equal(StartMenu, Host.buttons);
	}
	
	[Fact]
	public void QuitEndsTheProgram()
	{
		Wait(0.1f);
		Assert.True(Host.Click("Quit"));
		Assert.True(Host.quit);
	}
	
	[Fact]
	public void StartBringsAPlayerInTheFirstQuadrantAndAPoint()
	{
		GameObject player = StartGame();
		Assert.Equal("Player(Clone)", player.name);
		Assert.Equal(-18, player.transform.position.x);
		Assert.InRange(player.transform.position.z, -12, 11);
		Vector3 point = Tagged("Objective").Single().transform.position;
		Assert.InRange(point.x, -12, 11);
		Assert.InRange(point.z, -12, 11);
	}
	
	[Fact]
	public void SpawnedPlayerGlidesInBeforeTakingInput()
	{
		GameObject player = StartGame();
		MoveObjectiveAway();
		Host.Hold(KeyCode.UpArrow);
		Wait(1);
		Assert.InRange(player.transform.position.x, -18, -14);
		Wait(1.5f);
		Assert.True(player.transform.position.x > -14);
	}
	
	[Fact]
	public void ArrowsMoveAlongOneOwnAxisAtSixteenUnitsASecond()
	{
		GameObject player = StartGame();
		MoveObjectiveAway();
		Wait(2);
		Vector3 start = player.transform.position;
		Host.Hold(KeyCode.RightArrow);
		Press(KeyCode.UpArrow, 0.5f);
		// UpArrow held for 30 frames at 16 units a second moves the player 8. RightArrow was
		// already held, so Press only releases it at the end.
		AssertNear(start + new Vector3(8, 0, 0), player.transform.position); //Facing +x, Vertical wins
		Press(KeyCode.RightArrow, 0.25f);
		// RightArrow alone for 15 frames gives 4 along the player's own right. The result shows
		// that as world -z.
		AssertNear(start + new Vector3(8, 0, -4), player.transform.position);
	}
	
	[Fact]
	public void SpaceTurnsNinetyDegreesOnce()
	{
		GameObject player = StartGame();
		Wait(2);
		Press(KeyCode.Space, 0.1f);
		Wait(1);
		// The quaternion == needs a dot product above 0.999999, so a second turn would fail this
		// test.
		Assert.True(player.transform.rotation == Quaternion.AngleAxis(180, Vector3.up));
	}
	
	[Fact]
	public void LeftShiftOpensAndClosesTheWings()
	{
		GameObject player = StartGame();
		Wait(2);
		Press(KeyCode.LeftShift, 0.5f);
		// Animation.Advance clamps normalizedTime to 0..1 and stops there. That is why exact
		// comparisons to 1 and 0 work.
		Assert.Equal(1, WingOpen(player, "WingR"));
		Assert.Equal(1, WingOpen(player, "WingL"));
		Wait(0.5f);
		Assert.Equal(0, WingOpen(player, "WingR"));
		Assert.Equal(0, WingOpen(player, "WingL"));
	}
	
	[Fact]
	public void ReachingTheObjectiveScoresLeavesAPastPlayerAndStartsTheNextRound()
	{
		GameObject player = StartGame();
		Vector3 start = player.transform.position;
		Wait(2);
		Reach(player);
		Assert.Empty(Tagged("Objective"));
		// playerScore is private and is read by reflection, so the field's name must stay as
		// written here.
		Assert.Equal(1, typeof(GameController).GetField("playerScore", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Controller));
		GameObject past = Tagged("PastPlayer").Single();
		Wait(0.5f);
		Assert.Equal(Controller.pastColors[0], WingColor(past));
		Assert.True(Vector3.Distance(start, past.transform.position) < 4);
		Assert.True(WingColor(player).a < 0.5f); //The dead player fades
		Wait(0.5f);
		Assert.DoesNotContain(player, Tagged("Player"));
		Wait(1.1f);
		Assert.InRange(Tagged("Player").Single().transform.position.z, -18, -14); //The second quadrant
		Assert.Single(Tagged("Objective"));
		Assert.True(Vector3.Distance(start, past.transform.position) < 0.5f); //Replaying from its start again
	}
	
	[Fact]
	public void PastPlayerReplaysAtTheRecordedRateDiesHarmlessAndComesBackNextRound()
	{
		GameObject player = StartGame();
		Wait(0.75f);
		Vector3 halfway = player.transform.position;
		Wait(0.75f);
		Reach(player); //A 1.5 s path; the next round begins 2 s after this
		GameObject past = Tagged("PastPlayer").Single();
		PastController pastController = past.GetComponent<PastController>();
		Wait(0.75f);
		Assert.True(Vector3.Distance(halfway, past.transform.position) < 0.25f);
		Wait(1.15f);
		Assert.Equal(PastController.PlayerState.dead, pastController.CurrentState);
		// collider is GetComponent<Collider>. Null means the wing's BoxCollider was removed, which
		// Destroy does at once for a component.
		Assert.Null(past.transform.FindChild("Player_WingL").collider);
		Assert.Null(past.transform.FindChild("Player_WingR").collider);
		Assert.True(WingColor(past).a < 0.5f);
		Wait(1.3f); //Reset 1.2 s ago: replaying again
		Assert.Equal(PastController.PlayerState.moving, pastController.CurrentState);
		Assert.NotNull(past.transform.FindChild("Player_WingL").collider);
		Assert.NotNull(past.transform.FindChild("Player_WingR").collider);
		Wait(0.7f);
		Assert.Equal(PastController.PlayerState.dead, pastController.CurrentState);
		GameObject second = Tagged("Player").Single();
		MoveObjectiveAway();
		second.transform.position = past.transform.position; //A dead past player can't end the game
		Wait(1.2f);
		Assert.Contains(second, Tagged("Player"));
	}
	
	[Fact]
	public void FlyingIntoALivePastPlayerEndsTheGame()
	{
		GameObject player = StartGame();
		MoveObjectiveAway();
		Wait(2);
		PlacePastPlayer(player.transform.position + new Vector3(3, 0, 0), 100);
		// In 0.3 s at 16 units a second the player covers 4.8, past the 3-unit gap. Neither box is
		// a trigger, so Collide sends OnCollisionEnter to both roots.
		Press(KeyCode.UpArrow, 0.3f);
		Assert.Empty(Tagged("Player"));
		Wait(1.1f);
		Assert.Empty(Tagged("PastPlayer"));
		Assert.Empty(Tagged("Objective"));
		Assert.Equal(GameOverMenu, Host.buttons);
	}
	
	[Fact]
	public void EscapePausesContinueResumesMainMenuLeaves()
	{
		StartGame();
		Press(KeyCode.Escape, 1 / 60f);
		Assert.Equal(0, Time.timeScale);
		// With timeScale 0, OnGUI still runs every frame, so the pause menu can be clicked.
		Assert.True(Host.Click("Continue"));
		Assert.Equal(1, Time.timeScale);
		Wait(1 / 60f);
		Assert.Empty(Host.buttons);
		Press(KeyCode.Escape, 1 / 60f);
		Assert.True(Host.Click("Main Menu"));
		Wait(1.1f);
		Assert.Empty(Tagged("Player"));
		Assert.Empty(Tagged("Objective"));
		Assert.Equal(StartMenu, Host.buttons);
	}
	
	[Fact]
	public void RetryLoadsMainSceneAfresh()
	{
		GameController first = Controller;
		first.EndGame();
		Wait(0.1f);
		Assert.True(Host.Click("Retry"));
		Wait(1.1f);
		Assert.NotSame(first, Controller);
		Assert.True(Host.overlay.Value.a > 0.9f);
		Assert.Equal(StartMenu, Host.buttons);
	}
	
	[Fact]
	public void MainMenuFromGameOver()
	{
		Controller.EndGame();
		Wait(0.1f);
		Assert.True(Host.Click("Main Menu"));
		Wait(1.1f);
		Assert.Equal(StartMenu, Host.buttons);
	}
	
	[Fact]
	public void ScreenFadeSetsAtOnceOrFadesOverTime()
	{
		Wait(3.1f);
		BasicFade fade = Controller.GetComponent<BasicFade>();
		fade.SetScreenOverlayColor(new Color(1, 0, 0, 1));
		Wait(1 / 60f);
		Assert.Equal(new Color(1, 0, 0, 1), Host.overlay);
		fade.StartFade(new Color(0, 0, 1, 0), 2);
		Wait(1);
		// The fade runs from red, alpha 1, to blue, alpha 0, over 2 s. After 60 frames fadeTime is
		// about 1, so t is about 0.5 and r and b are each near 0.5. By 1427 the alpha is 0.
		Assert.InRange(Host.overlay.Value.r, 0.45f, 0.55f);
		Assert.InRange(Host.overlay.Value.b, 0.45f, 0.55f);
		Wait(1.1f);
		Assert.Null(Host.overlay);
	}
	
	[Fact]
	public void TimerCountsDownWholeSecondsAndAddedOrSubtractedTimeMovesItsExpiry()
	{
		BasicTimer timer = Controller.GetComponent<BasicTimer>();
		// Subtracting 1 from 3 leaves 2 seconds. The assertions place the switch to credits
		// between 2.2 and 2.3 s.
		timer.CreateTimer("BeginStateCredits", 3);
		timer.SubtractTime(1);
		Wait(2.2f);
		Assert.Equal(StartMenu, Host.buttons);
		Wait(0.1f);
		Assert.Equal(new[] {"Main Menu"}, Host.buttons);
		// Adding 2 to 1 gives 3 seconds, so game over is expected between 3.2 and 3.3 s.
		timer.CreateTimer("EndGame", 1);
		timer.AddTime(2);
		Wait(3.2f);
		Assert.Equal(new[] {"Main Menu"}, Host.buttons);
		Wait(0.1f);
		Assert.Equal(GameOverMenu, Host.buttons);
	}
	
	//=============
	// RULES
	
	[Fact]
	public void SpawnsGoRoundTheQuadrantsAndNeverReuseAPosition()
	{
		StartGame();
		for(int round = 0; round < 64; round++)
		{
			// Tagged keeps scene order, so index round is the player spawned in that round. The
			// test expects the spawn to alternate between an x of ±18 and a z of ±18.
			Vector3 position = Tagged("Player")[round].transform.position;
			Assert.Equal(new[] {-18f, -18f, 18f, 18f}[round % 4], round % 2 == 0 ? position.x : position.z);
			Controller.BeginRound();
		}
		// There is one player from StartGame plus 64 from BeginRound. The test expects all of them
		// to remain, each at its own position.
		Assert.Equal(65, Tagged("Player").Select(player => player.transform.position).Distinct().Count());
	}
	
	[Fact]
	public void PastPlayersTakeTheColoursInTurnAndWrap()
	{
		for(int past = 0; past < 5; past++)
		{
			// Centres 5 apart keep the wings, at most 1.5 out plus a reach of 1, from touching.
			// pastColors has 4 entries, so the fifth past player takes colour 0.
			PlacePastPlayer(new Vector3(past * 5, 1, 0), 100);
		}
		Wait(0.1f);
		GameObject[] pastPlayers = Tagged("PastPlayer");
		for(int past = 0; past < 5; past++)
		{
			Assert.Equal(Controller.pastColors[past % 4], WingColor(pastPlayers[past]));
		}
	}
	
	[Fact]
	public void PauseStopsThePlayerAndTimersButNotTheMenu()
	{
		GameObject player = StartGame();
		Wait(2);
		Vector3 position = player.transform.position;
		// Host.Frame adds 0 to Time.time while timeScale is 0. The 2 s spent paused do not count
		// toward this 1 s timer, but the 1.3 s after Continue do.
		Controller.GetComponent<BasicTimer>().CreateTimer("EndGame", 1);
		Press(KeyCode.Escape, 1 / 60f);
		Press(KeyCode.UpArrow, 2);
		// Assert.Equal uses the struct's Equals, not the approximate ==, so the position must
		// match exactly.
		Assert.Equal(position, player.transform.position);
		Assert.Equal(new[] {"Continue", "Main Menu"}, Host.buttons);
		Assert.True(Host.Click("Continue"));
		Wait(1.3f);
		Assert.Equal(GameOverMenu, Host.buttons);
	}
}

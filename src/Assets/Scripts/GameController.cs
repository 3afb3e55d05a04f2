using UnityEngine;
using System.Collections; //Unity

using System.Collections.Generic; //C# -- List

/// <summary>
/// Runs the screen state machine, spawns the player and objective each round, and keeps the past
/// players and their wing colors.
/// </summary>
public class GameController : MonoBehaviour
{
	//=============
	// PUBLIC
	private int playerScore;
	
	
	//////////////////////////
	/// COLORS
	//////////////////////////
	public Color[] pastColors;
	/// <summary>
	/// Index of the next past player's color. GetColor reads pastColors[colorNum], so pastColors
	/// needs at least one entry before a past player is added.
	/// </summary>
	private int colorNum;
	
	//=============
	// PRIVATE
	
	private enum GameState
	{start,credits, gameplay, pause, gameover};
	/// <summary>
	/// The first enum member is start, so the game begins in start and the first BeginStateStart
	/// does nothing.
	/// </summary>
	private GameState CurrentState;
	/// <summary>
	/// Only one level is kept; each transition overwrites it, so PopState returns one step back
	/// only.
	/// </summary>
	private GameState PreviousState;
	
	/// <summary>
	/// Also used as the Invoke delay in StateTransition, so the state change lands when the fade to
	/// black ends.
	/// </summary>
	private float fadeTime = 1.0f;
	/// <summary>
	/// RoundTransition fades out over this 0.5 s but waits fadeTime (1.0 s) before BeginRound, so
	/// the screen stays black for about half a second.
	/// </summary>
	private float roundTransition = 0.5f;
	
	//////////////////////////
	/// SPAWNING AND LISTS
	//////////////////////////
	private int spawnQuadrant = 1;
	/// <summary>
	/// Kept so BeginRound can restart every past player's replay together with the new player.
	/// </summary>
	private List<GameObject> pastPlayers = new List<GameObject>();
	/// <summary>
	/// Spots handed out since gameplay began. They are cleared only on entering gameplay, so the
	/// list grows every round.
	/// </summary>
	private List<Vector3> usedSpawnPos = new List<Vector3>();
	
	//
	// This method is called when the object is created, can be used for initialization (before game begins)
	//
	void Start()
	{	
		//Start the game by fading into the start screen
		gameObject.GetComponent<BasicFade>().SetScreenOverlayColor(new Color(0,0,0,1));
		// Opaque black first, then a 3 second fade to clear, so the start screen appears out of
		// black.
		gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,0), 3.0f);
	}
	
	/* BEGIN FUNCTIONS THAT ADVANCE STATES */
	
	//
	// Transition into the start menu state
	//
	void BeginStateStart()
	{
		if(CurrentState!=GameState.start) //Don't allow this transition to occur if already at the start screen
		{
			gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,0), fadeTime); //Fade into the start screen
			
			PreviousState = CurrentState; //Store the current state so that it can be added to the stack
			CurrentState =	GameState.start; //Move to the new state
		}
	}
	
	//
	// Transition into the credits state
	//
	void BeginStateCredits()
	{
		if(CurrentState!=GameState.credits) //Don't allow this transition to occur if currently credits	
		{
			gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,0), fadeTime); //Fade into the credits screen
			
			PreviousState = CurrentState; //Store the current state so that it can be added to the stack
			CurrentState =	GameState.credits; //Move to the new state
		}
	}
	
	//
	// Transition into the gameplay state
	//
	void BeginStateGameplay()
	{
		if(CurrentState!=GameState.gameplay) //Don't allow this transition to occur if already in games
		{
			gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,0), roundTransition); //Fade into the gameplay
			// Cleared before BeginRound so spots from a previous game don't block new spawns.
			usedSpawnPos.Clear();
			
			BeginRound();
			
			PreviousState = CurrentState; //Store the current state so that it can be added to the stack
			CurrentState =	GameState.gameplay; //Move to the new state
		}
	}
	
	//
	// Start the pause state
	//
	void BeginStatePaused()
	{
		if(CurrentState!=GameState.pause) //Don't allow this transition to occur if already paused
		{
			//STOP TIME AND PAUSE EVERYTHING
			Time.timeScale = 0.0f; //Stop the game by altering the timeScale beween frames
			
			PreviousState = CurrentState; //Store the current state so that it can be added to the stack
			CurrentState =	GameState.pause; //Move to the new state
		}
	}
	
	//
	// Start the gameover state
	//
	void BeginStateGameover()
	{
		//If the game isn't already over
		if(CurrentState!=GameState.gameover)
		{
			//Clean up the previous game elements
			CleanUp();
		
			PreviousState = CurrentState; //Store the current state so that it can be added to the stack
			CurrentState =	GameState.gameover; //Move to the new state
		}
	}
	
	//
	// Returns to the previous state from the stack
	//
	void PopState()
	{
		switch(PreviousState)
		{
		case GameState.start: //If starting, return to start screen
			if(CurrentState!=GameState.start)
			{
				BeginStateStart(); //Calling this function reverts to the start screen and switches to the new state
			}
			break;
		case GameState.credits: //If on credits, return to credits
			if(CurrentState != GameState.credits)
			{
				BeginStateCredits(); //Calling this function reverts to the credits screen and switches to the new state
			}
			
			break;
		case GameState.gameplay: //If in the game, return to the game
			if(CurrentState != GameState.gameplay)
			{
				BeginStateGameplay(); //Calling this function reverts to the gameplay state
			}
		
		break;
		case GameState.pause: //If currently paused, return to the paused game
			if(CurrentState != GameState.pause)
			{
				BeginStatePaused(); //Calling this function reverts to the paused state
			}
			break;
		
		case GameState.gameover: //If in gameover, return to the game over
			if(CurrentState != GameState.gameover)
			{
				BeginStateGameover(); //Calling this function reverts to the gameover state
			}
			break;
		}
	}
	
	/* END STATE CONTROLLERS */
	
	//
	// Called every frame to draw the GUI/buttons, etc
	//
	void OnGUI()
	{
		// OnGUI can run several times per frame; GUI.Button is true only on the click event.
		switch(CurrentState)
		{
		case GameState.start:
			
			if(GUI.Button(new Rect(256, 256, 128, 128), "Start")) //Create the start game button
			{
				StateTransition("BeginStateGameplay"); //Call BeginStateGameplay when the button is clicked
			}
			if(GUI.Button(new Rect(256, 416, 128, 128), "Credits / Controls")) //Create the credits button
			{
				StateTransition("BeginStateCredits"); //Call BeginStateCredits when the button is clicked
			}
			if(GUI.Button(new Rect(256, 576, 128, 128), "Quit")) //Create the quit button
			{
				Application.Quit(); //Call Application.Quit when the button is clicked
			}
			break;
		case GameState.credits:
			
			if(GUI.Button(new Rect(256, 256, 128, 128), "Main Menu")) //Create the main screen button
			{
				StateTransition("BeginStateStart"); //Call BeginStateStart when the button is clicked
			}
			
			break;
		case GameState.gameplay:
			
			if(Input.GetKey(KeyCode.Escape)) //if the player presses escape, begin the pause state
			{
				BeginStatePaused();
			}
			
			break;
		case GameState.pause:
			
			if(GUI.Button(new Rect(256, 256, 128, 128), "Continue")) //Create the continue button
			{
				Time.timeScale = 1.0f; //Resume the game by setting time delta to normal
				// Sets the state directly rather than calling BeginStateGameplay, so there is no
				// fade, no new round and the spawn list is kept.
				if(CurrentState != GameState.gameplay) //Continue the game using the previous state
				{
					PreviousState = CurrentState;
					CurrentState =	GameState.gameplay; //Move to the previous state
				}
			}
			if(GUI.Button(new Rect(256, 512, 128, 128), "Main Menu")) //Create the main screen button
			{
				CleanUp();
				
				// Must come before StateTransition: its Invoke delay runs on scaled time and would
				// not elapse at a timeScale of 0.
				Time.timeScale = 1.0f; //Resume the game by setting time delta to normal
				
				StateTransition("BeginStateStart"); //Call BeginStateStart when the button is clicked
			}
			break;
		case GameState.gameover:
			if(GUI.Button(new Rect(256, 256, 128, 128), "Retry")) //Create the retry button
			{
				StateTransition("RetryGame"); //Call RetryGame when the button is clicked
			}
			if(GUI.Button(new Rect(256, 512, 128, 128), "Main Menu")) //Create the main screen button
			{
				StateTransition("BeginStateStart"); //Call BeginStateStart when the button is clicked
			}
			break;
		}
	}
	
	/* BEGIN FADE TRANSITION METHODS */
	
	//
	// Allows state transitions to be invoked
	// From buttons or internally
	//
	// These should be called through GUI buttons and not through
	// several states of the Update() function
	//
	public void StateTransition(string state)
	{
		// state must name a method of this component, because Invoke looks it up by string.
		gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,1), fadeTime); //Fade to black the screen
		Invoke(state,fadeTime); //When screen displays black, move to gameplay state
	}
	
	//
	// Allows the rounds to transition between each other
	//
	// These should be called through when players a dead and the round
	// is starting over again.
	//
	// These should NOT be called through GUI buttons.
	// ONLY THROUGH INVOCATION AND DEAD STATES.
	//
	public void RoundTransition()
	{
		gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,1), roundTransition); //Fade to black the screen
		Invoke("BeginRound",fadeTime); //When screen displays black, move to gameplay state
	}
	
	/* END FADE TRANSITION METHODS */
	
	//
	// Start up the next round of gameplay
	//
	public void BeginRound()
	{
		gameObject.GetComponent<BasicFade>().StartFade(new Color(0,0,0,0), fadeTime); //Fade to game from black screen
		SpawnPlayer(); //Spawn in the player
		SpawnObjective(); //Spawn in the objective
		
		// Runs after the new player spawns, so old and new paths start together.
		foreach(GameObject pPlayer in pastPlayers) //Reset any of the past players in play
		{
			pPlayer.GetComponent<PastController>().ResetPastPlayer();
		}
	}
	
	//
	// Spawns in a player in a round robin fashion
	//
	void SpawnPlayer()
	{		
		Vector3 spawnPos = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 spawnOffset = new Vector3(0.0f, 0.0f, 0.0f);
		Quaternion startRotation = Quaternion.identity;
		
		//Figure out which quadrant to spawn in, update the next spawn location, dont spawn in near the objective
		switch(spawnQuadrant)
		{
			case 1:
				// Random.Range with ints excludes the max, so this gives x = -18 and z from -12 to
				// 11. Equal min and max return that value.
				spawnPos = FindSpawnPos(-18,-18,-12,12); //Find a position that's not been used before
				// The player slides from the edge to this point, 4 units inward, e.g. x -18 to
				// -14.
				spawnOffset = spawnPos + new Vector3(4,0,0);
				startRotation = Quaternion.AngleAxis(90.0f, Vector3.up);
			break;
			case 2:
				spawnPos = FindSpawnPos(-12,12,-18,-18); //Find a position that's not been used before
				spawnOffset = spawnPos + new Vector3(0,0,4);
			break;
			
			case 3:
				spawnPos = FindSpawnPos(18,18,-12,12); //Find a position that's not been used before
				spawnOffset = spawnPos + new Vector3(-4,0,0);
				startRotation = Quaternion.AngleAxis(90.0f, Vector3.up);
			break;
			
			case 4:
				spawnPos = FindSpawnPos(-12,12,18,18); //Find a position that's not been used before
				spawnOffset = spawnPos + new Vector3(0,0,-4);
			break;
		}
		
		//Update the spawning quadrant
		spawnQuadrant++;
		// Cycles 1 to 4. It isn't reset in CleanUp, so a new game from the menu continues the
		// cycle.
		if(spawnQuadrant > 4) //Begin again, round robin, if hitting the last quadrant
		{
			spawnQuadrant = 1;
		}
		
		// Recorded before SpawnObjective so the objective can't land on the player's spot.
		usedSpawnPos.Add(spawnPos);
		
		//Spawn the Player, then bring it in towards its offset
		GameObject spawnedPlayer = (GameObject)Instantiate(Resources.Load("Player"), spawnPos, startRotation);
		// Runs right after Instantiate and before the player's Start.
		spawnedPlayer.GetComponent<PlayerController>().SetGameController(gameObject, spawnOffset);
		
	}
	
	//
	// Spawns in an objective at a random free position in the middle of the field
	//
	void SpawnObjective()
	{
		// The centre range, -12 to 11 on both axes, never reaches the edge lanes at ±18.
		Vector3 spawnPos = FindSpawnPos(-12,12,-12,12);
	
		//Create the objective
		Instantiate(Resources.Load("Point"), spawnPos, Quaternion.identity);
	}
	
	//
	// Returns a free spawn position for us to use
	//
	Vector3 FindSpawnPos(int xMin, int xMax, int zMin, int zMax)
	{
		// Coordinates are whole numbers, so the exact Vector3 comparison is reliable. Callers must
		// leave a free cell in the range, or the loop keeps drawing.
		bool foundPosition = false;
		bool bUsed = false;
		
		while(!foundPosition)
		{
			Vector3 spawnPos = new Vector3(Random.Range(xMin,xMax), 1.0f, Random.Range(zMin,zMax));
			bUsed = false;
			
			//if position doesn't exist, return this spot. 
			foreach(Vector3 position in usedSpawnPos)
			{
				if(position == spawnPos)
				{
					bUsed = true; //This spawn is in use, find another one
				}
			}
			
			if(!bUsed) //End the loop, return this value since the spawn isn't used
			{
				foundPosition = true;
				return spawnPos;
			}
		}
		return new Vector3(0,1,0);
	}
	
	//
	// Answers the request of the round to bring everyone back to square 1 and allow
	// them to try again
	//
	void CleanUp()
	{
		// Destroy takes effect at the end of the frame, so the tagged objects still exist for the
		// rest of this frame.
		pastPlayers.Clear(); //Clear the list of the past players
		
		//Find and destroy all agents of the game
		GameObject[] pastAgents = GameObject.FindGameObjectsWithTag("PastPlayer"); //Get them all
		foreach(GameObject agent in pastAgents) //Delete them all
		{
			Destroy(agent);
		}
		GameObject[] currentAgents = GameObject.FindGameObjectsWithTag("Player");  //Get them all
		foreach(GameObject agent in currentAgents) //Delete them all
		{
			Destroy(agent);
		}	
		GameObject[] objectives = GameObject.FindGameObjectsWithTag("Objective");  //Get them all
		foreach(GameObject agent in objectives) //Delete them all
		{
			Destroy(agent);
		}
	}
	
	//
	// Restarts the game scene load the scene again
	//
	void RetryGame()
	{
		// Reloading the scene resets every field here, including score, color index and spawn
		// quadrant.
		Application.LoadLevel("MainScene");
	}
	
	//
	// Increases the score for a successful round
	//
	public void CompleteRound()
	{
		playerScore++;
	}
	
	//
	// Handles the end of the game
	//
	public void EndGame()
	{
		BeginStateGameover(); //Put the game in a gameover state
	}
	
	//
	// Adds a new past player upon reaching the objective
	//
	public void AddPastPlayer(Vector3 startLoc, Quaternion startRot, List<Vector3> pastPosition, List<Quaternion> pastRotation)
	{
		//Spawn a past player with the recorded actions / path, in its own wing color
		GameObject spawnedPastPlayer = (GameObject)Instantiate(Resources.Load("PastPlayer"), startLoc, startRot);
		// The lists are passed by reference, so the past player replays the player's own recording
		// objects.
		spawnedPastPlayer.GetComponent<PastController>().SetRecordedData(pastPosition, pastRotation, GetColor());//Set the new player path to follow
		pastPlayers.Add(spawnedPastPlayer);
		
		// The color is read before advancing. With 3 colors, past players get 0, 1, 2, 0, ...
		colorNum++;
		
		if(colorNum >= pastColors.Length)
		{
			colorNum = 0;
		}
	}
	
	private Color GetColor()
	{
		return pastColors[colorNum];
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The live player. It slides in from the edge, moves along one axis at a time, turns 90° with
/// Space, and records its path for the next past player.
/// </summary>
public class PlayerController : MonoBehaviour {
	//=============
	// PUBLIC
	private enum PlayerState
	{spawning, moving, dead};
	/// <summary>
	/// spawning is the first enum member, so a new player starts by sliding toward its offset.
	/// </summary>
	private PlayerState CurrentState;
	private PlayerState PreviousState;
	
	//=============
	// PRIVATE
	private GameObject GC;
	private bool bRotating = false;
	
	GameObject wingR;
	GameObject wingL;
	
	Vector3 startPosition;
	Quaternion startRotation;
	
	Vector3 spawnOffsetDest = new Vector3(0,0,0);
	float movementSpeed = 16.0f;
	float spawnMovementSpeed = 2.0f;
	float rotationRate = 8.0f;
	Quaternion desiredRotation = Quaternion.identity;
	
	//For recording
	List<Vector3> positionList = new List<Vector3>();
	List<Quaternion> rotationList = new List<Quaternion>();
	
	/****************************************************
	//
	// Called when the item first spawns in and on reset
	//
	// Do not change initial rotation on global axises; will break wing animations
	// WIll need to rotate within the group, otherwise...
	*****************************************************/
	void Start ()
	{	
		//Remember the starting position
		startPosition = transform.position;
		startRotation = transform.rotation;
		
		wingR = transform.FindChild("Player_WingR").gameObject;
		wingL = transform.FindChild("Player_WingL").gameObject;
		
		//Start recording this players actions
		StartCoroutine("RecordPlayer");
	}
	
	//
	// Assigns the game controller, sets the offset
	//
	public void SetGameController(GameObject GameCont, Vector3 offset)
	{
		GC = GameCont;
		// offset is already an absolute point. Start has not run yet, so startPosition is still
		// zero and the destination equals offset.
		spawnOffsetDest = offset+startPosition;
	}
	
	/// <summary>
	/// Recording starts in Start, so the spawn slide is replayed too. The loop checks the state
	/// only after each wait.
	/// </summary>
	IEnumerator RecordPlayer()
	{
		//Keep track of position and rotation every 25 ms to match past controller
		while(CurrentState != PlayerState.dead)
		{
			positionList.Add(transform.position);
			rotationList.Add(transform.rotation);
			yield return new WaitForSeconds(.025f);
		}
	}
	
	/* BEGIN FUNCTIONS TO HANDLE STATE TRANSITIONS */
	
	//
	// Handle starting to spawn the player controller in
	// this will move the character down
	//
	// current goes to spawning
	// previous keeps track of the current
	//
	void BeginStateSpawning()
	{
		if(CurrentState!=PlayerState.spawning) //Don't move on to spawning again
		{
			PreviousState = CurrentState;	
			CurrentState =	PlayerState.spawning;
		}
	}
	
	void BeginStateMoving()
	{
		if(CurrentState!=PlayerState.moving) //Don't move on to moving again
		{
			PreviousState = CurrentState;
			CurrentState =	PlayerState.moving;
			
		}
	}
	
	void BeginStateDead()
	{
		if(CurrentState!=PlayerState.dead) //Don't move on to death again
		{
			PreviousState = CurrentState;
			CurrentState =	PlayerState.dead;
		}
	}
	
	//Handle the popping of a state
	void PopState()
	{
		switch(PreviousState)
		{
		case PlayerState.spawning:
			if(CurrentState != PlayerState.spawning)
			{
				BeginStateSpawning();
			}
			break;
		case PlayerState.moving:
			if(CurrentState!=PlayerState.moving)
			{
				BeginStateMoving();
			}
			break;
		case PlayerState.dead:
			if(CurrentState!=PlayerState.dead) //Don't move on to death again
			{
				BeginStateDead();
			}
			break;
		}
	}
	/* END STATE TRANSITIONS */
	
	//
	// Find input from the user
	//
	void CheckControls()
	{
		//Rotate if not already rotating
		if(Input.GetKey(KeyCode.Space)&&!bRotating) 
		{
			bRotating = true; //Stop controls while rotating
			// y may pass 360 (270 + 90). The quaternion wraps it to the same heading.
			desiredRotation.eulerAngles = transform.rotation.eulerAngles + new Vector3(0,90,0); //Rotate 90 degrees
			// bRotating is set first so holding Space doesn't start a second turn.
			StartCoroutine("BeginRotation");
		}
		
		//Open the wings while left shift is held, close them on release
		if(Input.GetKeyDown(KeyCode.LeftShift))
		{
			OpenPlayer();
		}
		if(Input.GetKeyUp(KeyCode.LeftShift))
		{
			ClosePlayer();
		}
	}
	
	void OpenPlayer()
	{
		wingR.animation["WingROpen"].speed = 4.0f;
		wingL.animation["WingLOpen"].speed = 4.0f;
		wingR.animation.Play("WingROpen");
		wingL.animation.Play("WingLOpen");
	}
	
	void ClosePlayer()
	{
		// Plays the open clip backward: time 1 jumps to its end, and speed -4 runs it to the
		// start.
		wingR.animation["WingROpen"].normalizedTime = 1;
		wingL.animation["WingLOpen"].normalizedTime = 1;
		wingR.animation["WingROpen"].speed = -4.0f;
		wingL.animation["WingLOpen"].speed = -4.0f;
		
		wingR.animation.Play("WingROpen");
		wingL.animation.Play("WingLOpen");
	}
	
	//
	// Rotate player by 90 degrees
	//
	// they won't reset the controls until after the player has turned
	//
	IEnumerator BeginRotation()
	{
		//rotate the player until the desiredRotation is met
		while(transform.rotation!=desiredRotation)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime*rotationRate);
		
			//If it's close to the rotation, set it and allow for rotation again
			if(Mathf.Abs(desiredRotation.eulerAngles.y-transform.rotation.eulerAngles.y) < 2.0f
				|| transform.rotation.eulerAngles.y > 358.0f){
				transform.rotation = desiredRotation;
				bRotating = false;
			}
			yield return null; //Wait a frame before doing anything else
		}
	}
	
	//
	// Called using collisions
	//
	void OnCollisionEnter(Collision collision)
	{
		
		// Matches the name Instantiate gives to a clone of the PastPlayer prefab.
		if((collision.gameObject.name == "PastPlayer(Clone)")&&CurrentState!=PlayerState.dead) //Colliding with a past player is NO GOOD
		{
			if(collision.gameObject.GetComponent<PastController>().CurrentState != PastController.PlayerState.dead) //You can't hit past players that are dead
			{
				if(GC != null)
				{
					GC.GetComponent<GameController>().Invoke("EndGame", 1.0f); //End the game and go to gameover
					// Destroying now stops further collisions during the one second before
					// EndGame.
					Destroy(this.gameObject); //Destroy the player to stop any colliding
				}
			}
		}
	}
	
	//
	// Called by triggers
	//
	void OnTriggerEnter(Collider other)
	{
		//Hit the objective!
		if((other.gameObject.name == "Point(Clone)")&&CurrentState!=PlayerState.dead)
		{
			if(GC != null)
			{
				Destroy(other.gameObject); //Destroy the objective
				// The round changes a second later. The score and the past player are taken now
				// from the recording so far.
				GC.GetComponent<GameController>().Invoke("RoundTransition", 1.0f); //Transition to the next round
				GC.GetComponent<GameController>().CompleteRound(); //Score the successful round
				
				//Pass on the start position, rotation and the recorded lists
				GC.GetComponent<GameController>().AddPastPlayer(startPosition, startRotation, positionList, rotationList); //Spawn in the new past player
				// Must follow AddPastPlayer. The lists are shared, and dead stops RecordPlayer
				// from adding more.
				BeginStateDead(); //End this player, to spawn a new one
			}
		}
	}
	
	//
	// Called once per frame, executes actions
	//
	void Update ()
	{
		switch(CurrentState)
		{
		case PlayerState.spawning:
			transform.position = Vector3.Lerp(transform.position, spawnOffsetDest, spawnMovementSpeed*Time.deltaTime);
			// Lerp never quite arrives, hence the 0.25 cutoff. At 60 fps, 4 units take about 80
			// frames, roughly 1.4 s.
			if(Vector3.Distance(transform.position, spawnOffsetDest) < .25f)
			{
				BeginStateMoving();
			}
			break;
		case PlayerState.moving:
			float translationV = Input.GetAxis("Vertical") * movementSpeed * Time.deltaTime;
    		float translationH = Input.GetAxis("Horizontal") * movementSpeed * Time.deltaTime;
			
			//Check for all controls and input from the user
			CheckControls();
			
			//Only allow movement along one axis at a time
			if(translationV !=0)
			{
				translationH = 0;
			}
			if(translationH != 0)
			{
				translationV = 0;
			}
			
			transform.Translate(translationH, 0, translationV);
			break;
		case PlayerState.dead: //Handle transitioning and fading the player
			wingL.gameObject.renderer.material.Lerp(wingL.gameObject.renderer.material, renderer.material, 3.0f * Time.deltaTime);
			wingR.gameObject.renderer.material.Lerp(wingR.gameObject.renderer.material, renderer.material, 3.0f * Time.deltaTime);
			// The player is removed only once the blend brings wing alpha under 0.1.
			if(wingL.gameObject.renderer.material.color.a < 0.1)
			{
				Destroy(this.gameObject); //Destroy the player once they've passed their point of use
			}
			break;
		
			
		}
	}
}

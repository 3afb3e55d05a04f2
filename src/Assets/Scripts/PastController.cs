using UnityEngine;
using System.Collections;

//Use lists
using System.Collections.Generic;

/// <summary>
/// Replays a recorded path one sample every 0.025 s while Update eases the body toward the current
/// sample.
/// </summary>
public class PastController : MonoBehaviour {
	//=============
	// PUBLIC
	public enum PlayerState
	{moving, dead};
	/// <summary>
	/// moving is the first enum member, so a new past player starts in moving.
	/// </summary>
	public PlayerState CurrentState;
	public PlayerState PreviousState;
	
	//=============
	// PRIVATE
	GameObject wingR;
	GameObject wingL;
	
	//Keep track of all the data
	
	Vector3 startPos = new Vector3(0,0,0);
	Quaternion startRot = Quaternion.identity;
	
	//Keep track of the recorded position
	List<Vector3> positionList = new List<Vector3>();
	//Keep track of the recorded rotations
	List<Quaternion> rotationList = new List<Quaternion>();
	
	//Keep track of the current position and rotation to be followed
	Vector3 CurrentPosition;
	Quaternion CurrentRotation;
	
	Color WingColor = new Color(0,0,0,0);
	
	int currentCount = 0;
	
	/// <summary>
	/// Prevents a second UseTracking coroutine from advancing currentCount in parallel. It is
	/// cleared in BeginStateDead.
	/// </summary>
	bool bRunning = false;
	/****************************************************
	//
	// Called when the item first spawns in and on reset
	//
	// Do not change initial rotation on global axises; will break wing animations
	// WIll need to rotate within the group, otherwise...
	****************************************************/
	void Start ()
	{
		startPos = transform.position;
		startRot = transform.rotation;
		// SetRecordedData runs right after Instantiate, before Start, so WingColor already holds
		// the assigned color here. The wing fields exist only after Start.
		wingR = transform.FindChild("Player_WingR").gameObject; //Find the right wing
		wingL = transform.FindChild("Player_WingL").gameObject; //Find the left wing
		wingR.renderer.material.SetColor("_Color", WingColor); //Set the wing color
		wingL.renderer.material.SetColor("_Color", WingColor); //Set the wing color
		
		//Begin following the track
		if(!bRunning)
		{
			StartCoroutine(UseTracking());
		}
	}
	
	//
	// Used only when we go back to the first round
	//
	public void ResetPastPlayer()
	{
		currentCount = 0;
		
		transform.position = startPos; //Set start pos
		transform.rotation = startRot; //ANd rotation
		
		// The dead state destroys the wing colliders, so a reset past player needs new ones to
		// collide again.
		if(wingL.collider == null) //Set the colliders if they're not there
		{
			wingL.AddComponent<BoxCollider>();
			wingR.AddComponent<BoxCollider>();
		}
		// Back in moving, Update stops destroying colliders and fading the wings.
		BeginStateMoving();
		wingR.renderer.material.SetColor("_Color", WingColor); //Set the wing color
		wingL.renderer.material.SetColor("_Color", WingColor); //Set the wing color
		
		//Begin following the track
		if(!bRunning)
		{
			StartCoroutine(UseTracking());
		}
	}
	
	//
	// Follow the recorded path
	//
	public void SetRecordedData(List<Vector3> pastPosition, List<Quaternion> pastRotation, Color pastColor)
	{
		positionList = pastPosition;
		rotationList = pastRotation;
		WingColor = pastColor;
	}
	
	IEnumerator UseTracking()
	{
		bRunning = true;
		// rotationList must be at least as long as positionList. The player records both together.
		while(currentCount < positionList.Count)
		{
			//Mimic the players past movements
			CurrentPosition = positionList[currentCount];
			CurrentRotation = rotationList[currentCount];
			currentCount++;
			// Must match RecordPlayer's 0.025 s, which is 40 samples a second, or the replay runs
			// at the wrong speed.
			yield return new WaitForSeconds(.025f); //This should match the rate of recording for the player controller
		}
		
		BeginStateDead(); //Stop tracking
	}
	
	/* BEGIN FUNCTIONS TO HANDLE STATE TRANSITIONS */
	
	//
	// Handle starting to move the past player along its track
	//
	// current goes to moving
	// previous keeps track of the current
	//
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
			bRunning = false;
			PreviousState = CurrentState;
			CurrentState =	PlayerState.dead;
		}
	}
	
	//Handle the popping of a state
	void PopState()
	{
		switch(PreviousState)
		{
		case PlayerState.moving:
			CurrentState = PlayerState.moving;
			break;
		case PlayerState.dead:
			CurrentState = PlayerState.dead;
			break;
		}
	}
	/* END STATE TRANSITIONS */
	
	//
	// Called once per frame, executes actions
	//
	void Update ()
	{
		switch(CurrentState)
		{
		case PlayerState.moving:
			//Mimic the players past movements
			transform.position = Vector3.Lerp(transform.position, CurrentPosition, 12 * Time.deltaTime);
			transform.rotation = Quaternion.Slerp(transform.rotation, CurrentRotation, 12 * Time.deltaTime);
			break;
		case PlayerState.dead:
			//Stop colliding with stuff since you're about to vanish
			Destroy(wingL.collider);
			Destroy(wingR.collider);
			
			//Fade out to nothingness
			wingL.gameObject.renderer.material.Lerp(wingL.gameObject.renderer.material, renderer.material, 3.0f * Time.deltaTime);
			wingR.gameObject.renderer.material.Lerp(wingR.gameObject.renderer.material, renderer.material, 3.0f * Time.deltaTime);
			break;
		}
	}
}

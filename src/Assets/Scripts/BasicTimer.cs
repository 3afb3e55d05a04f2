using UnityEngine;
using System.Collections;

public class BasicTimer : MonoBehaviour
{
	//=============
	// PRIVATE
	private string timerName; //The message to send when the timer expires
	private float timeRemaining; //How much time remaining until timer expires, in seconds. 
	private bool bTimerActive; //If the timer is active
		
	//
	// This method loops, countdowns, sending a message upon expiration
	//
	IEnumerator Countdown()
	{
		while(bTimerActive)
		{
			//Wait one second
			yield return new WaitForSeconds(1);
			
			// Counts down in whole seconds whatever the fractional start, so a time of 2.5 expires
			// on the third tick (2.5, 1.5, 0.5, then -0.5).
			timeRemaining -= 1;
			
			//Send the message upon expiration
			if(timeRemaining <= 0)
			{
				TimeExpired();
			}
		}
	}
	
	/***************************************************
	//
	// Create the timer when called, countdowns, sends a message upon expiration
	//
	// Countdown starts immediately.
	//
	// name - the name of the message to send upon expiration
	// time - how long to countdown, in seconds
	//
	***************************************************/
	public void CreateTimer(string name, float time)
	{
		timerName = name;
		timeRemaining = time;
		bTimerActive = true;
		StartCoroutine(Countdown());
	}
	
	/***************************************************
	//
	//	Adds more time (in seconds) to the timer
	//
	***************************************************/
	public void AddTime(float time)
	{
		timeRemaining += time;
	}
	
	/***************************************************
	//
	//	Subtracts an amount of time (in seconds) from the timer.
	//	
	//
	***************************************************/
	public void SubtractTime(float time)
	{
		timeRemaining -= time;
	}
	
	//
	// Called when the time expires
	// 
	// Calls whatever method was passed through CreateTimer
	//
	void TimeExpired()
	{
		// Clearing the flag ends the countdown loop after this pass, so the message is sent only
		// once.
		bTimerActive = false; //End the timer
		
		// Calls the method by name on the GameController of this same GameObject, a quarter second
		// later, so both components must share an object.
		gameObject.GetComponent<GameController>().Invoke(timerName, .25f); //Invoke the methods passed
	}
}

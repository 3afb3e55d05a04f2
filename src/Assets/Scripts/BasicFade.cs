using UnityEngine;
using System.Collections;

//
// The game's screen fade: an overlay over the whole screen that takes a colour at once or fades to it
//
public class BasicFade : MonoBehaviour
{
	//=============
	// PRIVATE
	private Texture2D overlayTexture; //The texture stretched over the screen
	private Color currentColor = new Color(0,0,0,0); //The overlay's present colour
	private Color startColor; //The colour the fade began at
	private Color targetColor; //The colour the fade moves to
	private float fadeDuration; //How long the fade takes, in seconds
	private float fadeTime; //How long the fade has run, in seconds
	
	//
	// Called when the object is created, makes the overlay's texture
	//
	void Awake()
	{
		overlayTexture = new Texture2D(1, 1);
	}
	
	//
	// Sets the overlay colour at once, ending any fade
	//
	public void SetScreenOverlayColor(Color color)
	{
		currentColor = color;
		fadeDuration = 0;
	}
	
	//
	// Moves the overlay from its present colour to the new one over the given time
	//
	public void StartFade(Color color, float time)
	{
		startColor = currentColor;
		targetColor = color;
		fadeDuration = time;
		fadeTime = 0;
	}
	
	//
	// Called once per frame, advances the fade
	//
	void Update()
	{
		if(fadeTime < fadeDuration)
		{
			fadeTime += Time.deltaTime;
			currentColor = Color.Lerp(startColor, targetColor, fadeTime / fadeDuration);
		}
	}
	
	//
	// Called every frame to draw the overlay over the screen
	//
	void OnGUI()
	{
		if(currentColor.a > 0)
		{
			GUI.color = currentColor;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlayTexture);
		}
	}
}

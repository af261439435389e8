/*
 * On any key, plays a button sound, starts a wall ad and loads the GamePlay scene half a second
 * later; Home or Escape quits.
 */
using UnityEngine;

public class ControlScene : MonoBehaviour {
	public AudioClip sfxButton;
	
	bool oneshotSfx = false;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp (KeyCode.Home)||Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}
		else if(Input.anyKeyDown && oneshotSfx == false)
		{		
			AudioSource.PlayClipAtPoint(sfxButton, Vector3.zero );
			Invoke ("LoadScene", 0.5f);
			// Latching the flag makes later key presses in this scene do nothing, so the sound,
			// scene load and ad start only once.
			oneshotSfx = true;
			
			AirScript.startAirSmartWallAd();
		}
	}
	
	void LoadScene()
	{
		Application.LoadLevel("GamePlay");
	}
}

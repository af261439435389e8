using UnityEngine;

public class AlphaText : MonoBehaviour {
	public float speedFade;
	float count;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// count advances speedFade radians per second.
		count += speedFade * Time.deltaTime;
		// Alpha follows sin(count) * 0.5, so it swings between -0.5 and 0.5.
		guiTexture.color = new Color(0.5f, 0.5f, 0.5f, (Mathf.Sin(count) * 0.5f));
	}
}

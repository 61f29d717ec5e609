using UnityEngine;

public class TimedGameObject : MonoBehaviour {

	public float duration; // The total time the game object should last, in seconds

	void Update () {
		// Counts in scaled time; a zero or negative duration destroys the object on its first
		// Update.
		duration -= Time.deltaTime;
		if(duration <= 0){
			Destroy(gameObject);
		}
	}

}

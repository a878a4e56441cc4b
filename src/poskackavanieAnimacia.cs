/*
 * Pulses the object in a 70-tick FixedUpdate cycle: it stretches tall, then wide, then returns to
 * its start scale, then rests.
 */
using UnityEngine;

public class poskackavanieAnimacia : MonoBehaviour {

	float timer = 0;
	Vector3 bg_scale;
	void Start () {	bg_scale = this.transform.localScale;	}
	
	void FixedUpdate () {
		timer++;
		if (timer > 70) {timer -= 70;}
		if (timer > 0 && timer < 10)
		{
			// Each tick moves one eighth of the way toward the target scale.
			this.transform.localScale = (this.transform.localScale*7f + new Vector3 (bg_scale.x*1.05f, bg_scale.y*1.25f, bg_scale.z*1.05f)) / 8f;
		} else if (timer > 10 && timer < 20)
		{
			this.transform.localScale = (this.transform.localScale*7f + new Vector3 (bg_scale.x*1.15f, bg_scale.y*1.05f, bg_scale.z*1.05f)) / 8f;
		} else if (timer > 20 && timer < 30)
		{
			this.transform.localScale = (this.transform.localScale*7f + new Vector3 (bg_scale.x, bg_scale.y, bg_scale.z)) / 8f;
		}
	}
}

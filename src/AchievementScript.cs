/*
 * Fades every child sprite and mesh of this object in, holds it, then fades it out and destroys
 * it, with all alphas driven by one counter.
 */
using UnityEngine;

public class AchievementScript : MonoBehaviour {

	public float number = 0;
	public bool state = false;
	public float time_perc  =1.0f;
	public Color pom;
	
	void Start () {
		setAllAlpha(gameObject.transform,number);
		
	}
	
	void FixedUpdate () {
		if (state == false) {
			
			if (number>1.0f*time_perc){
								// Jumping to twice the peak means the fade-out starts above 1,
								// where alpha shows as fully opaque. With time_perc 1, it rises
								// for about 50 steps and holds for about 34.
								number = 2.0f*time_perc;
								state = true;
						} 
			else{
				number += 0.02f;					}
			
				} 
		else {
			number -= 0.03f;
			if(number<=0){
				Destroy(gameObject);
				}
		}
		
	pom.a = Mathf.Max(Mathf.Min(1,number),0);
	
	setAllAlpha(gameObject.transform,number);
	}

	public void setAllAlpha(Transform obj,float alpha)
	{
		SpriteRenderer[] pomsprite = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer pomS in pomsprite)
		{
			pom = pomS.color;
			pom.a = alpha;
			pomS.color = pom;
		}
		MeshRenderer[] pommesh = obj.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer pomM in pommesh)
		{
			
			pom = pomM.material.color;
			pom.a = alpha;
			
			pomM.material.color = pom;
		}
	}
}

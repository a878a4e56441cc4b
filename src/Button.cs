using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A button of the game; every button keeps itself in one list, so all buttons of one name can be
/// shown or hidden together, hidden ones included.
/// </summary>
public class Button : MonoBehaviour {

	public static List<Button> zoznam_tlacidiel = new List<Button>();

	void Awake()
	{
		zoznam_tlacidiel.Add (this);
	}

	void OnDestroy()
	{
		zoznam_tlacidiel.Remove (this);
	}

	public static void setAllButtonsInMainHangarActive(string name, bool active)
	{
		for (int i = 0; i < zoznam_tlacidiel.Count; i++) {
			if (zoznam_tlacidiel [i].gameObject.name == name) {
				zoznam_tlacidiel [i].gameObject.SetActive (active);
			}
		}
	}
}

/*
 * Runs one card of a pair-matching game: its fruit sprite fades in after a frame delay, a click
 * whose ray hits the card's collider flips it, and each frame its Y rotation eases toward 0
 * (facing) or 180 degrees. The static CardsOpened list is shared by every card, so otoc_kartu and
 * Update together decide pairs. Cards with equal GameObject names count as a match and are faded
 * out, shrunk and destroyed; other pairs turn back in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardFacing : MonoBehaviour {

	public bool card_facing = true;
	public bool destroy = false;
	public bool created = false;
	public Color color;
	public Color color2;
	public int create_time = 0;
	public bool destroy_extra_size = true;
	public GameObject link_to_fruit;
	public GameObject link_to_card;
	public GameObject link_to_text;
	public bool use_text = false;
	public int create_time_max = 50;
	/// <summary>
	/// Holds at most two open cards; a third flip resets both to facing and clears the list
	/// first.
	/// </summary>
	public static List<GameObject> CardsOpened = new List<GameObject>();
	/// <summary>
	/// The fruit starts fully transparent, so it stays hidden until the reveal step in Update.
	/// </summary>
	void Start()
	{
		color = link_to_fruit.GetComponent<SpriteRenderer>().color;
		color.a = 0;
		create_time = 0;
		link_to_fruit.GetComponent<SpriteRenderer>().color = color;
	}
	public float ca = 1;
	void Update()
	{
		// Timings count frames, not seconds.
		create_time++;
		if (!created) {
			link_to_fruit.GetComponent<SpriteRenderer>().color = color;
			if (create_time > create_time_max) {
				created = true;
				card_facing = true;
			}
		} else if (create_time == create_time_max + 30){
			color.a = 1;
			link_to_fruit.GetComponent<SpriteRenderer>().color = color;
			if (use_text) {
				link_to_text.GetComponent<Renderer>().enabled = true;
			} else {
				link_to_text.GetComponent<Renderer>().enabled = false;
			}
		}


		if (created && !destroy && SystemZaznamenaniKliknutia.isCurrentClickClicked()) {
			
			
			Ray ray = Camera.main.ScreenPointToRay(SystemZaznamenaniKliknutia.zaznamenanyKlikNaNejakejPozicii());
			RaycastHit hit;

			Physics.Raycast(ray, out hit, 1000000);
			if (hit.collider != null) {
				if (hit.collider.gameObject == this.gameObject) {
					otoc_kartu ();
				}
			}
		}
		if (card_facing == true) {
			// Keeps 14/15 of the Y angle each frame, so it decays toward 0: 180, 168, 156.8 and so
			// on.
			this.gameObject.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y*14/15, transform.rotation.eulerAngles.z);
		} else {
			// Moves 1/15 of the way toward 180 each frame: 0, 12, 23.2 and so on, so crossing 178
			// takes many frames.
			this.gameObject.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, (transform.rotation.eulerAngles.y*14+180)/15, transform.rotation.eulerAngles.z);
		}

		if (destroy) {
			// From ca = 1, alpha falls below 0.01 after 67 frames, and the object is then
			// destroyed; the scale shrinks by 4% per frame meanwhile.
			ca -= 0.015f;
			color.a = ca;
			link_to_fruit.GetComponent<SpriteRenderer>().color = color;
			if (destroy_extra_size) {
				this.transform.localScale *= 0.96f;
			}
			if (ca < 0.01f) {
				Destroy(this.gameObject);
			}
		}
		// Every card runs this check, so a mismatched pair turns back only once both have rotated
		// past 178 degrees; the list is then emptied, so the next tap opens the card it hits.
		if (CardsOpened.Count == 2) {
			if (CardsOpened [0].name != CardsOpened [1].name) {
				if (CardsOpened [0].GetComponent<CardFacing> ().transform.rotation.eulerAngles.y > 178) {
					if (CardsOpened [1].GetComponent<CardFacing> ().transform.rotation.eulerAngles.y > 178) {
						for (int i = 0; i < CardsOpened.Count; i++) {
							CardsOpened [i].GetComponent<CardFacing> ().card_facing = true;	
						}
						CardsOpened.Clear ();
					}
				}
			}
		}

	}
	/// <summary>
	/// Flips this card and, when two cards are then open, either removes the matched pair or plays
	/// the fail sound.
	/// </summary>
	public void otoc_kartu()
	{
		if (destroy == false) {
			card_facing = !card_facing;
			// A third flip while two cards are still open turns both back before this card is
			// counted.
			if (CardsOpened.Count >= 2) {
				for (int i = 0; i < CardsOpened.Count; i++) {
					CardsOpened [i].GetComponent<CardFacing> ().card_facing = true;	
				}
				CardsOpened.Clear ();
			}
			if (card_facing == false) {
				CardsOpened.Add (this.gameObject);
			} else {
				CardsOpened.Remove (this.gameObject);
			}
			if (CardsOpened.Count == 2) {
				// Matching compares GameObject names, so both cards of a pair need the same name.
				if (CardsOpened [0].name == CardsOpened [1].name) {
					CardsOpened [0].GetComponent<CardFacing> ().destroy = true;
					CardsOpened [1].GetComponent<CardFacing> ().destroy = true;
					CardsOpened [0].GetComponent<BoxCollider> ().enabled = false;
					CardsOpened [1].GetComponent<BoxCollider> ().enabled = false;
					CardsOpened [0].GetComponent<CardFacing> ().link_to_text.GetComponent<Renderer> ().enabled = false;
					CardsOpened [1].GetComponent<CardFacing> ().link_to_text.GetComponent<Renderer> ().enabled = false;
					Game.zoznam_ovocia_aktualnej_hry_objekty.Remove (CardsOpened [0]);
					Game.zoznam_ovocia_aktualnej_hry_objekty.Remove (CardsOpened [1]);
					Vector3 name_pos_1 = CardsOpened[0].transform.position;
					Vector3 name_pos_2 = CardsOpened[1].transform.position;
					// Labels for cards beyond ±0.5 in x are moved 0.6 toward the centre.
					if (CardsOpened[0].transform.position.x > 0.5f) {
						 name_pos_1 += new Vector3(-0.6f, 0f, 0f);
					}
					if (CardsOpened[1].transform.position.x > 0.5f) {
						name_pos_2 += new Vector3(-0.6f, 0f, 0f);
					}
					if (CardsOpened[0].transform.position.x < -0.5f) {
						name_pos_1 += new Vector3(0.6f, 0f, 0f);
					}
					if (CardsOpened[1].transform.position.x < -0.5f) {
						name_pos_2 += new Vector3(0.6f, 0f, 0f);
					}
					// When both cards lie on the same row, one label is placed at x = 0 on that
					// row and the other is sent to 10000 on every axis.
					if (CardsOpened[0].transform.position.y == CardsOpened[1].transform.position.y) {
						name_pos_1 = new Vector3(0f, CardsOpened[1].transform.position.y, CardsOpened[1].transform.position.z);
						name_pos_2 = Vector3.one * 10000f;
						print(CardsOpened[0].transform.position.x + " " + CardsOpened[0].transform.position.y);
					}
					Camera.main.GetComponent<Game>().achievement_name(CardsOpened[0].name, name_pos_1);
					Camera.main.GetComponent<Game>().achievement_name(CardsOpened[1].name, name_pos_2);
					for (int i = 0; i < Game.zoznam_ovocia_aktualnej_hry.Count; i++) {
						if (Game.zoznam_ovocia_aktualnej_hry[i].name == CardsOpened [0].name) {
							Game.zoznam_ovocia_aktualnej_hry.RemoveAt (i);
							// Stepping i back after RemoveAt keeps the next entry from being
							// skipped, so every entry with either name is removed.
							i--;
						} else	if ( Game.zoznam_ovocia_aktualnej_hry[i].name == CardsOpened [1].name) {
							Game.zoznam_ovocia_aktualnej_hry.RemoveAt (i);
							i--;
						}
					}
					CardsOpened.Clear ();
					Camera.main.audio.PlayOneShot( Camera.main.GetComponent<Game>().policka_done );
				} else {
					Camera.main.audio.PlayOneShot( Camera.main.GetComponent<Game>().policka_failed );
				}
			}
		// Called on every flip of a card not being destroyed, including turning a card back.
		Camera.main.GetComponent<Game>().consumeEnergy();
		}
	}
}

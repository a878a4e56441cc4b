/*
 * Runs a card-matching round on a 3 by 4 board: it picks six unlocked fruit, doubles and shuffles
 * them, and builds a card object for each. Energy drops by half a unit per consumeEnergy call, and
 * running out with pairs left clears the board, shows the failed screen and restarts after a
 * delay. A round counts as won when the pair list is empty once the timer reaches zero; a new
 * fruit is then unlocked and a fresh board follows. Unlocked fruit and the energy ceiling persist
 * in PlayerPrefs by name and index, and LOAD runs before create_game so the unlocked list is
 * filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Game : MonoBehaviour {

	public GoogleAnalyticsV3 googleAnalytics;
	public GameObject achievement_name_prefab;
	public GameObject achievement_unlocked_fruit_prefab;
	public GameObject FX_game_failed;

	public AudioClip level_done;
	public AudioClip level_failed;
	
	public AudioClip policka_done;
	public AudioClip policka_failed;

	/// <summary>
	/// Fruit prefabs for the current board, one entry per card, so each fruit appears twice;
	/// static, so every Game instance shares it.
	/// </summary>
	public static List<GameObject> zoznam_ovocia_aktualnej_hry =  new List<GameObject>();	
	public GameObject pozadie;
	/// <summary>
	/// Card root objects in grid order; consumeEnergy and delete_previous_game walk it to flag
	/// every card for removal.
	/// </summary>
	public static List<GameObject> zoznam_ovocia_aktualnej_hry_objekty = new List<GameObject>();

	public GameObject fruit_text;

	public List<GameObject> zoznam_vsetkeho_ovocia = new List<GameObject>();
	public List<GameObject> zoznam_odomknuteho_ovocia_hraca = new List<GameObject>();
	public List<GameObject> zoznam_vsetkeho_defaultne_odomknuteho_ovocia = new List<GameObject>();

	public List<Texture> zoznam_vsetkych_pozadi = new List<Texture>();

	/// <summary>
	/// Counts down once per fixed step. The win check runs only at zero, and a win resets it to 500
	/// so one cleared board is not counted twice.
	/// </summary>
	private int timer = 400;
	public int ad_timer = 10000;

	public static int gameNumber = 0;	
	
	public static float energia = 0;	
	public static float energia_max = 20;
	public static int failing_saved_vitamines = 0;
	/// <summary>
	/// Realtime of the last optional ad; another is offered only after more than 120 seconds.
	/// </summary>
	public static float cas_poslednej_preskocitelnej_reklamy = 0;
	/// <summary>
	/// Name of the fruit just unlocked; create_game puts it on the next board as the first pair and
	/// then clears it.
	/// </summary>
	public string lastly_unlocked = "";

	public void consumeEnergy()
	{
		// With the stored ceiling at 20, forty calls drain a full bar.
		energia -= 0.5f;
		refresh_energy();
		// The Count check keeps an already cleared board from also counting as a failure.
		if (energia <= 0 && zoznam_ovocia_aktualnej_hry.Count > 0) {
					for (int c = 0; c < zoznam_ovocia_aktualnej_hry_objekty.Count; c++) {
						zoznam_ovocia_aktualnej_hry_objekty [c].GetComponent<CardFacing> ().card_facing = false;
						zoznam_ovocia_aktualnej_hry_objekty [c].GetComponent<CardFacing> ().destroy = true;
					}

					// zoznam_ovocia_aktualnej_hry keeps its pairs, so the cleared-board check in
					// FixedUpdate does not fire while the failed screen is waiting.
					CardFacing.CardsOpened = new List<GameObject>();
					zoznam_ovocia_aktualnej_hry_objekty = new List<GameObject>();
			Invoke("create_game_failed_screen", 1.0f);

		}
	}

	public void create_game_failed_screen()
	{
		Camera.main.audio.PlayOneShot (Camera.main.GetComponent<Game> ().level_failed);
		Instantiate(FX_game_failed,Vector3.zero + new Vector3(0,1.3f,0) ,new Quaternion());
		// When the ad plugin reports no video, the watch-ad buttons are switched off.
		if (!VungleAndroid.isVideoAvailable ()) {
			Button.setAllButtonsInMainHangarActive("WATCH_ADD_SADA",false);
		}
		if(failing_saved_vitamines<5){
			failing_saved_vitamines++;

		}
		GameObject.Find("TEXT_VITAMINS_FOR_ADD").GetComponent<TextMesh>().text = ""+failing_saved_vitamines;
		// The next board follows three seconds after the failed screen, four seconds after energy
		// ran out.
		Invoke("create_game",3.0f);
		// An optional ad plays only when over 120 seconds have passed since the last one, and then
		// on a one-in-two draw.
		if (Time.realtimeSinceStartup - cas_poslednej_preskocitelnej_reklamy > 120 && Random.Range (0.0f, 100.0f) < 50) {
						cas_poslednej_preskocitelnej_reklamy = Time.realtimeSinceStartup;
						VungleAndroid.playIncentivizedAd ("");
				}
	}

	public void refresh_energy()
	{
		// Fills the top bar by the energy share, clamped to 0..1; 7 of 20 gives an X scale of
		// 0.35.
		float perc = (energia / (energia_max));
		float x = Mathf.Max(Mathf.Min(1.0f,perc),0);
		GameObject.Find ("progress_fill_top").transform.localScale = new Vector3 (x,GameObject.Find ("progress_fill_top").transform.localScale.y,GameObject.Find ("progress_fill_top").transform.localScale.z);
	}

	void Start () {
		Application.targetFrameRate = 50;
		LOAD ();

		Invoke("create_game",2.0f);

		Button.setAllButtonsInMainHangarActive("button_nox",false);
		Button.setAllButtonsInMainHangarActive("button_music_mute",false);
		Button.setAllButtonsInMainHangarActive("button_fb",false);

	}
	void Awake()
	{
		// Initialises the ad plugin with one of two app identifiers, the first about two times in
		// three.
		if (Random.Range (0.0f, 100.0f) < 66.0f) {
						VungleAndroid.init ("YOUR_VUNGLE_APP_ID_1");
				} else {
						VungleAndroid.init ("YOUR_VUNGLE_APP_ID_2");
				}
	}

	void FixedUpdate () {
		refresh_energy ();
		if (ad_timer > 0) {
			ad_timer--;		
				}
		if (timer > 0) {
			timer--;		
		}

		if(timer == 0 && Game.zoznam_ovocia_aktualnej_hry.Count==0)
		{
			timer = 500;

			//obnovenie zivota - energie za vyplnenie klasickeho semicka

			PlayerPrefs.SetFloat ("totalna_energia", Mathf.Max(13.0f,PlayerPrefs.GetFloat ("totalna_energia")) - 0.5f);
			// Each win lowers the stored ceiling: 20 becomes 19.5, then 19, down to 12.5, where
			// max(13, 12.5) - 0.5 keeps it at 12.5.
			Game.energia_max = PlayerPrefs.GetFloat ("totalna_energia");
					// The unlock runs at 1.5 s, before create_game at 4 s, so lastly_unlocked is
					// set when the next board is built.
					Invoke ("unlock_fruit", 1.5f);
			Invoke("create_game",4.0f);
			Game.energia = Game.energia_max; 
			Camera.main.audio.PlayOneShot(Camera.main.GetComponent<Game>().level_done);
			

		}
		GameObject.Find ("text_fruit_energy").GetComponent<TextMesh> ().text = "Fruit "+zoznam_odomknuteho_ovocia_hraca.Count+"/"+zoznam_vsetkeho_ovocia.Count;
		// Energy is shown doubled and rounded up, so each consumeEnergy step counts as one
		// vitamin.
		GameObject.Find ("text_fruit_energy2").GetComponent<TextMesh> ().text ="Vitamins "+Mathf.Ceil(energia*2)+"/"+Mathf.Ceil(energia_max*2);
	}


	public void swap(int id1, int id2)
	{

		GameObject pomG = zoznam_ovocia_aktualnej_hry [id1];
		zoznam_ovocia_aktualnej_hry [id1] = zoznam_ovocia_aktualnej_hry[id2];
		zoznam_ovocia_aktualnej_hry [id2] = pomG; 

	}

	public void create_game()
	{
		energia_max = PlayerPrefs.GetFloat ("totalna_energia");
		Game.energia = Game.energia_max;
		refresh_energy ();

		// Cycles 1, 2, 3, 0 starting from the first board, so every fourth board uses the text
		// variant set up below.
		gameNumber = (gameNumber+1) % 4;
		int pozadieCislo = Random.Range(0,zoznam_vsetkych_pozadi.Count);

		int velkost_x = 3;
		int velkost_y = 4;
		
		CardFacing.CardsOpened = new List<GameObject>();
		
		zoznam_ovocia_aktualnej_hry = new List<GameObject>();
		// Picks six distinct fruit. A duplicate draw undoes the step with i--, so the loop ends
		// only once six different fruit have been found.
		for (int i = 0; i < velkost_x*velkost_y/2; i++) {
			// The first slot goes to the fruit unlocked last, found by name in the full list.
			if(i==0&&lastly_unlocked!="")
			{
				for(int lu=0;lu<zoznam_vsetkeho_ovocia.Count;lu++)
				{
					if(zoznam_vsetkeho_ovocia[lu].name == lastly_unlocked)
					{
						zoznam_ovocia_aktualnej_hry.Add(zoznam_vsetkeho_ovocia[lu]);
						lastly_unlocked ="";
					}
				}
			}
			else
			{
			GameObject pomGo = zoznam_odomknuteho_ovocia_hraca[Random.Range(0,zoznam_odomknuteho_ovocia_hraca.Count)];
			if (!zoznam_ovocia_aktualnej_hry.Contains (pomGo))
		   {
			zoznam_ovocia_aktualnej_hry.Add(pomGo);
			}
			else
			{
				i--;
					}
			}
		}

		// Appending the first six again makes every fruit appear exactly twice.
		for (int j = 0; j < velkost_x*velkost_y/2; j++) {
			zoznam_ovocia_aktualnej_hry.Add (zoznam_ovocia_aktualnej_hry [j]);		
		}
		
		//random shuffle
		for (int i = 0; i < zoznam_ovocia_aktualnej_hry.Count; i++) { 
			// Fisher-Yates shuffle: integer Random.Range excludes the upper bound, so each
			// position draws from itself to the end.
			swap(i,Random.Range(i, zoznam_ovocia_aktualnej_hry.Count));
			
		}

		//vytvorenie objketov kariet
		zoznam_ovocia_aktualnej_hry_objekty = new List<GameObject>();
		for (int x = 0; x < velkost_x; x++) {
			for (int y = 0; y < velkost_y; y++) {
				// The card index is column-major, x*4+y, and always below 12 on this grid.
				if(x*velkost_y+y < velkost_x*velkost_y/2*2)
				{
				// Columns land at x -1.83, -0.04 and 1.75, and rows at y 3.77, 2.40, 1.03 and
				// -0.34, at depth 10.
				Vector3 pomV = new Vector3((x*179 - 183)/100.0f,((-y+1)*137 + 240)/100.0f,10);
				GameObject pomG = new GameObject();
				
					zoznam_ovocia_aktualnej_hry_objekty.Add(pomG);
				
				pomG.name = zoznam_ovocia_aktualnej_hry[x*velkost_y+y].name;
				pomG.AddComponent<CardFacing>();
				pomG.AddComponent<BoxCollider>();
				pomG.GetComponent<BoxCollider>().size = new Vector3(2.1f,1.64f,0.3f);
				pomG.transform.position = pomV;
				
				////////////
				GameObject pomFruit = (GameObject)Instantiate(zoznam_ovocia_aktualnej_hry[x*velkost_y+y]);
				pomFruit.transform.parent = pomG.transform;
				pomFruit.transform.localPosition = Vector3.zero;

				//////////FRUIT TEXT		
				GameObject pomNazov = (GameObject)Instantiate (fruit_text);
				pomNazov.transform.parent = pomG.transform;
				pomNazov.transform.localPosition = Vector3.zero;
				pomNazov.GetComponent<TextMesh> ().text = pomG.name;
	
				///////
				
				GameObject pomCard = (GameObject)Instantiate(pozadie);


				pomCard.GetComponent<MeshRenderer> ().material.mainTexture = zoznam_vsetkych_pozadi [pozadieCislo];
				
				pomCard.transform.parent = pomG.transform;
				// Offset 0.01 on Z from the fruit and text so the back does not share their plane.
				pomCard.transform.localPosition = Vector3.zero + new Vector3(0,0,-0.01f);
				
				pomG.GetComponent<CardFacing>().link_to_fruit = pomFruit;
				pomG.GetComponent<CardFacing>().link_to_card = pomCard;
				pomG.GetComponent<CardFacing>().link_to_text = pomNazov;
				// Turned 180 degrees so the card starts face up.
				pomG.transform.Rotate(new Vector3(0,180,0));
				// Staggers each card's timer by 10 per grid index, so card 11 gets 110 more than
				// card 0.
				pomG.GetComponent<CardFacing>().create_time_max += (x*velkost_y+y)*10;
				pomG.GetComponent<CardFacing>().card_facing = false;
				pomG.transform.localScale *=0.8f;
				

					// True only for the second card of a pair, since the first card finds no other
					// card with its name among those built so far.
					bool pom = false;
				for(int i=0;i<zoznam_ovocia_aktualnej_hry_objekty.Count;i++)
				{
					if(zoznam_ovocia_aktualnej_hry_objekty[i].name == pomG.name&&zoznam_ovocia_aktualnej_hry_objekty[i]!=pomG)
					{
						pom = true;
						break;
					}
				
				
				
				}
				
				// Names are hidden by default. On every fourth board, the second card of each pair
				// swaps its sprite for the name, so pairs match picture to word.
				pomNazov.GetComponent<Renderer>().enabled = false;
					
					pomG.GetComponent<CardFacing>().use_text = false;
				if(gameNumber==0)
				{
					if(pom==true)
					{
						pomFruit.GetComponent<SpriteRenderer>().enabled = false;
						pomG.GetComponent<CardFacing>().use_text = true;
					}
				}
					
				}
				
			}
		}
		
	}
	
	
	public void achievement_name(string name, Vector3 pos)
	{
		// Placed 4.65 units below the given point.
		GameObject pom = (GameObject)Instantiate (achievement_name_prefab,pos-new Vector3 (0, 4.65f, 0),new Quaternion());
		pom.GetComponentInChildren<TextMesh> ().text = name;		
	}
	
	
	
	public void delete_previous_game()
	{
		for (int i =0; i < zoznam_ovocia_aktualnej_hry_objekty.Count; i++) {
			
			zoznam_ovocia_aktualnej_hry_objekty[i].GetComponent<CardFacing>().destroy = true;
			zoznam_ovocia_aktualnej_hry_objekty[i].GetComponent<CardFacing>().card_facing = false;
			zoznam_ovocia_aktualnej_hry_objekty[i].GetComponent<CardFacing>().destroy_extra_size = false;
		}
	}
	
	
	public void LOAD(){
		//ak ide prvykrat na zaklade playerprefs a inych prefs pri prvom spusteni vyplni sa defaultne ovocie a defaultne energia
		if (PlayerPrefs.GetInt ("odhalene_ovocie_velkost_pola") <= 0) {
			// GetInt returns 0 for a missing key, so this seeds the default fruit and a ceiling of
			// 20 only on the first run.
			PlayerPrefs.SetInt ("odhalene_ovocie_velkost_pola", zoznam_vsetkeho_defaultne_odomknuteho_ovocia.Count);
			for (int i=0; i<zoznam_vsetkeho_defaultne_odomknuteho_ovocia.Count; i++) {
				PlayerPrefs.SetString ("unlocked_fruit_" + i, zoznam_vsetkeho_defaultne_odomknuteho_ovocia [i].name);
			}
			PlayerPrefs.SetFloat ("totalna_energia",20.0f);
		} 

		LOAD2 ();
	}
	
	public void LOAD2()
	{
		// Rebuilds the unlocked list from stored names in index order. A stored name with no match
		// in the full list is skipped, and a match ends the inner search.
		zoznam_odomknuteho_ovocia_hraca = new List<GameObject> ();
				int velkostPolaOvocia = PlayerPrefs.GetInt("odhalene_ovocie_velkost_pola");
				for(int i =0;i<velkostPolaOvocia;i++)
				{
					string ovocie = PlayerPrefs.GetString ("unlocked_fruit_" + i);
					for(int j=0;j<zoznam_vsetkeho_ovocia.Count;j++)
					{
				    if(ovocie == zoznam_vsetkeho_ovocia[j].name)
					{
						zoznam_odomknuteho_ovocia_hraca.Add (zoznam_vsetkeho_ovocia[j]);
						break;
					}
				}
			}
		
	}
	
	public void unlock_fruit()
	{
		// Up to 10001 random draws look for a fruit the player lacks; if every draw hits an owned
		// fruit, it logs a message and gives up.
		for(int i=0; i<=10000;i++)
		{
		int random = Random.Range(0,zoznam_vsetkeho_ovocia.Count);

		if(!zoznam_odomknuteho_ovocia_hraca.Contains(zoznam_vsetkeho_ovocia[random]))
				{

						zoznam_odomknuteho_ovocia_hraca.Add (zoznam_vsetkeho_ovocia [random]);
						GameObject pom = (GameObject)Instantiate (achievement_unlocked_fruit_prefab, Vector3.zero + new Vector3 (0, 1.3f, 0), new Quaternion());
						pom.GetComponentInChildren<TextMesh> ().text = zoznam_vsetkeho_ovocia [random].name;
						GameObject pomFruit = (GameObject)Instantiate (zoznam_vsetkeho_ovocia [random]);
						pomFruit.transform.parent = pom.transform;
						pomFruit.transform.localPosition = Vector3.zero + new Vector3 (0, -0.15f, -2);

						PlayerPrefs.SetInt ("odhalene_ovocie_velkost_pola", zoznam_odomknuteho_ovocia_hraca.Count+1);
						PlayerPrefs.SetString ("unlocked_fruit_" + zoznam_odomknuteho_ovocia_hraca.Count, zoznam_vsetkeho_ovocia [random].name);
					lastly_unlocked = zoznam_vsetkeho_ovocia[random].name;
					// LOAD rebuilds the unlocked list from what was just stored.
					LOAD ();	
						break;
						
					
				}
				if(i==10000)
				{
					print("nenasiel som ovocie ktore hrac este nema");
					break;
					}
		}
		// Runs after the loop whether or not a fruit was unlocked, and reports progress whenever
		// the count is a multiple of five.
		if (zoznam_odomknuteho_ovocia_hraca.Count % 5 == 0) {
				googleAnalytics.LogEvent("EF","PROGRESS","Odomknute ovocie "+zoznam_odomknuteho_ovocia_hraca.Count,zoznam_odomknuteho_ovocia_hraca.Count);
				}
	}

}

// The engine's part: lays out the scene that the game's scripts look up, with blank art, and runs frames fed by
// lines typed on standard input: "tap X Y" (a tap at that screen pixel, then one frame), "wait S" (S seconds of
// frames), "show" (every active object). The first frame runs at launch; end of input ends it.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example {
	public static readonly string[] Fruit = { "apple", "banana", "cherry", "grape", "lemon", "orange", "pear", "plum", "kiwi", "mango" };

	/// The scene, on an empty engine with PlayerPrefs kept in prefsFile; the first six fruit are unlocked by default.
	public static Game Build (string prefsFile)
	{
		Engine.Reset (prefsFile);
		GameObject holder = new GameObject ("prefabs");
		holder.SetActive (false);
		GameObject camera = new GameObject ("Main Camera");
		camera.transform.position = new Vector3 (-3, -2, 0);
		camera.AddComponent<Camera> ();
		camera.AddComponent<AudioSource> ();
		Game game = camera.AddComponent<Game> ();
		game.googleAnalytics = new GameObject ("analytics").AddComponent<GoogleAnalyticsV3> ();
		new GameObject ("progress_fill_top");
		Text (new GameObject ("text_fruit_energy"));
		Text (new GameObject ("text_fruit_energy2"));
		foreach (string name in new[] { "button_nox", "button_music_mute", "button_fb" }) {
			new GameObject (name).AddComponent<Button> ();
		}
		for (int i = 0; i < Fruit.Length; i++) {
			GameObject fruit = Prefab (Fruit [i], holder);
			fruit.AddComponent<SpriteRenderer> ();
			game.zoznam_vsetkeho_ovocia.Add (fruit);
			if (i < 6) {
				game.zoznam_vsetkeho_defaultne_odomknuteho_ovocia.Add (fruit);
			}
		}
		game.zoznam_vsetkych_pozadi.Add (new Texture { name = "back_1" });
		game.zoznam_vsetkych_pozadi.Add (new Texture { name = "back_2" });
		game.level_done = new AudioClip { name = "level_done" };
		game.level_failed = new AudioClip { name = "level_failed" };
		game.policka_done = new AudioClip { name = "policka_done" };
		game.policka_failed = new AudioClip { name = "policka_failed" };
		game.fruit_text = Text (Prefab ("fruit_text", holder));
		game.pozadie = Prefab ("pozadie", holder);
		game.pozadie.AddComponent<MeshRenderer> ();

		game.achievement_name_prefab = Prefab ("achievement_name", holder);
		game.achievement_name_prefab.AddComponent<AchievementScript> ();
		Text (Prefab ("text", game.achievement_name_prefab));

		game.achievement_unlocked_fruit_prefab = Prefab ("achievement_unlocked_fruit", holder);
		game.achievement_unlocked_fruit_prefab.AddComponent<AchievementScript> ();
		game.achievement_unlocked_fruit_prefab.AddComponent<poskackavanieAnimacia> ();
		Text (Prefab ("text", game.achievement_unlocked_fruit_prefab));
		Prefab ("rays", game.achievement_unlocked_fruit_prefab).AddComponent<ConstantRandomRotation> ().rot = 2;

		game.FX_game_failed = Prefab ("FX_game_failed", holder);
		game.FX_game_failed.AddComponent<AchievementScript> ();
		Text (Prefab ("TEXT_VITAMINS_FOR_ADD", game.FX_game_failed));
		Prefab ("WATCH_ADD_SADA", game.FX_game_failed).AddComponent<Button> ();
		return game;
	}

	static GameObject Prefab (string name, GameObject parent)
	{
		GameObject g = new GameObject (name);
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject Text (GameObject g)
	{
		g.AddComponent<TextMesh> ();
		g.AddComponent<MeshRenderer> ();
		return g;
	}

	/// The screen pixel where a tap hits the object.
	public static Vector3 ScreenPoint (GameObject g) => (g.transform.position - Camera.main.transform.position) * 100;

	static void Show (GameObject g, string indent)
	{
		if (!g.activeSelf) {
			return;
		}
		string line = indent + g.name;
		if (g.transform.parent == null) {
			Vector3 p = ScreenPoint (g), s = g.transform.localScale;
			line += $" at {p.x:0} {p.y:0} angle {g.transform.rotation.eulerAngles.y:0.0} scale {s.x:0.00} {s.y:0.00}";
		}
		if (g.GetComponent<TextMesh> () != null && g.GetComponent<Renderer> ().enabled) {
			line += " \"" + g.GetComponent<TextMesh> ().text + "\"";
		}
		Console.WriteLine (line);
		g.transform.children.ForEach (c => Show (c, indent + "  "));
	}

	static void Main ()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Build ("PlayerPrefs.txt");
		Engine.Frame ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 3 && w [0] == "tap") {
				Engine.Tap (float.Parse (w [1]), float.Parse (w [2]));
			} else if (w.Length == 2 && w [0] == "wait") {
				Engine.Run (float.Parse (w [1]));
			} else if (w.Length == 1 && w [0] == "show") {
				Engine.roots.ToList ().ForEach (g => Show (g, ""));
			} else if (w.Length > 0) {
				Console.WriteLine ("lines: tap X Y | wait S | show");
			}
		}
	}
}

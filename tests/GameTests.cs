using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// Each test launches the game as example/ does, on a fresh scene with a prefs file of its own. The engine
/// stand-in is static, so the tests stay in this one class, which runs them one at a time.
public class GameTests {
	readonly StringWriter output = new StringWriter ();
	/// <summary>
	/// A new random file for each test instance, and xUnit makes one instance per test, so stored
	/// fruit and energy never carry over between tests.
	/// </summary>
	readonly string prefs = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".txt");
	static readonly string[] defaults = Example.Fruit.Take (6).ToArray ();

	/// A new launch: the scene, and the statics that a new process would start from.
	Game Launch ()
	{
		Console.SetOut (output);
		// Build resets only the engine and PlayerPrefs, so the Game statics that a new process
		// would start at zero are zeroed here.
		Game.gameNumber = 0;
		Game.failing_saved_vitamines = 0;
		Game.cas_poslednej_preskocitelnej_reklamy = 0;
		return Example.Build (prefs);
	}

	/// Launched, with the first board dealt and every card turned to its back.
	Game Dealt ()
	{
		Game game = Launch ();
		Engine.Run (8);
		return game;
	}

	/// <summary>
	/// Cards are root objects with a CardFacing, so a card that leaves the scene drops out of this
	/// list.
	/// </summary>
	static List<GameObject> Cards => Engine.roots.Where (g => g.GetComponent<CardFacing> () != null).ToList ();
	static List<List<GameObject>> Pairs => Game.zoznam_ovocia_aktualnej_hry_objekty.GroupBy (c => c.name).Select (p => p.ToList ()).ToList ();
	static float Angle (GameObject g) => g.transform.rotation.eulerAngles.y;
	static string Text (string name) => GameObject.Find (name).GetComponent<TextMesh> ().text;
	bool Played (string clip) => output.ToString ().Contains ("sound " + clip);

	static void Tap (GameObject card)
	{
		// Worked trace: with the camera at (-3, -2), a card at world (0, 0) gives pixel (300,
		// 200), and ScreenPointToRay turns that back into a ray starting at (0, 0).
		Vector3 p = Example.ScreenPoint (card);
		Engine.Tap (p.x, p.y);
	}

	static void ClearBoard () => Pairs.ForEach (p => p.ForEach (Tap));

	[Fact]
	public void StartStoresFirstRunHidesButtonsAndDealsTwoSecondsLater ()
	{
		Game game = Launch ();
		Engine.Frame ();
		Assert.Matches ("ads: init YOUR_VUNGLE_APP_ID_[12]", output.ToString ());
		Assert.Equal (50, Application.targetFrameRate);
		Assert.Contains ("totalna_energia=20", File.ReadAllLines (prefs));
		Assert.Contains ("unlocked_fruit_5=" + defaults [5], File.ReadAllLines (prefs));
		Assert.Equal (defaults, game.zoznam_odomknuteho_ovocia_hraca.Select (f => f.name));
		Assert.Null (GameObject.Find ("button_nox"));
		Assert.Null (GameObject.Find ("button_music_mute"));
		Assert.Null (GameObject.Find ("button_fb"));
		// One launch frame plus 95 reaches 1.92 s, when there are no cards yet; 5 more frames
		// reach 2.02 s, when all 12 must be there.
		Engine.Run (1.9f);
		Assert.Empty (Cards);
		Engine.Run (0.1f);
		Assert.Equal (12, Cards.Count);
	}

	[Fact]
	public void BoardHoldsSixUnlockedPairsInAGridWithOneBack ()
	{
		Dealt ();
		List<GameObject> cards = Cards;
		Assert.Equal (6, cards.GroupBy (c => c.name).Count (p => p.Count () == 2 && defaults.Contains (p.Key)));
		// Three distinct x values and four distinct y values over 12 cards make the 3 by 4 grid.
		Assert.Equal (3, cards.Select (c => c.transform.position.x).Distinct ().Count ());
		Assert.Equal (4, cards.Select (c => c.transform.position.y).Distinct ().Count ());
		Assert.Single (cards.Select (c => c.GetComponent<CardFacing> ().link_to_card.GetComponent<MeshRenderer> ().material.mainTexture).Distinct ());
		Assert.All (cards, c => Assert.True (Angle (c) < 1));
		Assert.All (cards, c => Assert.Equal (1, c.GetComponent<CardFacing> ().link_to_fruit.GetComponent<SpriteRenderer> ().color.a));
	}

	[Fact]
	public void EveryFourthBoardShowsTheNameOnTheSecondCardOfEachPair ()
	{
		Launch ();
		Game.gameNumber = 3;
		Engine.Run (8);
		foreach (List<GameObject> pair in Pairs) {
			CardFacing named = pair [1].GetComponent<CardFacing> ();
			Assert.False (pair [0].GetComponent<CardFacing> ().use_text);
			Assert.True (named.use_text);
			Assert.False (named.link_to_fruit.GetComponent<SpriteRenderer> ().enabled);
			Assert.True (named.link_to_text.GetComponent<Renderer> ().enabled);
		}
	}

	[Fact]
	public void TapTurnsTheCardOverAndEveryFlipCostsHalfAVitamin ()
	{
		Dealt ();
		GameObject card = Cards [0];
		// Pixel (0, 0) maps to the camera's own position, (-3, -2), where no card is expected, so
		// energy stays at 20 and every angle stays under 1.
		Engine.Tap (0, 0);
		Engine.Run (1);
		Assert.Equal (20, Game.energia);
		Assert.All (Cards, c => Assert.True (Angle (c) < 1));
		Tap (card);
		Assert.Equal (19.5f, Game.energia);
		Engine.Run (0.2f);
		// After 0.2 s the card is mid-turn; 2 s more let it finish past 179 degrees.
		Assert.InRange (Angle (card), 90, 178);
		Engine.Run (2);
		Assert.True (Angle (card) > 179);
		Tap (card);
		Engine.Run (2);
		Assert.Equal (19, Game.energia);
		Assert.True (Angle (card) < 1);
	}

	[Fact]
	public void PairVanishesWithLabelsMismatchTurnsBackThirdFlipClosesTheOpenPair ()
	{
		Dealt ();
		List<List<GameObject>> pairs = Pairs;
		List<GameObject> pair = pairs [0];
		pair.ForEach (Tap);
		Assert.True (Played ("policka_done"));
		Assert.DoesNotContain (pair [0], Game.zoznam_ovocia_aktualnej_hry_objekty);
		Assert.DoesNotContain (Game.zoznam_ovocia_aktualnej_hry, f => f.name == pair [0].name);
		Assert.Equal (2, Engine.roots.Count (g => g.name == "achievement_name" && g.GetComponentInChildren<TextMesh> ().text == pair [0].name));
		Engine.Run (0.5f);
		Assert.All (pair, c => Assert.True (c.transform.localScale.x < 0.4f));
		Assert.All (pair, c => Assert.InRange (c.GetComponent<CardFacing> ().link_to_fruit.GetComponent<SpriteRenderer> ().color.a, 0.01f, 0.9f));
		Engine.Run (1);
		Assert.Empty (Cards.Intersect (pair));

		// These are the first cards of four different pairs, so any two of them mismatch.
		GameObject a = pairs [1] [0], b = pairs [2] [0], c = pairs [3] [0], d = pairs [4] [0];
		Tap (a);
		Tap (b);
		Assert.True (Played ("policka_failed"));
		Engine.Run (3);
		Assert.True (Angle (a) < 1 && Angle (b) < 1);
		// Tapping a clears its card_facing; after c and d are tapped, a and c must have it set
		// again, with only d left in CardsOpened.
		Tap (a);
		Assert.False (a.GetComponent<CardFacing> ().card_facing);
		Tap (c);
		Tap (d);
		Assert.True (a.GetComponent<CardFacing> ().card_facing && c.GetComponent<CardFacing> ().card_facing);
		Assert.Equal (new[] { d }, CardFacing.CardsOpened);
	}

	[Fact]
	public void HudShowsFruitVitaminsAndTheBar ()
	{
		Dealt ();
		Assert.Equal ("Fruit 6/10", Text ("text_fruit_energy"));
		Assert.Equal ("Vitamins 40/40", Text ("text_fruit_energy2"));
		Tap (Cards [0]);
		Engine.Frame ();
		Assert.Equal ("Vitamins 39/40", Text ("text_fruit_energy2"));
		// Worked number: 39 of 40 vitamins scales the bar to 39 / 40 = 0.975.
		Assert.Equal (0.975f, GameObject.Find ("progress_fill_top").transform.localScale.x, 4);
	}

	[Fact]
	public void OutOfVitaminsFailsTheBoardAndDealsANewOne ()
	{
		Dealt ();
		List<GameObject> cards = Cards;
		// Forty taps on one card are forty flips at half a vitamin each, exactly the 20 the board
		// starts with.
		for (int i = 0; i < 40; i++) {
			Tap (cards [0]);
		}
		// 0.5 s after the last tap the cards are turned and shrinking, but the failure sound has
		// not played yet; 0.6 s later it has.
		Engine.Run (0.5f);
		Assert.All (cards, c => Assert.True (Angle (c) > 90 && c.transform.localScale.x < 0.8f));
		Assert.False (Played ("level_failed"));
		Engine.Run (0.6f);
		Assert.True (Played ("level_failed"));
		Assert.NotNull (GameObject.Find ("FX_game_failed"));
		Assert.Null (GameObject.Find ("WATCH_ADD_SADA"));
		Assert.Equal ("1", Text ("TEXT_VITAMINS_FOR_ADD"));
		Assert.DoesNotContain ("incentivized", output.ToString ());
		Engine.Run (3);
		Assert.Empty (cards.Intersect (Cards));
		Assert.Equal (12, Cards.Count);
		Assert.Equal (20, Game.energia);
	}

	[Fact]
	public void LastPairWithoutEnergyClearsTheBoardAndTheShownCountStopsAtFive ()
	{
		Game game = Dealt ();
		List<List<GameObject>> pairs = Pairs;
		pairs.Take (5).ToList ().ForEach (p => p.ForEach (Tap));
		// With 1 energy left, the last pair's two flips of 0.5 reach exactly zero, and the board
		// must still count as cleared, not failed.
		Game.energia = 1;
		pairs [5].ForEach (Tap);
		Engine.Run (1.2f);
		Assert.False (Played ("level_failed"));
		Assert.True (Played ("level_done"));

		Game.failing_saved_vitamines = 5;
		game.create_game_failed_screen ();
		Assert.Equal ("5", Text ("TEXT_VITAMINS_FOR_ADD"));
	}

	[Fact]
	public void ClearedBoardLowersTotalEnergyAndUnlocksAFruitThatLeadsTheNextBoard ()
	{
		Game game = Dealt ();
		ClearBoard ();
		Engine.Frame ();
		Assert.True (Played ("level_done"));
		// One cleared board lowers the stored total from 20 to 19.5, which the next board shows as
		// 39/39 vitamins.
		Assert.Equal (19.5f, PlayerPrefs.GetFloat ("totalna_energia"));
		Engine.Run (1.5f);
		string fruit = game.lastly_unlocked;
		Assert.DoesNotContain (fruit, defaults);
		Assert.Equal (7, game.zoznam_odomknuteho_ovocia_hraca.Count);
		Assert.Equal (fruit, GameObject.Find ("achievement_unlocked_fruit").GetComponentInChildren<TextMesh> ().text);
		Assert.Contains ("unlocked_fruit_7=" + fruit, File.ReadAllLines (prefs));
		Assert.DoesNotContain ("analytics", output.ToString ());
		Engine.Run (2.6f);
		Assert.Contains (Cards, c => c.name == fruit);
		Assert.Equal ("Fruit 7/10", Text ("text_fruit_energy"));
		Assert.Equal ("Vitamins 39/39", Text ("text_fruit_energy2"));
	}

	[Fact]
	public void WithEveryFruitOwnedNothingIsUnlockedAndProgressIsLogged ()
	{
		Game game = Launch ();
		// Every fruit counts as a default here, so clearing the board leaves nothing to unlock.
		game.zoznam_vsetkeho_defaultne_odomknuteho_ovocia = game.zoznam_vsetkeho_ovocia;
		Engine.Run (8);
		ClearBoard ();
		Engine.Run (2);
		Assert.True (Played ("level_done"));
		Assert.Equal (10, game.zoznam_odomknuteho_ovocia_hraca.Count);
		Assert.Null (GameObject.Find ("achievement_unlocked_fruit"));
		Assert.Equal ("", game.lastly_unlocked);
		Assert.Contains ("analytics: EF PROGRESS Odomknute ovocie 10 10", output.ToString ());
	}

	[Fact]
	public void NextStartLoadsStoredFruitAndSkipsUnknownNames ()
	{
		Game game = Launch ();
		Engine.Frame ();
		game.unlock_fruit ();
		string fruit = game.lastly_unlocked;
		// durian is not one of the ten names in Example.Fruit, so the next launch must skip it.
		PlayerPrefs.SetString ("unlocked_fruit_6", "durian");
		game = Launch ();
		Engine.Frame ();
		Assert.Equal (defaults.Append (fruit), game.zoznam_odomknuteho_ovocia_hraca.Select (f => f.name));
	}

	[Fact]
	public void LabelFadesInHoldsFadesOutAndIsDestroyed ()
	{
		Dealt ();
		Pairs [0].ForEach (Tap);
		GameObject label = Engine.roots.First (g => g.name == "achievement_name");
		AchievementScript fade = label.GetComponent<AchievementScript> ();
		Color Alpha () => label.GetComponentInChildren<MeshRenderer> ().material.color;
		// The label's material alpha follows fade.number: about half at 0.5 s, above 1 while
		// holding, partway down 0.8 s later, and the label is gone 0.2 s after that.
		Engine.Run (0.5f);
		Assert.InRange (Alpha ().a, 0.3f, 0.7f);
		Assert.Equal (fade.number, Alpha ().a);
		Engine.Run (1);
		Assert.True (fade.state && Alpha ().a > 1);
		Engine.Run (0.8f);
		Assert.InRange (Alpha ().a, 0.01f, 0.99f);
		Engine.Run (0.2f);
		Assert.DoesNotContain (label, Engine.roots);
	}

	[Fact]
	public void UnlockPopupSpinsAboutZ ()
	{
		Game game = Launch ();
		Engine.Frame ();
		game.unlock_fruit ();
		GameObject spinner = GameObject.Find ("achievement_unlocked_fruit").GetComponentInChildren<ConstantRandomRotation> ().gameObject;
		Engine.Frame ();
		float z = spinner.transform.rotation.eulerAngles.z;
		Engine.Frame ();
		Assert.NotEqual (0, spinner.GetComponent<ConstantRandomRotation> ().rot);
		// Between two frames the z angle grows by exactly rot.
		Assert.Equal (z + spinner.GetComponent<ConstantRandomRotation> ().rot, spinner.transform.rotation.eulerAngles.z, 3);
	}

	[Fact]
	public void UnlockPopupBouncesInA70StepCycle ()
	{
		Game game = Launch ();
		Engine.Frame ();
		game.unlock_fruit ();
		Transform popup = GameObject.Find ("achievement_unlocked_fruit").transform;
		// Samples 0.2 s apart catch the stretch in y, then in x, then near rest. A 70-step cycle
		// is 1.4 s of frames, so at 1.6 s the popup is 10 frames into its second cycle, the same
		// point as the first sample, and y is stretched again.
		Engine.Run (0.2f);
		Assert.True (popup.localScale.y > 1.1f && popup.localScale.y > popup.localScale.x);
		Engine.Run (0.2f);
		Assert.True (popup.localScale.x > 1.1f && popup.localScale.x > popup.localScale.y);
		Engine.Run (0.2f);
		Assert.True (popup.localScale.x < 1.05f && popup.localScale.y < 1.05f);
		Engine.Run (1);
		Assert.True (popup.localScale.y > 1.1f);
	}

	[Fact]
	public void ClearingOnRequestClosesAndRemovesEveryCardWithoutShrinking ()
	{
		Game game = Dealt ();
		List<GameObject> cards = Cards;
		game.delete_previous_game ();
		Engine.Run (0.5f);
		// A scale of exactly 0.8, against the failed board's check of below 0.8, shows that on
		// this path the cards turn without shrinking.
		Assert.All (cards, c => Assert.True (Angle (c) > 90 && c.transform.localScale.x == 0.8f));
		Engine.Run (1);
		Assert.Empty (Cards);
	}
}

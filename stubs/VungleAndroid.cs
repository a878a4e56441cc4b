// Stand-in for the Vungle ad plug-in (VungleAndroid), not the plug-in: there are no ads here, so no video is
// ever available; it prints what it is asked.
using System;

public static class VungleAndroid {
	public static void init (string appId) { Console.WriteLine ("ads: init " + appId); }
	public static bool isVideoAvailable () { return false; }
	public static void playIncentivizedAd (string user) { Console.WriteLine ("ads: incentivized ad asked for"); }
}

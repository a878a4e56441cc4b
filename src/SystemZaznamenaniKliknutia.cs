using UnityEngine;

/// <summary>
/// Reads the player's tap: whether the screen was tapped this frame and the screen point of the tap.
/// </summary>
public class SystemZaznamenaniKliknutia {

	public static bool isCurrentClickClicked()
	{
		return Input.GetMouseButtonDown (0);
	}

	public static Vector3 zaznamenanyKlikNaNejakejPozicii()
	{
		return Input.mousePosition;
	}
}

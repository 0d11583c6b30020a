// Stands in for the EasyTouch plug-in (HedgehogTeam): only the pinch gesture the camera uses.

/// <summary>
/// Touch gesture events. The player raises a pinch with RaisePinch.
/// </summary>
public static class EasyTouch
{
	public delegate void PinchHandler(Gesture gesture);

	/// <summary>Raised on each frame of a two-finger pinch.</summary>
	public static event PinchHandler On_Pinch;

	/// <summary>
	/// Sends a pinch to the subscribers; a positive delta means the fingers moved apart.
	/// </summary>
	public static void RaisePinch(float deltaPinch)
	{
		if (On_Pinch != null)
		{
			On_Pinch(new Gesture { deltaPinch = deltaPinch });
		}
	}
}

/// <summary>
/// The data of one gesture event.
/// </summary>
public class Gesture
{
	/// <summary>Change of the distance between the two fingers, in pixels.</summary>
	public float deltaPinch;
}

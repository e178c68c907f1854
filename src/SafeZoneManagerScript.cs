using UnityEngine;

/// <summary>
/// Keeps the user interface inside the safe zone of a television screen.
/// </summary>
public static class SafeZoneManagerScript
{
	/// <summary>
	/// Fits every UI camera's view into the centred part of the screen the safe zone keeps, given
	/// as a share of the screen: 1 is the whole screen.
	/// </summary>
	public static void ApplySafeZone(float safeZone)
	{
		float margin = (1.0f - safeZone) * 0.5f;
		foreach (UICamera uiCamera in (UICamera[])Object.FindObjectsOfType(typeof(UICamera)))
		{
			if (uiCamera.camera != null)
				uiCamera.camera.rect = new Rect(margin, margin, safeZone, safeZone);
		}
	}
}

/*
 * Holds the shared input switch and the screen-to-reference scale. The reference is 1242 by 2208,
 * with the two sides swapped in landscape. For example, 621x1104 in portrait gives 0.5 for both
 * ratios.
 */
using UnityEngine;

public static class GlobalState
{
	private const float ReferenceLongSide = 2208.0f;

	private const float ReferenceShortSide = 1242.0f;

	public static bool allowUserInput = true;

	public static bool IsVertical
	{
		get { return Screen.height > Screen.width; }
	}

	public static float WidthRatio
	{
		get { return Screen.width / (IsVertical ? ReferenceShortSide : ReferenceLongSide); }
	}

	public static float HeightRatio
	{
		get { return Screen.height / (IsVertical ? ReferenceLongSide : ReferenceShortSide); }
	}

	public static float MinRatio
	{
		get { return Mathf.Min(WidthRatio, HeightRatio); }
	}
}

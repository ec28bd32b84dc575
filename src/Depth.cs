/*
 * Layer depths, each one unit past the previous: fx 5, laser 6, gear 7, ground 8, background 9.
 */
using UnityEngine;

namespace Digger
{
	public class Depth
	{
		public static float _FX_DEPTH = 5;
		public static float _LAYSER_DEPTH = _FX_DEPTH + 1;
		public static float _GEAR_DEPTH = _LAYSER_DEPTH + 1;
		public static float _GROUND_DEPTH = _GEAR_DEPTH + 1;
		public static float _BACKGROUND_DEPTH = _GROUND_DEPTH + 1;
	}
}

/*
 * Declares alignment sides, an easing delegate and a bit-flag tween filter.
 */
using System;

namespace Garletec
{
	public enum AlignmentSide
	{
		Min = 0,
		Max = 1
	}

	public delegate float EasingFunction(float t);

	[Flags]
	public enum TweenFilter
	{
		None = 0,
		PosX = 1,
		PosY = 2,
		PosZ = 4,
		ScaleX = 8,
		ScaleY = 16,
		ScaleZ = 32,
		Rotation = 64,
		Position = PosX | PosY | PosZ,
		Scale = ScaleX | ScaleY | ScaleZ,
		/// <summary>
		/// Combines all seven single bits: 1+2+4+8+16+32+64 = 127.
		/// </summary>
		All = Position | Scale | Rotation
	}
}

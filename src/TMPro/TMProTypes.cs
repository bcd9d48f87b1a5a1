/*
 * Enums for distance-transform event stages and masking modes, each numbered from 0.
 */
namespace TMPro
{
	public enum Compute_DistanceTransform_EventTypes
	{
		Processing = 0,
		Completed = 1
	}

	public enum MaskingOffsetMode
	{
		Percentage = 0,
		Pixel = 1
	}

	public enum MaskingTypes
	{
		MaskOff = 0,
		MaskHard = 1,
		MaskSoft = 2
	}
}

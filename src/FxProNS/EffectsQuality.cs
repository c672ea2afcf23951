/*
 * Four quality levels, running from High at zero down to Fastest.
 */
namespace FxProNS
{
	public enum EffectsQuality
	{
		High = 0,
		Normal,
		Fast,
		Fastest
	}
}

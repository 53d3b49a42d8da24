/*
 * Kinds of event banner; MobileBanner is the only kind defined.
 */
namespace CYDEVEX.Model
{
	public enum EventBannerType
	{
		MobileBanner
	}
}

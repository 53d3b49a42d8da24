namespace CYDEVEX.Model
{
	/// <summary>
	/// Event.Parse fills it from event_banners (id, url, image_url).
	/// </summary>
	public class EventBanner
	{
		public int Id { get; set; }
		public string Url { get; set; }
		public string ImageUrl { get; set; }
		public EventBannerType BannerType { get; set; }
	}
}

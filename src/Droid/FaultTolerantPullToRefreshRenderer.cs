/*
 * Replaces the PullToRefreshLayout renderer with one that also disposes its Tracker, after the
 * base disposal, whenever a Tracker is set.
 */
using Android.Content;
using Refractored.XamForms.PullToRefresh.Droid;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using CYDEVEX.Droid;

[assembly: ExportRenderer(typeof(Refractored.XamForms.PullToRefresh.PullToRefreshLayout), typeof(FaultTolerantPullToRefreshRenderer))]
namespace CYDEVEX.Droid
{
	public class FaultTolerantPullToRefreshRenderer : PullToRefreshLayoutRenderer
	{
		public FaultTolerantPullToRefreshRenderer()
		{}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Tracker?.Dispose();
		}
	}
}

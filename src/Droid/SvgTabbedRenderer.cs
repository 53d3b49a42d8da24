/*
 * Customises TabbedPageExtended on Android. On each element change it colours the tab indicator
 * with the theme's action color, gives each tab an icon chosen by its title and switches off the
 * pager's gestures. It also subscribes to the page's TabBarHidden property. Icons go from tab
 * title to image source to a bitmap that is loaded synchronously. Hiding the tab bar works by
 * finding the activity's tab bar view through the id stored in App.CurrentApp.AndroidTabBar and
 * changing its visibility.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using CYDEVEX.Droid;
using CYDEVEX.Page;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(TabbedPageExtended), typeof(SvgTabbedRenderer))]
namespace CYDEVEX.Droid
{
	public class SvgTabbedRenderer : TabbedPageRenderer
	{
		private TabbedPageExtended control;
		bool isHidden;
		/// <summary>
		/// Kept in a field so the same delegate can be unsubscribed from the old element on the
		/// next element change.
		/// </summary>
		System.ComponentModel.PropertyChangedEventHandler tabBarHiddenChanged;

		public SvgTabbedRenderer (Context context) : base (context) { }

		TabLayout TabsLayout
		{
			get;
			set;
		}

		ViewPager PagerLayout
		{
			get;
			set;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
		{
			base.OnElementChanged(e);
			TabLayout tabLayout = null;
			// Only the first TabLayout child gets the indicator color and icons.
			for (int i = 0; i < ChildCount; i++)
			{
				if (GetChildAt(i) is TabLayout)
				{
					tabLayout = GetChildAt(i) as TabLayout;
					break;
				}
			}

			if (tabLayout != null)
			{
				tabLayout.SetSelectedTabIndicatorColor (CYDEVEX.App.CurrentApp.Theme.ActionColor.ToAndroid ());
				for (int tabIndex = 0; tabIndex < tabLayout.TabCount; tabIndex++)
					SetTabIcon(tabLayout, tabIndex);				
			}

			for (int i = 0; i < ChildCount; i++)
			{
				Android.Views.View view = GetChildAt(i);
				if (view is TabLayout)
					TabsLayout = (TabLayout)(view);
				else if (view is ViewPager)
					PagerLayout = (ViewPager)(view);
			}

			if(this.PagerLayout != null)
				PagerLayout.GetType().GetProperty("EnableGesture").SetValue(PagerLayout, false, null);

			control = (TabbedPageExtended)e.NewElement;

			if (e.OldElement != null)
				e.OldElement.PropertyChanged -= tabBarHiddenChanged;
			if (e.NewElement == null)
				return;
			tabBarHiddenChanged = (sender, eventArgs) =>
			{
				if (eventArgs.PropertyName == TabbedPageExtended.TabBarHiddenProperty.PropertyName)
				{
					var tabBar = ((Activity)this.Context as FormsAppCompatActivity).FindViewById (App.CurrentApp.AndroidTabBar);
					if (control.TabBarHidden)
					{
						// Gone, unlike Invisible, frees the tab bar's space in the layout, and
						// ForceLayout marks the view for a new measure and layout pass.
						tabBar.Visibility = ViewStates.Gone;
						tabBar.ForceLayout();
					}
					else
					{
						tabBar.Visibility = ViewStates.Visible;
						tabBar.ForceLayout();
					}
				}
			};
			Element.PropertyChanged += tabBarHiddenChanged;
		}

		void SetTabIcon(TabLayout layout, int tabIndex)
		{
			var tab = layout.GetTabAt(tabIndex);
			var source = ImageSourceFromTitle (tab.Text);
			if (source == null)
				return;
			Bitmap bitmap = null;
			// Blocks the calling thread until the bitmap loads. Inside Task.Run the awaits resume
			// on the thread pool, not on the blocked thread. A load failure comes out of Wait as
			// an AggregateException.
			Task.Run (async () => { bitmap = await GetImageFromImageSource (source); }).Wait ();
			var image = new Android.Graphics.Drawables.BitmapDrawable(this.Resources, bitmap);
			tab.SetIcon (image);
		}

		ImageSource ImageSourceFromTitle (string title)
		{
			ImageSource imageSource = null;

			float scaleFactor = CYDEVEX.Images.ImageManager.Instance.ScaleFactor;
			int sz = (int)(30.0f / scaleFactor);
			sz = 30;
			// Titles must match exactly. An unmatched title leaves imageSource null, and the tab
			// then gets no icon.
			switch (title) {
			case "Home": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("event_home", sz, sz); break;
			case "Information and Rules": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("Info", sz, sz); break;
			case "Pairings": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("pairings", sz, sz); break;
			case "Score": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("score_round", sz, sz); break;
			case "Score Round": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("score_round", sz, sz); break;
			case "Leaderboard": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("leaderboard", sz, sz); break;
			case "I want to be a scorer": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("score_round", sz, sz); break;
			case "Information": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("Info", sz, sz); break;
			case "Edit": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("edit", sz, sz); break;
			case "Unlock": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("unlock", sz, sz); break;
			case "Attest": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("event_scoring_attest", sz, sz); break;
			case "Attest Scores": imageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource ("event_scoring_attest", sz, sz); break;
			}

			return imageSource;
		}

		Task<Bitmap> GetImageFromImageSource (ImageSource imageSource)
		{
			IImageSourceHandler handler = null;

			// The handler is picked by the concrete ImageSource type. Any other type throws
			// NotSupportedException, which reaches SetTabIcon through Wait.
			if (imageSource is FileImageSource)
			{
				handler = new FileImageSourceHandler();
			}
			else if (imageSource is StreamImageSource)
			{
				handler = new StreamImagesourceHandler();
			}
			else if (imageSource is UriImageSource)
			{
				handler = new ImageLoaderSourceHandler();
			}
			else
				throw new System.NotSupportedException ();

			return handler.LoadImageAsync (imageSource, this.Context);
		}
	}
}

/*
 * Help page for the eligibility codes that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class EventManagerOverrideEligibilityDescriptionPage : ContentPage
	{
		public EventManagerOverrideEligibilityDescriptionPage ()
		{
			InitializeComponent ();
		}
	}
}

// Stand-in for Rg.Plugins.Popup: PopupPage, PopupNavigation (a stack of popups the host shows on top) and the INavigation extensions.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
	public static class Popup { }
}

namespace Rg.Plugins.Popup.Animations
{
	public interface IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Events
{
	public class PopupNavigationEventArgs : System.EventArgs { }
}

namespace Rg.Plugins.Popup.Contracts
{
	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }
		Task PushAsync(PopupPage page, bool animate = true);
		Task PopAsync(bool animate = true);
		Task PopAllAsync(bool animate = true);
	}
}

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		protected virtual bool OnBackgroundClicked() => true;

		// Back on a popup closes it unless the page keeps it (Page's own back would pop a modal page instead).
		protected override bool OnBackButtonPressed() => false;
	}
}

namespace Rg.Plugins.Popup.Services
{
	public class PopupNavigation : IPopupNavigation
	{
		public static IPopupNavigation Instance { get; } = new PopupNavigation();

		readonly List<PopupPage> stack = new List<PopupPage>();

		public IReadOnlyList<PopupPage> PopupStack => stack;

		/// <summary>
		/// animate is ignored here, unlike Rg.Plugins.Popup, which plays the page's animation when
		/// it is true; the page is stacked and appears at once, and the returned task is already
		/// complete.
		/// </summary>
		public Task PushAsync(PopupPage page, bool animate = true)
		{
			stack.Add(page);
			page.Parent = Application.Current;
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public Task PopAsync(bool animate = true)
		{
			if (stack.Count == 0)
				return Task.FromException(new System.IndexOutOfRangeException("No Page in PopupStack"));
			Remove(stack[stack.Count - 1]);
			return Task.CompletedTask;
		}

		public Task PopAllAsync(bool animate = true)
		{
			while (stack.Count > 0)
				Remove(stack[stack.Count - 1]);
			return Task.CompletedTask;
		}

		void Remove(PopupPage page)
		{
			stack.Remove(page);
			page.SendDisappearing();
			page.Parent = null;
		}
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
		public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
		public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAllAsync(animate);
	}
}

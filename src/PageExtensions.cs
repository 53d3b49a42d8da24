/*
 * Navigation helpers. Two wrappers place a page in a NavigationPage coloured with the current
 * theme's action colour and white bar text. The INavigation extensions trim the stack back toward
 * a page type, or save the stack into App.PurchaseNavigationStack and later rebuild it under a new
 * root page. Each INavigation helper returns a navigation object so calls can chain; PopAsync and
 * PushAsync are started but not awaited.
 */
using System;
using CYDEVEX;
using CYDEVEX.Page;
using Xamarin.Forms;

namespace CYDEVEX
{
    public static class PageExtensions
    {
        public static NavigationPage AsNavigationPage(this Xamarin.Forms.Page value, string title = null, string icon = null)
        {
            var page = new NavigationPage(value);
            page.BarBackgroundColor = App.CurrentApp.Theme.ActionColor;
            page.BarTextColor = Xamarin.Forms.Color.White;
            if (!string.IsNullOrEmpty(title))
            {
                page.Title = title;
            }
            if (!string.IsNullOrEmpty (icon)){
                page.Icon = icon;
            }
            return page;
        }

        /// <summary>
        /// Its body matches AsNavigationPage line for line: same bar colours, optional title and
        /// optional icon.
        /// </summary>
        public static NavigationPage AsNavigationPageNoActionBar(this Xamarin.Forms.Page value, string title = null, string icon = null)
        {
            var page = new NavigationPage(value);
            page.BarBackgroundColor = App.CurrentApp.Theme.ActionColor;
            page.BarTextColor = Xamarin.Forms.Color.White;
            if (!string.IsNullOrEmpty(title))
            {
                page.Title = title;
            }
            if (!string.IsNullOrEmpty(icon))
            {
                page.Icon = icon;
            }
            return page;
        }

        /// <summary>
        /// Scans from just below the top page down to index 1 and counts the pages above the
        /// nearest page of the destination type. It removes those pages and then pops the top.
        /// Example: [Root, A, B, C, Top] with destination A counts C and B and ends as [Root, A].
        /// With no match, everything but the root goes, and index 0 is never checked.
        /// </summary>
        public static INavigation PopToDestination(this INavigation Navigation, Type destination)
        {
            var endingPosition = 0;
            var numberToPop = 0;

            for (int i = Navigation.NavigationStack.Count - 2; i > 0; i--)
            {
                if (Navigation.NavigationStack[i].GetType().Equals(destination))
                {
                    break;
                } else
                {
                    endingPosition = i;
                    numberToPop = numberToPop + 1;
                }
            }
            // Removing at the same endingPosition works because each removal shifts the next
            // higher page down into that index.
            for (var x = 0; x < numberToPop; x++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[endingPosition]);
            }
            Navigation.PopAsync();
            return Navigation;
        }

        public static INavigation SaveNavigationStack (this INavigation Navigation)
        {
            // Stores the current stack reference in App so RestoreNavigationStack can use it; it
            // must run before any restore.
            App.CurrentApp.PurchaseNavigationStack = Navigation.NavigationStack;
            return Navigation;
        }

        /// <summary>
        /// Replaces MainPage with a new navigation page rooted at page, then inserts the saved
        /// pages beneath it from last to first so their order holds. Example: saved [P1, P2] gives
        /// [P1, P2, page].
        /// </summary>
        public static INavigation RestoreNavigationStack(this INavigation Navigation, ContentPage page)
        { 
            Application.Current.MainPage = page.AsNavigationPage();
            Navigation = Application.Current.MainPage.Navigation;
            Xamarin.Forms.Page pageBefore = page;

            for (var i = App.CurrentApp.PurchaseNavigationStack.Count - 1; i >= 0; i--)
            {
                var pageReplace = App.CurrentApp.PurchaseNavigationStack[i];
                Navigation.InsertPageBefore(pageReplace, pageBefore);
                pageBefore = pageReplace;
            }

            return Navigation;
        }
        
        /// <summary>
        /// Same scan as PopToDestination, except the matched page is counted too. The destination
        /// goes along with the pages above it, the top page stays, and page is pushed. Example:
        /// [Root, A, B, C, Top] with destination A removes A, B and C and ends as [Root, Top,
        /// page].
        /// </summary>
        public static INavigation PopToDestinationAndPush(this INavigation Navigation, Type destination, ContentPage page)
        {
            var endingPosition = 0;
            var numberToPop = 0;

            for (int i = Navigation.NavigationStack.Count - 2; i > 0; i--)
            {
                if (Navigation.NavigationStack[i].GetType().Equals(destination))
                {
                    endingPosition = i;
                    numberToPop = numberToPop + 1;
                    break;
                }
                else
                {
                    endingPosition = i;
                    numberToPop = numberToPop + 1;
                }
            }
            for (var x = 0; x < numberToPop; x++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[endingPosition]);
            }
            Navigation.PushAsync(page);
            return Navigation;
        }
    }
}

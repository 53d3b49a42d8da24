/*
 * Gives a tabbed page a bindable TabBarHidden flag that defaults to false and binds two-way by
 * default. The page only stores the value; whatever hides the bar has to read it.
 */
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public class TabbedPageExtended : Xamarin.Forms.TabbedPage
    {
        public static readonly BindableProperty TabBarHiddenProperty =
            BindableProperty.Create(propertyName: "TabBarHidden",
                                    returnType: typeof(bool),
                                    declaringType: typeof(TabbedPageExtended),
                                    defaultValue: default(bool),
                                    defaultBindingMode: BindingMode.TwoWay);

        public bool TabBarHidden
        {
            get { return (bool)GetValue(TabBarHiddenProperty); }
            set { SetValue(TabBarHiddenProperty, value); }
        }
    }
}

/*
 * Subclass of Entry that adds only an empty constructor.
 */
using Xamarin.Forms;
namespace CYDEVEX.View
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}

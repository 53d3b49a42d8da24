/*
 * Plain property bag with no logic: display strings, an icon path and an ImageSource, a
 * System.Type in TargetType, two flags, a tab index and a School.
 */
using System;
using Xamarin.Forms;

namespace CYDEVEX.Model
{
	public class PageItem
	{
		public string Title { get; set; }
		public string Subtitle { get; set; }
		public string IconSource { get; set; }
		public Type TargetType { get; set; }
        public bool MainPage { get; set; }
        public bool Modal { get; set; }
	    public int TabIndex { get; set; }
        public ImageSource ImageSource { get; set; }
        
        public School CurrentTeam { get; set; }
		public PageItem()
		{
		}
	}
}

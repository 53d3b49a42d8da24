/*
 * Renders one match row: on each bind it splits both sides' comma-separated golfer names into
 * tappable labels, adds an italic team-name label per side, and places them into two grids
 * declared in markup. Each name label is mapped to its golfer id by position, and a tap on a
 * mapped label enables event navigation on the app and broadcasts that id through MessagingCenter.
 * The appearing handler shades the row background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.Model;

namespace CYDEVEX.Cell
{
    /// <summary>
    /// Payload sent under the "golfer_clicked" message; it carries only the id of the tapped
    /// golfer.
    /// </summary>
    public class LeaderboardMatchCellMessage
    {
        public long EventGolferId;
    }

    public partial class LeaderboardMatchCell : ViewCell
    {
        /// <summary>
        /// The constructor sets this to true and nothing here flips it back, so the appearing
        /// handler shades every appearance of this cell.
        /// </summary>
        bool isRowEven;

        /// <summary>
        /// Maps each name label built for the current row to its golfer id; taps on labels missing
        /// from it are ignored.
        /// </summary>
        Dictionary<Label, long> golferIds = new Dictionary<Label, long>();

        public LeaderboardMatchCell()
        {
            InitializeComponent();
            isRowEven = !isRowEven;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Emptied on every rebind, including a rebind to null, so only labels built for the
            // current row stay mapped.
            golferIds.Clear();

            // A null context returns here, after the map is cleared but before the grids are, so
            // the previous labels stay visible but no longer respond to taps.
            var item = (EventLeaderboardHtmlRow)BindingContext;
            if (item == null) return;

            // Split on commas with no trimming: "Ann,Bob" yields "Ann" and "Bob", "Ann, Bob" keeps
            // a leading space on " Bob", and an empty string yields one empty name.
            List<string> team1golfers = item.MatchGolfer1.Split(new char[] { ',' }).ToList<string>();
            List<string> team2golfers = item.MatchGolfer2.Split(new char[] { ',' }).ToList<string>();

            // One recognizer is shared by every label of this row; the sender identifies which
            // label was tapped.
            var golferLabelTap = new TapGestureRecognizer();
            golferLabelTap.Tapped += (sender, e) =>
            {
                if (golferIds.ContainsKey(sender as Label))
                {
                    // Set before sending because MessagingCenter.Send runs subscribers
                    // synchronously, so they already see navigation allowed.
                    App.CurrentApp.AllowEventNavigation = true;
                    var message = new LeaderboardMatchCellMessage();
                    message.EventGolferId = golferIds[sender as Label];
                    MessagingCenter.Send<LeaderboardMatchCellMessage>(message, "golfer_clicked");
                }
            };

            // Both grids are emptied first, since each rebind would otherwise add another set of
            // labels beside the old ones.
            grdTeam1.Children.Clear();
            grdTeam2.Children.Clear();

            var team1MemberIds = item.EventGolfer1Ids;
            var team2MemberIds = item.EventGolfer2Ids;

            StackLayout sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };
            StackLayout sl1 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };
            for (int i = 0; i < team1golfers.Count; i++)
            {
                var golferName = team1golfers[i];
                // Every name but the last gets a trailing comma, so three names show as "A," "B,"
                // "C".
                if (i < team1golfers.Count - 1) golferName += ",";
                var l = new Label { FontSize = 14, TextColor = App.CurrentApp.Theme.ActionColor, Text = golferName, VerticalOptions = LayoutOptions.End, LineBreakMode = LineBreakMode.TailTruncation };
                l.GestureRecognizers.Add(golferLabelTap);
                // Ids are matched by position, so the id list needs at least as many entries as
                // there are names, in the same order; with no id list the labels show but taps do
                // nothing.
                if (team1MemberIds != null) golferIds[l] = team1MemberIds[i];
                sl.Children.Add(l);
            }
            Label team1Label = new Label { Text = item.Team1, FontSize = 14, FontAttributes = FontAttributes.Italic, TextColor = App.CurrentApp.Theme.ActionColor, VerticalOptions = LayoutOptions.Start, LineBreakMode = LineBreakMode.TailTruncation };
            sl1.Children.Add(team1Label);
            // Names go into row 1 and the team name into row 2 of column 0; row 0 is not filled
            // here.
            grdTeam1.Children.Add(sl, 0, 1);
            grdTeam1.Children.Add(sl1, 0, 2);

            StackLayout sl2 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };
            StackLayout sl3 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };
            // Same construction for the second side, writing into grdTeam2 and into the same id
            // map.
            for (int i = 0; i < team2golfers.Count; i++)
            {
                var golferName = team2golfers[i];
                if (i < team2golfers.Count - 1) golferName += ",";
                var l = new Label { FontSize = 14, TextColor = App.CurrentApp.Theme.ActionColor, Text = golferName, VerticalOptions = LayoutOptions.End, LineBreakMode = LineBreakMode.TailTruncation };
                l.GestureRecognizers.Add(golferLabelTap);
                if (team2MemberIds != null) golferIds[l] = team2MemberIds[i];
                sl2.Children.Add(l);
            }
            Label team2Label = new Label { Text = item.Team2, FontSize = 14, FontAttributes = FontAttributes.Italic, TextColor = App.CurrentApp.Theme.ActionColor, VerticalOptions = LayoutOptions.Start, LineBreakMode = LineBreakMode.TailTruncation };
            sl3.Children.Add(team2Label);
            grdTeam2.Children.Add(sl2, 0, 1);
            grdTeam2.Children.Add(sl3, 0, 2);
        }

        /// <summary>
        /// Unlike the other row cells, this handler never flips the flag, so the shade applies on
        /// every call.
        /// </summary>
        void RankingsCell_OnAppearing(object sender, EventArgs e)
        {
            if (isRowEven)
            {
                var vc = sender as ViewCell;
                if (vc.View != null)
                    vc.View.BackgroundColor = Color.FromHex("#E7E7E7");
            }
        }

    }
}

/*
 * Chooses a leaderboard cell for each EventLeaderboardHtmlRow from thirteen templates built once
 * in the constructor. The board name is checked first for match status, match points and skins,
 * then the board type for contests. Only after that does the row's scoring type choose a cell,
 * split into team and individual forms.
 */
using System;
using CYDEVEX.Cell;
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Selector
{
    public class LeaderboardCellSelector : DataTemplateSelector
    {
        private readonly DataTemplate individualCellTemplate;
        private readonly DataTemplate teamCellTemplate;
        private readonly DataTemplate bestBallCellTemplate;
        private readonly DataTemplate bestBallTeamCellTemplate;
        private readonly DataTemplate stablefordCellTemplate;
        private readonly DataTemplate stablefordTeamCellTemplate;
        private readonly DataTemplate scrambleCellTemplate;
        private readonly DataTemplate scrambleTeamCellTemplate;
        private readonly DataTemplate individualNotHighschoolCellTemplate;
        private readonly DataTemplate matchplayCellTemplate;
        private readonly DataTemplate matchplayPointsCellTemplate;
        private readonly DataTemplate skinsCellTemplate;
        private readonly DataTemplate contestCellTemplate;

        /// <summary>
        /// Each template is created once per selector and reused for every row instead of being
        /// built per item.
        /// </summary>
        public LeaderboardCellSelector()
        {
            individualCellTemplate = new DataTemplate(typeof(LeaderboardCell));
            teamCellTemplate = new DataTemplate(typeof(LeaderboardTeamCell));
            bestBallCellTemplate = new DataTemplate(typeof(LeaderboardBestBallCell));
            bestBallTeamCellTemplate = new DataTemplate(typeof(LeaderboardBestBallTeamCell));
            stablefordCellTemplate = new DataTemplate(typeof(LeaderboardStablefordCell));
            stablefordTeamCellTemplate = new DataTemplate(typeof(LeaderboardStablefordTeamCell));
            scrambleCellTemplate = new DataTemplate(typeof(LeaderboardScrambleCell));
            scrambleTeamCellTemplate = new DataTemplate(typeof(LeaderboardScrambleTeamCell));
            individualNotHighschoolCellTemplate = new DataTemplate(typeof(LeaderboardNotHighschoolCell));
            matchplayCellTemplate = new DataTemplate(typeof(LeaderboardMatchCell));
            matchplayPointsCellTemplate = new DataTemplate(typeof(LeaderboardMatchPointsCell));
            skinsCellTemplate = new DataTemplate(typeof(LeaderboardSkinsCell));
            contestCellTemplate = new DataTemplate(typeof(LeaderboardContestCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var row = (EventLeaderboardHtmlRow)item;
            // Lower-casing makes the name match case-insensitive, so "Match Status - Day 1" takes
            // the first branch; a null Name throws here.
            var boardName = row.EventLeaderBoard.Name.ToLower();

            // Order matters: a name containing both "skins" and "match points" gets the
            // match-points cell.
            if (boardName.Contains("match status"))
            {
                return matchplayCellTemplate;
            }
            if (boardName.Contains("match points"))
            {
                return matchplayPointsCellTemplate;
            }
            if (boardName.Contains("skins"))
            {
                return skinsCellTemplate;
            }
            if (row.EventLeaderBoard.Type.ToLower().Contains("contest"))
            {
                return contestCellTemplate;
            }

            // A null RowType counts as individual, and the comparison is case-sensitive, so "team"
            // also counts as individual.
            var isTeam = row.RowType != null && row.RowType.Equals("Team");

            // ScoringType is compared case-sensitively, and a null ScoringType throws on this
            // call.
            if (row.ScoringType.Equals("strokeplay"))
            {
                if (isTeam)
                {
                    return teamCellTemplate;
                }
                // Only strokeplay individuals split on IsHighschool into the two individual cells.
                return row.IsHighschool ? individualCellTemplate : individualNotHighschoolCellTemplate;
            }
            if (row.ScoringType.Equals("bestball"))
            {
                return isTeam ? bestBallTeamCellTemplate : bestBallCellTemplate;
            }
            if (row.ScoringType.Equals("stableford"))
            {
                return isTeam ? stablefordTeamCellTemplate : stablefordCellTemplate;
            }
            if (row.ScoringType.Equals("scramble"))
            {
                return isTeam ? scrambleTeamCellTemplate : scrambleCellTemplate;
            }
            // Any other scoring type falls back to the plain team or individual cell.
            return isTeam ? teamCellTemplate : individualCellTemplate;
        }
    }
}

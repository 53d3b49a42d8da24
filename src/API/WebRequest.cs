/*
 * Turns a call's Type into the relative path it is sent to. The path is worked out once in the
 * constructor and is then only read through Endpoint. WebResponse's FromRequest and
 * FromWePayRequest take the resulting request along with the reply body.
 */
namespace CYDEVEX.API
{
    /// <summary>
    /// Names the endpoint of one call. Every path is "api/" plus the Type's name, relative to the
    /// scoring service's base URL, except CreateCard, which goes to the payment service's card
    /// tokenization path.
    /// </summary>
    public class WebRequest
    {
        /// <summary>
        /// Each member's name is its URL segment. Renaming a member changes the path that is
        /// called, while reordering or adding members leaves every existing path as it was.
        /// Numbered variants such as ListAllGolfersForSchool2 produce their own, separate paths.
        /// </summary>
        public enum Type
        {
            AddContestEntry,
            ApprovalScorer,
            Attest,
            ChangePassword,
            CreateCard,
            CreateUser,
            EmailVerify,
            EmailVerifyAccountCreation,
            EmailVerifyAccountCreationSend,
            EventGolferRoundAttest,
            EventLog,
            EventMetaData,
            EventPairingPaceScorecard,
            EventRoundOverrideEligibility,
            EventRoundOverrideEligibilityUpdate,
            EventRoundOverrideSeed,
            EventRoundOverrideSeedUpdate,
            EventTeamScoring,
            EventTeams,
            FollowingGolfer,
            GetEventGolferId,
            GetEventGolferRoundHoles,
            GetEventGolferRoundScoring,
            GetEventGolferRounds,
            GetEventGolfers,
            GetEventInfo,
            GetEventLeaderboardHtml,
            GetEventLeaderboards,
            GetEventRoundPairings,
            GetEventRounds,
            GetUserInfo,
            GetUserType,
            HoleAttest,
            HoleAttestQuickCheck,
            LeagueRankingFiltersV2,
            LeagueRankings,
            LeagueRankingsV2,
            ListAllGolfersForSchool,
            ListAllGolfersForSchool2,
            ListAllSchoolsForEvent2,
            ListCoaches,
            ListDirectors,
            ListEvents,
            ListEventsSearch,
            ListGolfers,
            ListJuniorGolfers,
            ListJuniorSeasons,
            ListSchoolEvents,
            ListSchoolEventsSearch,
            ListSchools,
            ListSeasons,
            ListUserTickets,
            Login,
            OfficialRuling,
            PasswordRequest,
            PasswordReset,
            PasswordResetCode,
            PasswordResetCodePassword,
            PasswordSmsRequest,
            PhoneVerify,
            RegisterUser,
            SeasonTicketEnabled,
            SeasonYearsList,
            TicketEnabled,
            TicketList,
            TicketPackageList,
            TicketPurchase,
            TicketRequest,
            ToggleRound,
            ToggleTwoFactor,
            UpdateEventRoundFairway,
            UpdateEventRoundPutt,
            UpdateEventRoundScore,
            UpdateProfile,
            UserExists,
            UserTeam,
            ValidatePassword
        }

        /// <summary>
        /// It is set only in the constructor and is never null after construction.
        /// </summary>
        public string Endpoint { get; private set; }

        public WebRequest(Type type)
        {
            // The enum is joined by its name, not its number: Type.Login gives "api/Login" and
            // Type.ListAllSchoolsForEvent2 gives "api/ListAllSchoolsForEvent2". Only CreateCard
            // skips the "api/" prefix.
            Endpoint = type == Type.CreateCard ? "v2/credit_card/create" : "api/" + type;
        }
    }
}

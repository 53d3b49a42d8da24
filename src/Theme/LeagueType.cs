namespace CYDEVEX.Theme
{
    /// <summary>
    /// The kind of league a theme's app serves. The number is sent as leagueTypeId and
    /// league_type: 1 youth (high school), 2 adult (amateur), 3 juniors.
    /// </summary>
    public enum LeagueType
    {
        HighSchool = 1,
        Amateur = 2,
        Junior = 3,
        AmateurJunior = 4,
        College = 5,
        GHIN = 6,
        NextGenGolf = 7
    }
}

namespace CYDEVEX.Model
{
	/// <summary>
	/// The user_type ids as SignUpChooseTeam routes on them: 1 a golfer, 2 a coach (picks rosters,
	/// then a coach), 3 an athletic director (picks an AD), 4 a follower (picks a roster, then a
	/// golfer). See UserType.
	/// </summary>
	public enum UserTypeID
	{
		Golfer = 1,
		Family,
		Coach,
		AD
	}
}

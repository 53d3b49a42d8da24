namespace CYDEVEX.Model
{
	/// <summary>
	/// A pace row of the score list: the header, a round total, or else one hole.
	/// </summary>
	public class EventRoundHolePace
	{
		public bool IsHeader { get; set; }
		public bool IsTotal { get; set; }
	}
}

/*
 * Tracks marked, attested and notified flags for holes 1 to 18, fed from HoleAttest records. It
 * decides when a marked hole should raise a one-time notification.
 */
using System.Collections.Generic;
using System.Linq;
namespace CYDEVEX.Model
{
	/// <summary>
	/// Represents the lifecycle of all pertinent attestations to a user's holes
	/// </summary>
	public class UserHoleAttests
	{
		public List<HoleAttest> HoleAttests { get; private set;}
		public Dictionary<int, bool> Attested { get; set;}
		public Dictionary<int, bool> Marked { get; set;}
		public Dictionary<int, bool> Notified { get; set;}

		public UserHoleAttests ()
		{
			HoleAttests = new List<HoleAttest> ();
			Attested = new Dictionary<int, bool> ();
			Marked = new Dictionary<int, bool> ();
			Notified = new Dictionary<int, bool> ();
			for(int hole=1; hole<=18; hole++)
			{
				Attested [hole] = false;
				Marked [hole] = false;
				Notified [hole] = false;
			}
		}

		public void SetHoleAttests(List<HoleAttest> attests)
		{
			HoleAttests = attests;
			// Flags are only ever set to true here, so a hole that is already flagged stays
			// flagged even if the new list does not include it.
			foreach (var attest in HoleAttests) {
				if (attest.MarkedAt != null)
					Marked [attest.Hole] = true;
				if (attest.AttestedAt != null)
					Attested [attest.Hole] = true;
			}
		}

		public void SetHoleAttest(HoleAttest attest)
		{
			// Assumes the list holds hole n at index n-1, and a hole outside the list's range
			// throws.
			HoleAttests [attest.Hole - 1] = attest;
			if (attest.MarkedAt != null)
				Marked [attest.Hole] = true;
			if (attest.AttestedAt != null)
				Attested [attest.Hole] = true;
		}

		public bool ShouldNotifyMarked(int hole)
		{
			if (hole < 1 || hole > 18)
				return false;
			var attest = HoleAttests.FirstOrDefault (p => p.Hole == hole);
			if (attest != null)
				if (attest.AttestedAt != null)
					return false;
			// Returns true once per marking. For a marked, unattested hole 5 the first call
			// returns true and later calls return false until SetIncorrectScore clears the flags.
			if (Marked [hole] && !Notified [hole])
			{
				Notified [hole] = true;
				return true;
			}
			return false;
		}

		public void SetAttested(int hole)
		{
			if (hole < 1 || hole > 18)
				return;
			Attested [hole] = true;
		}

		public void SetIncorrectScore(int hole)
		{
			if (hole < 1 || hole > 18)
				return;
			Attested [hole] = false;
			Notified [hole] = false;
			Marked [hole] = false;
		}
	}
}

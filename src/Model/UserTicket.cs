/*
 * Keeps the user's tickets in the static Current sequence. Parse builds entries from JSON, and Add
 * puts a newly bought ticket at the front.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	public class UserTicket
	{
		/// <summary>
		/// League, InvitationalEvent and FreedomEvent take 0, 1 and 2, and Package is 10.
		/// </summary>
		public enum Type
		{
			League,
			InvitationalEvent,
			FreedomEvent,
            Package = 10
		}

		public static IEnumerable<UserTicket> Current { get; set; }

		/// <summary>
		/// ticket.Package must be set. Its Event's TypeID becomes the entry's type, or 0 when there
		/// is no event. Current is replaced by a new list rather than changed in place.
		/// </summary>
		public static void Add(Ticket ticket)
		{
			var tickets = new List<UserTicket>
			{
				new UserTicket
				{
					TicketID = ticket.TicketID,
					TypeID = ticket.Package.Event?.TypeID ?? default(int)
				}
			};

			if (Current != null)
				tickets.AddRange(Current);

			Current = tickets;
		}

		public int TicketID { get; set; }

		public int TypeID { get; set; }

		public int TicketForID { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public int? TaxonomyId { get; set; }

		public static UserTicket Parse(JsonValue json)
		{
			var result = new UserTicket
			{
				TicketID = (int)json["ticket_id"],
				TypeID = (int)json["ticket_type"],
				TicketForID = (int)json["ticket_for"]
			};

			// The package ID and dates are read only when ticket_start is present. The end is
			// moved to 23:59:59 of its day, so comparisons against it cover that whole day.
			if (json.ContainsKey("ticket_start"))
			{
				result.TaxonomyId = (int)json["ticket_package_id"];
				result.StartDate = Convert.ToDateTime((string)json["ticket_start"]);
				result.EndDate = Convert.ToDateTime((string)json["ticket_end"]);
				result.EndDate = new DateTime(result.EndDate.Value.Year, result.EndDate.Value.Month, result.EndDate.Value.Day, 23, 59, 59);
			}

			return result;
		}
	}
}

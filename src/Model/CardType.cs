/*
 * Plain holder for a title and an icon path, with no logic.
 */
namespace CYDEVEX.Model
{
	public class CardType
	{
		public string Title { get; set; }
        public string IconSource { get; set; }

		public CardType()
		{
		}
	}
}

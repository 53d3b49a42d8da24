/*
 * Formats an Entry's text against a mask while the user types. Setting Mask records each non-'X'
 * character as a literal at its index. Each text change trims input longer than the mask and
 * inserts any literal missing at its position. The handler is subscribed when the behavior
 * attaches and removed when it detaches.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CYDEVEX.Behaviors
{
    public class MaskedEntryBehavior : Xamarin.Forms.Behavior<Entry>
    {
        /// <summary>
        /// Maps a mask index to the literal expected there; it is null for an empty mask, which
        /// turns formatting off.
        /// </summary>
        private IDictionary<int, char> _positions;
        private string _mask = "";


        public string Mask
        { 
            set
            {
                _mask = value;
                SetPositions();
            }
            get
            {
                return _mask;
            }

        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            // If the mask we get is trash, leave immediately
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var tempDict = new Dictionary<int, char>();
            for (var i = 0; i < Mask.Length; i++)
            {
                // 'X' marks a position the user types into
                if (Mask[i] != 'X')
                    tempDict.Add(i, Mask[i]);
            }
            _positions = tempDict;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
                return;

            // Only the last character is dropped; setting Text raises TextChanged again, so longer
            // overflow is cut one character per re-entry.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // Example: mask "XXX-XXXX" and text "5551": at key 3 the text has '1' instead of '-',
            // so it becomes "555-1"; later keys are checked against the grown text.
            foreach (var position in _positions)
            {
                if (text.Length >= position.Key + 1)
                {
                    var charToCheck = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != charToCheck)
                        text = text.Insert(position.Key, charToCheck);
                }
            }

            // Assigning only on a change means the re-raised TextChanged finds nothing to insert
            // and stops there.
            if (entry.Text != text)
                entry.Text = text;
        }
    }
}

/*
 * Entry that raises OnBackspace when OnBackspacePressed is called, passing a null sender and null
 * EventArgs, so handlers cannot tell which entry raised it.
 */
using System;
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class VerificationEntry : Entry
    {
        public delegate void BackspaceEventHandler(object sender, EventArgs e);
        public event BackspaceEventHandler OnBackspace;

        public VerificationEntry()
        { }

        public void OnBackspacePressed()
        {
            if (OnBackspace != null)
                OnBackspace(null, null);
        }
    }
}

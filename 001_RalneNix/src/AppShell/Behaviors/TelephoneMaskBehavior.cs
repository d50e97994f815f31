/*
 * Formats a phone number as the user types into a MaterialTextField and colours the text by
 * whether it is valid. Attaching subscribes OnEntryTextChanged to TextChanged and detaching
 * unsubscribes it. On each change the handler strips the text to digits, reinserts the mask's
 * literal characters and checks the result against the phone regex.
 */
using System;
using Xamarin.Forms;

using XF.Material.Forms.UI;

namespace RalneNix.AppShell.Behaviors
{
    public class TelephoneMaskBehavior : Behavior<MaterialTextField>
    {
        /// <summary>
        /// Accepts "(555) 123-4567" or "555-123-4567" with optional spacing, and an optional "Ext"
        /// suffix of one to five digits.
        /// </summary>
        const string PhoneNumberRegexStr = @"^((\(\d{3}\) ?)|(\d{3}-))? ?\d{3} ?- ?\d{4}(\s[Ee][Xx][Tt].?\s?\d{1,5})?$";

        /// <summary>
        /// '#' marks a digit slot and any other character is inserted literally at its position;
        /// the Mask setter replaces this, ignoring null.
        /// </summary>
        char[] InputMask = "(###) ###-#### Ext #####".ToCharArray();

        static readonly System.Text.RegularExpressions.Regex PhoneNumberRegex = new System.Text.RegularExpressions.Regex(PhoneNumberRegexStr);
        static readonly System.Text.RegularExpressions.Regex DigitsOnly = new System.Text.RegularExpressions.Regex(@"\D");

        public string Mask
        {
            set
            {
                if (value != null)
                {
                    InputMask = value.ToCharArray();
                }
            }
        }

        protected override void OnAttachedTo(MaterialTextField telephoneEntry)
        {
            telephoneEntry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(telephoneEntry);
        }

        protected override void OnDetachingFrom(MaterialTextField telephoneEntry)
        {
            telephoneEntry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(telephoneEntry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var materialtextfield = sender as MaterialTextField;
            
            if (materialtextfield != null && !string.IsNullOrWhiteSpace(materialtextfield.Text))
            {
                var text = materialtextfield.Text;

                // Input longer than the mask loses its last character and formatting is skipped
                // for this change.
                if (text.Length > InputMask.Length)
                {
                    materialtextfield.Text = text.Remove(text.Length - 1);
                    return;
                }

                var digitsOnlyText = DigitsOnly.Replace(text, "");
                // For "5551234567" this inserts '(' at 0, ')' at 4, ' ' at 5 and '-' at 9, then
                // stops at 14 once the digits run out, giving "(555) 123-4567".
                for (int i = 0; i < InputMask.Length; i++)
                {
                    if (digitsOnlyText.Length <= i)
                    {
                        break;
                    }

                    string maskChar = InputMask[i].ToString();

                    if (maskChar == "#")
                    {
                        continue;
                    }

                    digitsOnlyText = digitsOnlyText.Insert(i, maskChar);
                    text = digitsOnlyText;
                }

                materialtextfield.Text = text;

                // Text that matches the regex is shown in black, and anything else in red.
                if (PhoneNumberRegex.IsMatch(materialtextfield.Text))
                {
                    materialtextfield.TextColor = Color.Black;
                }
                else
                {
                    materialtextfield.TextColor = Color.Red;
                }
            }
        }
    }
}

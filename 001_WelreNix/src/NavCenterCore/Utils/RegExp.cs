/*
 * Shape checks for email and phone; a null or empty string fails.
 */
using System.Text.RegularExpressions;

namespace NavCenterCore.Utils
{
    public static class RegExp
    {
        public static bool CheckEmailAddress(string emailAddress)
        {
            return !string.IsNullOrEmpty(emailAddress) && Regex.IsMatch(emailAddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool CheckTelephoneNumber(string telephoneNumber)
        {
            // An optional +, one digit, then 5 to 19 digits, spaces or - / ( ) characters.
            return !string.IsNullOrEmpty(telephoneNumber) && Regex.IsMatch(telephoneNumber, @"^\+?[0-9][0-9 \-/()]{5,19}$");
        }
    }
}

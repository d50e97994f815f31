// Part of the stand-in for the Xamarin.Essentials package: the phone dialer prints the number it
// would dial to standard output.
using System;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            if (!number.Any(char.IsDigit))
            {
                throw new ArgumentException($"\"{number}\" has no digits to dial.", nameof(number));
            }

            Console.WriteLine($"[phone] dial {number.Trim()}");
        }
    }
}

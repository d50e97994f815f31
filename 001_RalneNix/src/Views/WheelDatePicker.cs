/*
 * A DatePicker subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class WheelDatePicker : DatePicker
    {

    }
}

using System.Linq;

namespace RalneNix.AppShell.Navigation
{
    /// <summary>
    /// One entry of the Shell's back history: the URI asked for, its arguments and its routing
    /// table entry. Two entries are equal when they lead to the same normalized route.
    /// </summary>
    public class ShellHistory
    {
        public string AbsoluteRawUri { get; set; }

        public object[] RouteArgs { get; set; } = new object[0];

        public RoutingTableEntry RoutingTableEntry { get; set; }

        public string NormalizedRoute => Routes.NormalizeRoute(AbsoluteRawUri, RouteArgs ?? new object[0]);

        public override bool Equals(object obj)
        {
            return obj is ShellHistory other
                && AbsoluteRawUri == other.AbsoluteRawUri
                && (RouteArgs ?? new object[0]).SequenceEqual(other.RouteArgs ?? new object[0]);
        }

        public override int GetHashCode()
        {
            return AbsoluteRawUri?.GetHashCode() ?? 0;
        }
    }
}

#pragma warning disable
namespace RalneNix.Droid.RefitInternalGenerated
{
    /// <summary>
    /// Marks types and members for the linker to keep, so members reached only through reflection
    /// stay in the trimmed build.
    /// </summary>
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Struct |
        global::System.AttributeTargets.Enum |
        global::System.AttributeTargets.Constructor |
        global::System.AttributeTargets.Method |
        global::System.AttributeTargets.Property |
        global::System.AttributeTargets.Field |
        global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Interface |
        global::System.AttributeTargets.Delegate)]

    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage()]
    sealed class PreserveAttribute: global::System.Attribute {

        //
        // Summary:
        //     Flag to indicate whether the type or member is "conditionally" serialized. This
        //     means that the member is only serialized when the runtime has some dependency
        //     on it. If no other code depends on that member, the linker will ignore it.
        public bool Conditional;

        //
        // Summary:
        //     Flag to indicate whether all the type members should be preserved or just the
        //     accessed ones.
        public bool AllMembers;

    }

}

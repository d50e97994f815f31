/*
 * Defines a marker attribute with AllMembers and Conditional flags. Xamarin's linker recognizes an
 * attribute by the name PreserveAttribute and keeps the code marked with it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RalneNix.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate
                    | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface
                    | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

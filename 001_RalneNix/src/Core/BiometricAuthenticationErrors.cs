
/*
 * Failure codes for biometric authentication; Canceled is the only one, fixed at -5001.
 */
namespace RalneNix.Core
{
    public enum BiometricAuthenticationErrors
    {
        Canceled = -5001
    }
}

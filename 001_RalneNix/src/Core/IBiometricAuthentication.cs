using System;

namespace RalneNix.Core
{

    /// <summary>
    /// Abstracted interface for a 'biometric authentication' use case, including support
    /// for facial recognition, fingerprint readers, and a PIN fallback if enabled.
    /// </summary>
    public interface IBiometricAuthentication
    {
        /// <summary>
        /// Gets a boolean value indicating whether this compatiable hardware is detected on
        /// the device (but not whether or not it is enabled or supported by the device).
        /// </summary>
        /// <value><c>true</c> if is hardware detected; otherwise, <c>false</c>.</value>
        bool IsHardwareDetected { get; }

        /// <summary>
        /// Gets a boolean value indicating whether this hardware is enabled on the device.
        /// </summary>
        /// <value><c>true</c> if is configured; otherwise, <c>false</c>.</value>
        bool IsConfigured { get; }

        /// <summary>
        /// Requests authentication.
        /// </summary>
        /// <param name="SuccessCallback">This method is called if the authentication is successful.</param>
        /// <param name="FailureCallback">This method is called with the failure code and reason in the event that the authentication fails.</param>
        void RequestAuthentication(Action SuccessCallback, Action<int, string> FailureCallback);

        /// <summary>
        /// Gets the request use text.
        /// </summary>
        /// <value>The request use text.</value>
        string RequestUseText { get; }

        /// <summary>
        /// Gets the settings text.
        /// </summary>
        /// <value>The settings text.</value>
        string SettingsText { get; }

        /// <summary>
        /// Gets the configure error text.
        /// </summary>
        /// <value>The configure error text.</value>
        string ConfigureErrorText { get; }
    }
}

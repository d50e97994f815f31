/*
 * Provides fingerprint authentication on Android and registers it with the Xamarin.Forms
 * dependency service. RequestAuthentication shows a dialog and asks the sensor to authenticate
 * against a cipher whose keystore key needs user authentication. CallbackDirector turns sensor
 * events into calls on this class. On success a test encryption confirms the key was unlocked,
 * then the dialog closes and the caller's success callback is posted to the main thread. Errors
 * and mismatches retry with a fresh cipher and cancellation signal until the retry limit is
 * reached, then fail. The callbacks, signal, counter and dialog are instance state that each
 * request overwrites.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Security.Keystore;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Hardware.Fingerprint;
using AndroidX.Core.OS;
using AndroidX.Fragment.App;
using RalneNix.Core;
using RalneNix.Properties;
using Java.Security;
using Javax.Crypto;
using Xamarin.Forms;
using Application = Android.App.Application;
using Button = Android.Widget.Button;
using Context = Android.Content.Context;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using KeyStore = Java.Security.KeyStore;
using View = Android.Views.View;

[assembly: Dependency(typeof(RalneNix.Droid.Core.BiometricAuthentication))]
namespace RalneNix.Droid.Core
{
    /// <summary>
    /// Class BiometricAuthentication.
    /// </summary>
    public class BiometricAuthentication : IBiometricAuthentication
    {
        [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]

        /// <summary>
        /// Class CryptoObjectHelper.
        /// </summary>
        public class CryptoObjectHelper
        {
            private static readonly string TAG = "X:" + typeof(CryptoObjectHelper).Name;
            /// <summary>
            /// Alias of the AES key in the Android keystore; every helper instance uses it, so a
            /// key generated once is reused by later requests until it is deleted.
            /// </summary>
            private static readonly string KEY_NAME = "BasicFingerPrintSample.FingerprintManagerAPISample.sample_fingerprint_key";
            private static readonly string KEYSTORE_NAME = "AndroidKeyStore";
            private static readonly string KEY_ALGORITHM = KeyProperties.KeyAlgorithmAes;
            private static readonly string BLOCK_MODE = KeyProperties.BlockModeCbc;
            private static readonly string ENCRYPTION_PADDING = KeyProperties.EncryptionPaddingPkcs7;
            /// <summary>
            /// Must match the block mode and padding the key is restricted to in CreateKey,
            /// otherwise cipher initialization is rejected.
            /// </summary>
            private static readonly string TRANSFORMATION = KEY_ALGORITHM + "/" + BLOCK_MODE + "/" + ENCRYPTION_PADDING;
            private readonly KeyStore _keystore;

            public CryptoObjectHelper()
            {
                _keystore = KeyStore.GetInstance(KEYSTORE_NAME);
                // A keystore must be loaded before any lookup; the Android keystore takes no input
                // stream, hence null.
                _keystore.Load(null);
            }

            public FingerprintManagerCompat.CryptoObject BuildCryptoObject()
            {
                // Passing true allows one key regeneration if the stored key has been invalidated.
                Cipher cipher = CreateCipher(true);
                return new FingerprintManagerCompat.CryptoObject(cipher);
            }

            public static FingerprintManagerCompat.CryptoObject CreateCryptoObject()
            {
                return new CryptoObjectHelper().BuildCryptoObject();
            }

            /// <summary>
            /// Fetches or creates the key and prepares an encrypting cipher. A key that is
            /// permanently invalidated (for example after fingerprint enrollment changes) is
            /// deleted and the method runs once more with retry false. A second invalidation
            /// throws.
            /// </summary>
            private Cipher CreateCipher(bool retry = true)
            {
                IKey key = GetKey();
                Cipher cipher = Cipher.GetInstance(TRANSFORMATION);

                try
                {
                    cipher.Init(CipherMode.EncryptMode, key);
                }

                catch (Android.Security.Keystore.KeyPermanentlyInvalidatedException ex)
                {
                    // Removing the entry makes IsKeyEntry false, so the recursive call's GetKey
                    // generates a new key under the same alias.
                    _keystore.DeleteEntry(KEY_NAME);
                    if (retry)
                    {
                        return CreateCipher(false);
                    }
                    else
                    {
                        throw new Exception("Could not create the cipher for fingerprint authentication.", ex);
                    }
                }

                return cipher;
            }

            private IKey GetKey()
            {
                // The key is created lazily on first use and kept in the keystore afterwards.
                if (!_keystore.IsKeyEntry(KEY_NAME))
                {
                    CreateKey();
                }

                // Android keystore entries have no password, so null is passed.
                return _keystore.GetKey(KEY_NAME, null);
            }

            private void CreateKey()
            {
                try
                {
                    KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KEYSTORE_NAME);

                    // Set the alias of the entry in Android KeyStore where the key will appear
                    // and the constrains (purposes) in the constructor of the Builder
                    KeyGenParameterSpec keyGenSpec = new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                        .SetBlockModes(BLOCK_MODE)
                        .SetEncryptionPaddings(ENCRYPTION_PADDING)
                        .SetUserAuthenticationRequired(true)
                        .Build();

                    // Initializing with the spec directs GenerateKey to store the key in the
                    // Android keystore under KEY_NAME, not to return raw key material.
                    keyGenerator.Init(keyGenSpec);
                    keyGenerator.GenerateKey();
                }

                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    // The wrapped exception is not caught anywhere in this class, so it reaches
                    // whoever called RequestAuthentication.
                    throw new Exception("Could not create the key for fingerprint authentication.", e);
                }
            }
        }

        public class FingerprintDialogFragment : DialogFragment
        {
            /// <summary>
            /// Run by the cancel button; if it is left unset, the button click does nothing.
            /// </summary>
            public System.Action CancelCallback { private get; set; }

            private TextView ErrorText;

            public void Present()
            {
                // Globals.MainActivity must be assigned before this is called.
                Show(Globals.MainActivity.SupportFragmentManager, "X: FingerprintDialogFragment");
            }

            public override void OnCreate(Bundle savedInstanceState)
            {
                // Back presses and outside touches cannot close the dialog. Only the cancel button
                // or Dismiss calls close it.
                Cancelable = false;
                base.OnCreate(savedInstanceState);
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                View view = inflater.Inflate(Resource.Layout.FingerprintDialog, container, false);
                // ErrorText is assigned only here, so SetError needs the view to have been created
                // first.
                ErrorText = (TextView)view.FindViewById(Resource.Id.error);
                Button cancelButton = view.FindViewById<Button>(Resource.Id.cancel_button);
                cancelButton.Click += (sender, args) => CancelCallback?.Invoke();

                return view;
            }

            public override void OnViewCreated(View view, Bundle savedInstanceState)
            {
                base.OnViewCreated(view, savedInstanceState);
            }

            /// <summary>
            /// Shows a sensor hint or a retry error in red with a shake animation.
            /// </summary>
            public void SetError(string errorMessage)
            {
                ErrorText.SetText(errorMessage, TextView.BufferType.Normal);
                Android.Views.Animations.Animation animation = Android.Views.Animations.AnimationUtils.LoadAnimation(Globals.MainActivity.ApplicationContext, Resource.Animation.shake);
                animation.Reset();
                ErrorText.SetTextColor(Android.Graphics.Color.Red);
                ErrorText.StartAnimation(animation);
            }
        }

        #region Private Properties and Methods

        private Context AppContext => Application.Context;
        private FingerprintDialogFragment Dialog { get; set; }

        private FingerprintManagerCompat FingerprintManager { get; set; }
        private FingerprintManagerCompat.CryptoObject CryptoObject { get; set; }
        private AndroidX.Core.OS.CancellationSignal CancellationSignal { get; set; }

        private Action SuccessCallback { get; set; }
        private Action<int, string> FailureCallback { get; set; }

        /// <summary>
        /// With 2, a request gets three attempts. The counter goes 0 to 1 to 2 on the first two
        /// failures, and the third failure meets the limit and ends the request.
        /// </summary>
        private int MAX_RETRY_COUNT = 2;
        /// <summary>
        /// Reset to zero by each new request and raised once per retried failure.
        /// </summary>
        private int RetryCounter;

        private void BeginAuthentication(Action successCallback, Action<int, string> failureCallback)
        {
            RetryCounter = 0;

            SuccessCallback = successCallback;
            FailureCallback = failureCallback;

            DoAuthentication();
        }

        /// <summary>
        /// Builds a new crypto object and cancellation signal for each attempt, because the
        /// previous signal has been canceled by the time a retry starts.
        /// </summary>
        private void DoAuthentication()
        {
            CryptoObject = CryptoObjectHelper.CreateCryptoObject();
            CancellationSignal = new AndroidX.Core.OS.CancellationSignal();

            // Sensor hints go straight to the dialog and do not count as failures.
            CallbackDirector callback = new CallbackDirector(TryAuthenticationSuccess, TryAuthenticationFailure) { HelpCallback = Dialog.SetError };

            const int flags = 0;
            Handler handler = null;
            FingerprintManager.Authenticate(CryptoObject, flags, CancellationSignal, callback, handler);
        }

        /// <summary>
        /// Encrypts a fixed buffer with the authenticated cipher, which succeeds only if the
        /// fingerprint unlocked the key, and discards the output. Padding or block-size errors end
        /// the request with code 0 and no retry.
        /// </summary>
        private void TryAuthenticationSuccess(FingerprintManagerCompat.AuthenticationResult result)
        {
            if (result.CryptoObject.Cipher != null)
            {
                try
                {
                    byte[] plainBytes = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                    result.CryptoObject.Cipher.DoFinal(plainBytes);

                    Dialog.Dismiss();

                    if (SuccessCallback != null)
                    {
                        // Posted to the main thread so the caller can touch UI.
                        Device.BeginInvokeOnMainThread(SuccessCallback);
                    }
                }
                catch (BadPaddingException)
                {
                    OnAuthenticationFailure(0, "Cipher failed to finalize");
                }
                catch (IllegalBlockSizeException)
                {
                    OnAuthenticationFailure(0, "Cipher failed to finalize");
                }
            }
        }

        /// <summary>
        /// Handles both sensor errors and non-matching fingerprints.
        /// </summary>
        private void TryAuthenticationFailure(int errorId, string errorMessage)
        {
            // Stops the current listening session before the request either ends or restarts with
            // a new signal.
            CancellationSignal.Cancel();

            if (RetryCounter >= MAX_RETRY_COUNT)
            {
                OnAuthenticationFailure(errorId, errorMessage);
                return;
            }

            // The message stays visible while the next attempt listens.
            Dialog.SetError(errorMessage);

            RetryCounter++;

            DoAuthentication();
        }

        /// <summary>
        /// Adapts the compat authentication callback to plain delegates supplied by the outer
        /// class.
        /// </summary>
        private class CallbackDirector : FingerprintManagerCompat.AuthenticationCallback
        {
            private Action<FingerprintManagerCompat.AuthenticationResult> SuccessCallback;
            private Action<int, string> FailureCallback;
            public Action<string> HelpCallback { private get; set; }

            public CallbackDirector(Action<FingerprintManagerCompat.AuthenticationResult> successCallback, Action<int, string> failureCallback)
            {
                SuccessCallback = successCallback;
                FailureCallback = failureCallback;
            }

            public override void OnAuthenticationSucceeded(FingerprintManagerCompat.AuthenticationResult result)
            {
                SuccessCallback.Invoke(result);
            }

            public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errorString)
            {
                if (errorCode == 5 || errorCode == 10)
                {
                    /*
                     * This is the result of the user's explicit cancel OR the
                     * backing activity was canceled (i.e. screen rotation).
                     * 
                     * We don't consider this a failure and this will otherwise
                     * crash the app if we allow it through to the handler below.
                     */
                    return;
                }

                // Other errors reach TryAuthenticationFailure and use up a retry.
                FailureCallback.Invoke(errorCode, errorString.ToString());
            }

            public override void OnAuthenticationFailed()
            {
                // A non-matching fingerprint is reported as code -1 and also uses up a retry.
                FailureCallback.Invoke(-1, "Authentication Failed");
            }

            public override void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString)
            {
                // A hint is not a failed attempt; the sensor keeps listening.
                HelpCallback?.Invoke(helpString.ToString());
            }
        }

        /// <summary>
        /// Common exit for every failed request: closes the dialog and posts the caller's failure
        /// callback to the main thread.
        /// </summary>
        private void OnAuthenticationFailure(int errorId, string errorMessage)
        {
            Dialog.Dismiss();
            if (FailureCallback != null)
            {
                Device.BeginInvokeOnMainThread(() => FailureCallback.Invoke(errorId, errorMessage));
            }
        }

        /// <summary>
        /// Wired to the dialog's cancel button. It relies on CancellationSignal having been set by
        /// the current attempt.
        /// </summary>
        public void OnCancelCallback()
        {
            CancellationSignal.Cancel();
            // The cancel ends the request without a retry.
            OnAuthenticationFailure((int)BiometricAuthenticationErrors.Canceled, "Canceled");
        }

        #endregion

        #region Constructor

        public BiometricAuthentication()
        {
            FingerprintManager = FingerprintManagerCompat.From(AppContext);
            // One dialog instance serves every request made through this object.
            Dialog = new FingerprintDialogFragment
            {
                CancelCallback = OnCancelCallback
            };
        }

        #endregion

        #region IBiometricAuthentication Members

        public bool IsHardwareDetected => FingerprintManager.IsHardwareDetected;

        /// <summary>
        /// All three checks must pass. If the keyguard service is not a KeyguardManager, the result
        /// is false.
        /// </summary>
        public bool IsConfigured =>
            // Find out if there is a lock screen password.
            AppContext.GetSystemService(Context.KeyguardService) is KeyguardManager keyguardManager &&
            // Find out whether the user has set that secure lock screen method.
            keyguardManager.IsKeyguardSecure &&
            // Find out if the user has set up any fingerprints.
            FingerprintManager.HasEnrolledFingerprints;

        public string RequestUseText => HxResources.BiometricPromptText_Android;
        public string SettingsText => HxResources.BiometricSettingLabel_Android;
        public string ConfigureErrorText => HxResources.BiometricConfigureError_Android;

        /// <summary>
        /// Presents the dialog, then starts the first attempt. The callbacks later update or
        /// dismiss this same dialog.
        /// </summary>
        public void RequestAuthentication(Action successCallback, Action<int, string> failureCallback)
        {
            Dialog.Present();
            BeginAuthentication(successCallback, failureCallback);
        }

        #endregion
    }
}

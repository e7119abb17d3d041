// Stands in for Google's User Messaging Platform (GoogleMobileAds.Ump.Api): no ads run here, so consent is not
// required, an update succeeds, no consent form is shown and the privacy options form is not available.
using System;

namespace GoogleMobileAds.Ump.Api
{
    public enum PrivacyOptionsRequirementStatus { Unknown, NotRequired, Required }

    public class ConsentRequestParameters
    {
        public bool TagForUnderAgeOfConsent { get; set; }
    }

    public class FormError
    {
        public string Message { get; }

        public FormError(string message)
        {
            Message = message;
        }

        public override string ToString()
        {
            return Message;
        }
    }

    public static class ConsentInformation
    {
        public static PrivacyOptionsRequirementStatus PrivacyOptionsRequirementStatus { get; private set; } = PrivacyOptionsRequirementStatus.Unknown;

        public static void Update(ConsentRequestParameters request, Action<FormError> consentInfoUpdateCallback)
        {
            PrivacyOptionsRequirementStatus = PrivacyOptionsRequirementStatus.NotRequired;
            consentInfoUpdateCallback?.Invoke(null);
        }
    }

    public static class ConsentForm
    {
        /// <summary>Consent is not required, so no form is shown and the callback gets no error.</summary>
        public static void LoadAndShowConsentFormIfRequired(Action<FormError> onDismissed)
        {
            onDismissed?.Invoke(null);
        }

        public static void ShowPrivacyOptionsForm(Action<FormError> onDismissed)
        {
            if (ConsentInformation.PrivacyOptionsRequirementStatus != PrivacyOptionsRequirementStatus.Required)
            {
                onDismissed?.Invoke(new FormError("Privacy options form is not required."));
                return;
            }
            onDismissed?.Invoke(null);
        }
    }
}

/*
 * Registers a license code or renews it, checking the code format locally before any worker runs
 * and reporting failures through one ErrorDialog. Codes are first stripped of ignored characters.
 * ControlUpdate and SemiOnline check codes with OrderCodeValidation, and other schemes use the
 * offline validators. Register hands back the worker's response code and result. A successful
 * renewal goes through ApplyRenewal, which copies the new license info, records the renewal's
 * public ID once and saves the registration encrypted with the options' AES key.
 */
using System;
using System.Collections.Generic;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Services;
using ClientRegistrationResponseCode = WeldaLio.Constants.ClientRegistrationResponseCode;
using ClientRenewalResponseCode = WeldaLio.Constants.ClientRenewalResponseCode;
using PopupCloseBehavior = WeldaLio.Bo.PluginsXml.PopupCloseBehavior;
using ProjectOptionsManualProtection = WeldaLio.Bo.PluginsXml.ProjectOptionsManualProtection;

internal sealed class LicenseRegistrationService
{
    private readonly ErrorDialog _errorDialog;

    public LicenseRegistrationService(ErrorDialog errorDialog)
    {
        _errorDialog = errorDialog;
    }

    public LicenseRegistrationService(string title, PopupCloseBehavior closeBehavior, bool closeButton)
    {
        _errorDialog = new ErrorDialog(title, closeBehavior, closeButton);
    }

    public ClientRegistrationResponseCode Register(ProjectOptionsManualProtection options, ProxySettings proxySettings,
        string licenseCode, out LocalRegistration registration)
    {
        registration = null;
        // Removes the characters the format ignores, so the validator and the worker see the same
        // normalized code.
        licenseCode = LicenseCodeFormat.IgnoredCharacters.Replace(licenseCode, string.Empty);
        if (!IsValidLicenseCode(options.ProtectionScheme, licenseCode))
        {
            _errorDialog.Show(TextLookup.Get(-2129184763));
            return ClientRegistrationResponseCode.WrongLicenseCode;
        }

        ClientRegistrationWorker registrationWorker = new ClientRegistrationWorker(options, proxySettings);
        registration = registrationWorker.Register(licenseCode);
        // A null result from the worker means no registration came back, and registration stays
        // null for the caller.
        if (registration == null)
        {
            _errorDialog.Show(TextLookup.Get(-2129184376));
            return ClientRegistrationResponseCode.CannotRegister;
        }

        // ComputersLimit and ComputersLimitUnbindAllowed return without a dialog. Any other non-Ok
        // code shows the server message, or the code name when the message is empty.
        if (registration.ClientResponseCode != ClientRegistrationResponseCode.Ok &&
            registration.ClientResponseCode != ClientRegistrationResponseCode.ComputersLimit &&
            registration.ClientResponseCode != ClientRegistrationResponseCode.ComputersLimitUnbindAllowed)
        {
            _errorDialog.Show(string.IsNullOrEmpty(registration.Message)
                ? registration.ClientResponseCode.ToString()
                : registration.Message);
        }
        return registration.ClientResponseCode;
    }

    public ClientRenewalResponseCode Renew(ProjectOptionsManualProtection options, ProxySettings proxySettings,
        string licenseCode, string renewalCode, LocalRegistration registration)
    {
        licenseCode = LicenseCodeFormat.IgnoredCharacters.Replace(licenseCode, string.Empty);
        renewalCode = LicenseCodeFormat.IgnoredCharacters.Replace(renewalCode, string.Empty);
        // The renewal code is checked first, so when both codes are malformed only the renewal
        // error appears.
        if (!IsValidRenewalCode(options.ProtectionScheme, renewalCode))
        {
            _errorDialog.Show(TextLookup.Get(-2129184724));
            return ClientRenewalResponseCode.WrongRenewalCode;
        }
        if (!IsValidLicenseCode(options.ProtectionScheme, licenseCode))
        {
            _errorDialog.Show(TextLookup.Get(-2129184763));
            return ClientRenewalResponseCode.WrongLicenseCode;
        }

        ClientRenewalWorker renewalWorker = new ClientRenewalWorker(options, proxySettings);
        LocalRenewal renewal = renewalWorker.Renew(renewalCode, licenseCode);
        if (renewal == null)
        {
            _errorDialog.Show(TextLookup.Get(-2129184646));
            return ClientRenewalResponseCode.CannotRenew;
        }
        if (renewal.ClientResponseCode != ClientRenewalResponseCode.Ok)
        {
            _errorDialog.Show(string.IsNullOrEmpty(renewal.Message)
                ? renewal.ClientResponseCode.ToString()
                : renewal.Message);
            // Non-Ok renewals return before ApplyRenewal, so the stored registration changes only
            // on success.
            return renewal.ClientResponseCode;
        }
        // registration must be non-null here, because ApplyRenewal assigns its fields directly.
        ApplyRenewal(options, registration, renewal);
        return ClientRenewalResponseCode.Ok;
    }

    /// <summary>
    /// Stores a renewal that the server granted, online or through a certificate file.
    /// </summary>
    public static void ApplyRenewal(ProjectOptionsManualProtection options, LocalRegistration registration, LocalRenewal renewal)
    {
        // The renewal's license info replaces the old one, and the whole registration is saved
        // through a store for the options' platform type and version.
        registration.LicenseInfo = renewal.LicenseInfo;
        registration.RenewalPublicIds = AddPublicId(registration.RenewalPublicIds, renewal.PublicId);
        LocalRegistrationStore registrationStore = new LocalRegistrationStore(options.PlatformType, options.Version);
        SymmetricKey symmetricKey = PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey);
        registrationStore.Save(symmetricKey, registration);
    }

    /// <summary>
    /// Returns a sorted copy with publicId added only when missing. For example, {B, A} plus A
    /// gives {A, B}, and plus C gives {A, B, C}. BinarySearch depends on the Sort just before it.
    /// </summary>
    private static Guid[] AddPublicId(Guid[] publicIds, Guid publicId)
    {
        if (publicIds == null)
        {
            publicIds = new Guid[0];
        }
        List<Guid> ids = new List<Guid>(publicIds);
        ids.Sort();
        if (ids.BinarySearch(publicId) < 0)
        {
            ids.Add(publicId);
            ids.Sort();
        }
        return ids.ToArray();
    }

    /// <summary>
    /// Online schemes check license and renewal codes with the same OrderCodeValidation, while
    /// offline schemes have separate license and renewal checks.
    /// </summary>
    private static bool IsValidLicenseCode(ProtectionScheme protectionScheme, string licenseCode)
    {
        if (protectionScheme == ProtectionScheme.ControlUpdate || protectionScheme == ProtectionScheme.SemiOnline)
        {
            return OrderCodeValidation.VerifyCode(licenseCode);
        }
        return OfflineCodeValidation.VerifyLicenseCode(licenseCode);
    }

    private static bool IsValidRenewalCode(ProtectionScheme protectionScheme, string renewalCode)
    {
        if (protectionScheme == ProtectionScheme.ControlUpdate || protectionScheme == ProtectionScheme.SemiOnline)
        {
            return OrderCodeValidation.VerifyCode(renewalCode);
        }
        return OfflineCodeValidation.VerifyRenewalCode(renewalCode);
    }
}

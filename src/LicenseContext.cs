/*
 * Builds the popup's license state once, in the constructor, and then answers its queries and runs
 * its actions. The constructor loads the activation and registration records with the project's
 * AES key, stores the server list from the options if none loads, and counts a launch. Online
 * actions go through ConnectionAndProtection or LicenseRegistrationService. Certificate actions
 * write a request into a ZIP entry, or read an answer from one. Activation and registration
 * results are saved to their store before the cached field is replaced, so the state properties
 * show them at once. ProxySettings is read on each online call, so a change applies to the next
 * call.
 */
using System;
using System.IO;
using System.IO.Compression;
using WeldaLio.Bo;
using WeldaLio.Bo.Core;
using WeldaLio.Bo.Core.Local;
using WeldaLio.Bo.Core.Request;
using WeldaLio.Bo.Core.Response;
using WeldaLio.Constants;
using WeldaLio.Services;
using WeldaLio.Services.Encryption;
using ProjectOptionsManualProtection = WeldaLio.Bo.PluginsXml.ProjectOptionsManualProtection;
using ShowActivationPopupType = WeldaLio.Bo.PluginsXml.ShowActivationPopupType;

/// <summary>
/// What the license popup shows and does: the license state, read from the stores and the clock,
/// and the exchanges with the license server, online or through certificate files. A certificate
/// file is a ZIP archive holding the request that the online call posts, or the server's answer.
/// </summary>
internal sealed class LicenseContext
{
    private readonly ProjectOptionsManualProtection _options;
    /// <summary>
    /// AES key converted from the options; it encrypts the local stores and opens server answers.
    /// </summary>
    private readonly SymmetricKey _key;
    /// <summary>
    /// The server's public key, imported from the options' CSP blob; it goes into every request
    /// that is sent or saved.
    /// </summary>
    private readonly RsaPublicKey _serverKey;
    /// <summary>
    /// This computer's bindings, put into activation and registration requests and stored with a
    /// new activation.
    /// </summary>
    private readonly PlatformBindings _bindings;
    /// <summary>
    /// Null until a stored or newly applied activation exists; IsActivated and the trial properties
    /// test it.
    /// </summary>
    private LocalActivation _activation;
    /// <summary>
    /// Null until a registration is loaded or obtained; IsRegistered and RegistrationCode test it.
    /// </summary>
    private LocalRegistration _registration;
    /// <summary>
    /// Launches counted so far, including this construction; it stays 0 when the product is not
    /// launch-limited.
    /// </summary>
    private int _launches;

    /// <summary>
    /// Stores the options' server list when none is stored yet. Each construction of an activated,
    /// launch-limited product counts one launch.
    /// </summary>
    public LicenseContext(ProjectOptionsManualProtection options, PopupWindowSettings settings)
    {
        _options = options;
        Settings = settings;
        _key = PluginsXmlMapper.ToCoreSymmetricKey(options.AesEncryptionKey);
        RsaService.ImportKey(options.RsaPublicKeyBlob, out _serverKey);
        _bindings = new PlatformBindingsProvider().GetPlatformBindings(options.PlatformType);
        // The activation must be loaded before the launch check below, because IsLaunchLimited
        // reads _activation.
        new LocalActivationStore(options.PlatformType, options.Version).Load(_key, _bindings, out _activation);
        new LocalRegistrationStore(options.PlatformType, options.Version).Load(_key, out _registration);
        RemoteServicesService remoteServicesService = new RemoteServicesService(options.PlatformType, options.Version);
        RemoteServices remoteServices;
        // The options' list is stored only when nothing loads, so a list that is already stored is
        // never overwritten here.
        if (!remoteServicesService.LoadFromLocalRegistration(_key, out remoteServices))
        {
            remoteServicesService.SaveToLocalRegistration(_key, PluginsXmlMapper.ToCoreRemoteServices(options.RemoteServices));
        }
        // Example: with a limit of 10 and a stored count of 3, the count becomes 4 and is saved,
        // so LaunchesLeft is 6.
        if (IsLaunchLimited)
        {
            ActivationCounterStore.TryLoad(options.Version, out _launches);
            // The pre-increment makes the saved count include the current launch.
            ActivationCounterStore.Save(options.Version, ++_launches);
        }
    }

    public PopupWindowSettings Settings { get; }

    public ProxySettings ProxySettings { get; set; }

    public string SoftwareName
    {
        get { return _options.SoftwareName; }
    }

    public bool NagScreen
    {
        get { return _options.NagScreen; }
    }

    public string PrivacyPolicyLink
    {
        get { return _options.PrivacyPolicyLink; }
    }

    public string PurchaseRenewalLink
    {
        get { return _options.PurchaseRenewalLink; }
    }

    public string WavyImage
    {
        get { return _options.WavyImage; }
    }

    public bool IsActivated
    {
        get { return _activation != null; }
    }

    public bool IsRegistered
    {
        get { return _registration != null; }
    }

    public bool IsLicenseExpired
    {
        // A null LicenseInfo or a null date counts as not expired; a date equal to now counts as
        // past.
        get { return IsRegistered && IsPast(_registration.LicenseInfo?.ExpiryDate); }
    }

    public bool IsRenewalNeeded
    {
        get { return IsRegistered && IsPast(_registration.LicenseInfo?.RenewalDate); }
    }

    public bool IsLaunchLimited
    {
        get { return IsActivated && _activation.LaunchLimit.HasValue; }
    }

    public int LaunchesLeft
    {
        // Clamped at 0, so an overrun does not go negative: a limit of 5 with 7 launches gives 0.
        get { return IsLaunchLimited ? Math.Max(0, _activation.LaunchLimit.Value - _launches) : 0; }
    }

    /// <summary>
    /// A trial ends with its time or, when launch-limited, with its launches.
    /// </summary>
    public bool IsTrialExpired
    {
        // Time runs out for every activated product; launches run out only when there is a limit.
        get { return IsActivated && (TrialTimeLeft() == TimeSpan.Zero || (IsLaunchLimited && LaunchesLeft == 0)); }
    }

    public double DaysRemaining
    {
        // A fraction of days: 36 hours left gives 1.5, and an inactive or ended trial gives 0.
        get { return TrialTimeLeft().TotalDays; }
    }

    public string RegistrationCode
    {
        get { return IsRegistered ? _registration.LicenseCode : string.Empty; }
    }

    /// <summary>
    /// Minutes are the one dimension that the popup asks for.
    /// </summary>
    public int GetTrialTimeLeft(Dimension dimension)
    {
        // The dimension argument is not read. The cast truncates, so 90.9 minutes gives 90.
        return (int)TrialTimeLeft().TotalMinutes;
    }

    private TimeSpan TrialTimeLeft()
    {
        // An end that has passed, or is equal to now, gives zero instead of a negative span.
        if (!IsActivated || IsPast(_activation.TrialEnd)) return TimeSpan.Zero;
        return _activation.TrialEnd - DateTime.UtcNow;
    }

    private static bool IsPast(DateTime? date)
    {
        // A null date is never past; a date equal to now counts as past.
        return date.HasValue && date.Value <= DateTime.UtcNow;
    }

    public ClientActivationResponseCode DoActivation()
    {
        object response;
        // A false send, whatever its cause, gives CannotActivate. An answer that arrives is cast
        // to ActivationResponse and stored.
        if (!NewConnection().SendRequestAndGetObjectResponse(RequestType.Activation, NewActivationRequest(), _key, _serverKey,
            _options.Version, out response)) return ClientActivationResponseCode.CannotActivate;
        return ApplyActivation((ActivationResponse)response);
    }

    /// <summary>
    /// Success once the registration is stored; the other codes as the registration service gives them.
    /// </summary>
    public ClientRegistrationResponseCode DoRegistration(string licenseCode)
    {
        LocalRegistration registration;
        // The service receives the code as typed; on Ok it hands back the registration record to
        // store.
        ClientRegistrationResponseCode responseCode = NewRegistrationService().Register(_options, ProxySettings, licenseCode, out registration);
        if (responseCode != ClientRegistrationResponseCode.Ok) return responseCode;
        // Ok becomes Success only after the store save succeeds. A failed save gives
        // CannotRegister and leaves _registration unchanged.
        return StoreRegistration(registration) ? ClientRegistrationResponseCode.Success : ClientRegistrationResponseCode.CannotRegister;
    }

    /// <summary>
    /// A product that is not registered yet gets the registration of the renewed license code.
    /// </summary>
    public ClientRenewalResponseCode DoRenewal(string renewalCode, string licenseCode)
    {
        // When the product is registered, the cached record object itself is passed to Renew.
        LocalRegistration registration = _registration ?? new LocalRegistration() { LicenseCode = licenseCode };
        ClientRenewalResponseCode responseCode = NewRegistrationService().Renew(_options, ProxySettings, licenseCode, renewalCode, registration);
        if (responseCode != ClientRenewalResponseCode.Ok) return responseCode;
        // Only the cached field is set here; this method itself makes no store Save call.
        _registration = registration;
        return ClientRenewalResponseCode.Success;
    }

    public ClientSubscribeResult SubscribeToNews(string email)
    {
        object response;
        bool answered = NewConnection().SendRequestAndGetObjectResponse(RequestType.SubscribeToNews, new SubscribeRequest() { Email = email },
            _key, _serverKey, _options.Version, out response);
        // The short-circuit keeps the cast from running when no answer arrived. Failed covers both
        // a failed send and Subscribed being false.
        return answered && ((SubscribeResponse)response).Subscribed ? ClientSubscribeResult.Success : ClientSubscribeResult.Failed;
    }

    public ClientActivationRequestResponseCode SaveActivationCertificate(string fileName)
    {
        // Writes the same activation request that DoActivation posts; the answer comes back
        // through DoActivationByCertificateFile.
        return SaveCertificate(fileName, RequestType.Activation, NewActivationRequest())
            ? ClientActivationRequestResponseCode.Success
            : ClientActivationRequestResponseCode.CannotSaveFile;
    }

    public ClientRegistrationRequestResponseCode SaveRegistrationCertificate(string fileName, string licenseCode)
    {
        // Separators are removed before the code goes into the request, so "AB-CD EF" becomes
        // "ABCDEF".
        RegistrationRequest request = ClientRegistrationWorker.CreateRequest(_bindings, WithoutSeparators(licenseCode));
        return SaveCertificate(fileName, RequestType.Registration, request)
            ? ClientRegistrationRequestResponseCode.Success
            : ClientRegistrationRequestResponseCode.CannotSaveFile;
    }

    public ClientRenewalRequestResponseCode SaveRenewalCertificate(string fileName, string renewalCode, string licenseCode)
    {
        RenewalRequest request = new RenewalRequest() { RenewalCode = WithoutSeparators(renewalCode), LicenseCode = WithoutSeparators(licenseCode) };
        return SaveCertificate(fileName, RequestType.Renewal, request)
            ? ClientRenewalRequestResponseCode.Success
            : ClientRenewalRequestResponseCode.CannotSaveFile;
    }

    public ClientActivationRequestResponseCode DoActivationByCertificateFile(string fileName)
    {
        object response;
        // A bad file and an expired trial both give CannotApplyFile, yet ApplyActivation has
        // already stored the expired trial.
        if (TryReadCertificate(fileName, RequestType.Activation, out response) &&
            ApplyActivation((ActivationResponse)response) == ClientActivationResponseCode.Success)
        {
            return ClientActivationRequestResponseCode.Success;
        }
        return ClientActivationRequestResponseCode.CannotApplyFile;
    }

    public ClientRegistrationRequestResponseCode DoRegistrationByCertificateFile(string fileName)
    {
        object response;
        if (TryReadCertificate(fileName, RequestType.Registration, out response))
        {
            // The answer must carry Ok, and the save must succeed; anything else gives
            // CannotApplyFile.
            LocalRegistration registration = ClientRegistrationWorker.ToLocalRegistration((RegistrationResponse)response);
            if (registration.ClientResponseCode == ClientRegistrationResponseCode.Ok && StoreRegistration(registration))
            {
                return ClientRegistrationRequestResponseCode.Success;
            }
        }
        return ClientRegistrationRequestResponseCode.CannotApplyFile;
    }

    /// <summary>
    /// Only a registered product can apply a renewal answer.
    /// </summary>
    public ClientRenewalRequestResponseCode DoRenewalByCertificateFile(string fileName)
    {
        object response;
        // IsRegistered is checked first, so the file is never read for an unregistered product.
        if (IsRegistered && TryReadCertificate(fileName, RequestType.Renewal, out response))
        {
            LocalRenewal renewal = ClientRenewalWorker.ToLocalRenewal((RenewalResponse)response);
            if (renewal.ClientResponseCode == ClientRenewalResponseCode.Ok)
            {
                // ApplyRenewal receives the cached _registration object itself.
                LicenseRegistrationService.ApplyRenewal(_options, _registration, renewal);
                return ClientRenewalRequestResponseCode.Success;
            }
        }
        return ClientRenewalRequestResponseCode.CannotApplyFile;
    }

    private ConnectionAndProtection NewConnection()
    {
        // A new connection is built on each call, so it always uses the current ProxySettings.
        return new ConnectionAndProtection(_options.PlatformType, ProxySettings);
    }

    private LicenseRegistrationService NewRegistrationService()
    {
        // Only DoNotShow gives true; a null ShowActivationType compares unequal and gives false.
        return new LicenseRegistrationService(SoftwareName, Settings.HowToClose,
            Settings.ShowActivationType == ShowActivationPopupType.DoNotShow);
    }

    private ActivationRequest NewActivationRequest()
    {
        return new ActivationRequest() { CurrentBindings = _bindings };
    }

    private static string WithoutSeparators(string code)
    {
        // Only dashes and white space are removed; other characters stay, so "ab-12 cd" becomes
        // "ab12cd".
        return LicenseCodeFormat.IgnoredCharacters.Replace(code, string.Empty);
    }

    /// <summary>
    /// Stores the trial that the server granted for this computer's bindings.
    /// </summary>
    private ClientActivationResponseCode ApplyActivation(ActivationResponse response)
    {
        // The record pairs the current bindings with the server's trial end and launch limit.
        LocalActivation activation = new LocalActivation() { CurrentBindings = _bindings, TrialEnd = response.TrialEnd, LaunchLimit = response.LaunchLimit };
        // A failed save leaves the previous _activation in place.
        if (!new LocalActivationStore(_options.PlatformType, _options.Version).Save(_key, activation)) return ClientActivationResponseCode.CannotActivate;
        _activation = activation;
        // The check runs after caching, so IsTrialExpired sees the new record. The launch count
        // from construction still applies, so a new limit at or below that count is expired at
        // once.
        return IsTrialExpired ? ClientActivationResponseCode.TrialIsExpired : ClientActivationResponseCode.Success;
    }

    private bool StoreRegistration(LocalRegistration registration)
    {
        if (!new LocalRegistrationStore(_options.PlatformType, _options.Version).Save(_key, registration)) return false;
        _registration = registration;
        return true;
    }

    private bool SaveCertificate(string fileName, RequestType requestType, RequestBase request)
    {
        try
        {
            // The request data is built from the server key and the product version only; the AES
            // key takes no part.
            byte[] data = ConnectionAndProtection.BuildRequestData(requestType, request, _serverKey, _options.Version);
            // One entry named after the request type, for example "Activation"; File.Create
            // overwrites an existing file.
            using (ZipArchive archive = new ZipArchive(File.Create(fileName), ZipArchiveMode.Create))
            using (Stream stream = archive.CreateEntry(requestType.ToString()).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }
        catch (Exception)
        {
            // Any exception, from building the data or from writing the file, is returned as
            // false.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Opens the answer in the archive's first entry. False when the file is missing, is no archive
    /// or holds no answer of this type under the project's key.
    /// </summary>
    private bool TryReadCertificate(string fileName, RequestType requestType, out object response)
    {
        response = null;
        try
        {
            // Only the first entry is read, whatever its name; an archive with no entries throws,
            // and the result is false.
            using (ZipArchive archive = new ZipArchive(File.OpenRead(fileName), ZipArchiveMode.Read))
            using (Stream stream = archive.Entries[0].Open())
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                // The expected request type is passed on, so an answer of another type does not
                // open.
                return ConnectionAndProtection.OpenResponseData(requestType, buffer.ToArray(), _key, out response);
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}

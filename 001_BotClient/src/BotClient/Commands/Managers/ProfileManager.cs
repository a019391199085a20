/*
 * Keeps one ServicesController per profile, keyed by profile name, on top of LandeRo's profile
 * store through its GetProfiles, UpdateOrSaveProfile and RemoveProfile calls. Loading at
 * construction, and each successful add, starts a separate thread that calls TryConnect on the new
 * controller. The constructor and TryAddProfile therefore return without waiting for it. Removal
 * stops the controller's notifications and disconnects it before RemoveProfile is called.
 */
using TorviNex.Client;
using TorviNex.Exchanges.Binance;
using TorviNex.Messangers;
using LandeRo;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace TorviNex.Commands.Managers;

public sealed class ProfileManager : Manager
{
    /// <summary>
    /// Rebuilt from the controllers and sorted by name on each read.
    /// </summary>
    public IEnumerable<ProfileRecord> Profiles { get => _servicesControllers.Select(x => x.Value.Profile).OrderBy(x => x.Name); }
    public IEnumerable<ServicesController> ServicesControllers { get => _servicesControllers.Values; }

    /// <summary>
    /// Keys use the dictionary's default case-sensitive comparison, while GetNewProfile compares
    /// names ignoring case.
    /// </summary>
    private readonly ConcurrentDictionary<string, ServicesController> _servicesControllers = new();
    private readonly LandeRo.Managers.ProfileManager _profileManager;
    private CancellationTokenSource _cancellation = new();

    public ProfileManager(string path, BotController botController) : base(botController)
    {
        _profileManager = new(path);
        foreach (var profile in _profileManager.GetProfiles())
        {
            _servicesControllers.TryAdd(profile.Name, new ServicesController(profile, _botController));

            new Thread(() => _servicesControllers[profile.Name].TryConnect()).Start();
        }

        
    }

    public bool TryGetServicesController(string profileName, [MaybeNullWhen(false)] out ServicesController servicesController) 
        => _servicesControllers.TryGetValue(profileName, out servicesController);

    public ProfileRecord GetNewProfile(string name)
    {
        // Example: with "main" taken, the count is 1 and the base stays "main", so the loop tries
        // "main_2", then "main_3" while that is taken. A name such as "bot-1" keeps only "bot"
        // before the suffix.
        var similarProfilesCount = Profiles.Count(profile => string.Equals(profile.Name, name, StringComparison.CurrentCultureIgnoreCase));
        if (similarProfilesCount > 0)
        {
            var baseName = name.Split('-', '_')[0];
            do
            {
                name = $"{baseName}_{++similarProfilesCount}";
            }
            while (Profiles.Any(profile => string.Equals(profile.Name, name, StringComparison.CurrentCultureIgnoreCase)));
        }

        // The record starts with a blank token, localhost on port 4242, Binance and client-only
        // launch mode. It is only kept once it is passed to TryAddProfile.
        return new ProfileRecord(string.Empty)
        {
            Name = name,
            clientToken = string.Empty,
            coreBindAddress = "localhost",
            clientExchange = LandeRo.Types.ExchangeType.BINANCE,
            coreBindPort = 4242,
            launchMode = LandeRo.Types.LaunchMode.RUN_CLIENT_ONLY
        };
    }

    public bool ExistProfile(string profileNames)
    {
        if (string.IsNullOrEmpty(profileNames))
        {
            MTLogger.Error($"Profile is empty");
            return false;
        }

        return _servicesControllers.ContainsKey(profileNames);
    }

    public bool TryGetProfile(string profileName, [MaybeNullWhen(false)] out ProfileRecord profile)
    {
        profile = null;

        if (_servicesControllers.TryGetValue(profileName, out var serviceController))
            profile = serviceController.Profile;

        return profile != null;
    }

    public bool TryAddProfile(ProfileRecord profile)
    {
        // UpdateOrSaveProfile runs before the in-memory check. An already present name still
        // reaches the store there, while the method returns false.
        _profileManager.UpdateOrSaveProfile(profile, string.Empty);

        if (_servicesControllers.TryAdd(profile.Name, new(profile, _botController)))
        {
            new Thread(() => _servicesControllers[profile.Name].TryConnect()).Start();
            return true;
        }

        return false;
    }

    public bool TryRemoveProfile(ProfileRecord profile)
        => TryRemoveProfile(profile.Name);

    public bool TryRemoveProfile(string profileName)
    {
        if (string.IsNullOrEmpty(profileName))
        {
            MTLogger.Error($"Profile name is empty");
            return false;
        }

        // Removal from the dictionary comes first, so a second call for the same name returns
        // false without reaching the store.
        if (!_servicesControllers.TryRemove(profileName, out var serviceController))
            return false;

        serviceController.StopNotification();
        serviceController.Disconnect();

        // The result is whatever RemoveProfile returns. The controller has already been removed
        // and disconnected either way.
        return _profileManager.RemoveProfile(serviceController.Profile);
    }

    public void StopNotification()
    {
        foreach (var item in _servicesControllers)
            item.Value.StopNotification();
    }
}

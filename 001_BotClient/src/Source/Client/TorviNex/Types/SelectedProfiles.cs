/*
 * Keeps the selected profiles as a map from name to exchange type and updates it from user text. A
 * comma- or space-separated list toggles each named profile, "all" selects every profile or clears
 * the selection, and a single name replaces the selection. When isSameExchange is set, the
 * selection is kept to one exchange, and named profiles on other exchanges are reported back
 * rather than added.
 */
using TorviNex.Utils;
using LandeRo;
using LandeRo.Types;

namespace TorviNex.Types;
public sealed class SelectedProfiles : IDisposable {
  public Dictionary<string, ExchangeType> profiles {
    get; private set;
  }

  /// <summary>
  /// The names are sorted with the default string comparer before joining, so the result does not
  /// depend on the order in which they were selected.
  /// </summary>
  public string ProfileNames => profiles.Keys.OrderBy(x => x).Join();

  /// <summary>
  /// An empty selection yields the enum default rather than throwing.
  /// </summary>
  public ExchangeType FirstExchangeType => profiles.Count == 0 ? default : profiles.First().Value;

  public SelectedProfiles() {
    profiles = new();
  }
  public SelectedProfiles(Dictionary<string, ExchangeType> list) {
    // This copies the given map, so later changes to the caller's dictionary do not affect this
    // selection.
    profiles = new Dictionary<string, ExchangeType>(list);
  }

  public void Rewrite(SelectedProfiles selectedProfiles) {
    Rewrite(selectedProfiles.profiles);
  }
  public void Rewrite(Dictionary<string, ExchangeType> profiles) {
    this.profiles.Clear();
    foreach(KeyValuePair<string, ExchangeType> pair in profiles)
      this.profiles.TryAdd(pair.Key, pair.Value);
  }
  public void Remove(string profileName) {
    profiles.Remove(profileName);
  }

  /// <summary>
  /// Name matching is case-sensitive here, unlike the "all" keyword and TrySelectProfile. For text
  /// "a,b c" with {a} selected, a is removed, b is added, and "c" comes back in incorectProfiles.
  /// Both out sequences are lazy queries, and both are null in the "all" case.
  /// </summary>
  public void AddList(string text, IEnumerable<ProfileRecord> profiles, out IEnumerable<ProfileRecord> otherExchangeProfiles, out IEnumerable<string> incorectProfiles, bool isSameExchange = false) {
    otherExchangeProfiles = null;
    incorectProfiles = null;
    if(text.Equals("all", StringComparison.InvariantCultureIgnoreCase)) {
      SetAll(profiles, isSameExchange);
      return;
    }

    string[] textProfiles = text.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
    profiles = profiles.Where(x => textProfiles.Contains(x.Name));
    incorectProfiles = textProfiles.Except(profiles.Select(x => x.Name));

    // The target exchange is the current selection's first exchange, or else the first match's
    // exchange. Matches on other exchanges go out through otherExchangeProfiles and are not
    // toggled.
    if(isSameExchange) {
      ClearIfOne(profiles);
      ExchangeType exchangeType = Exchange(profiles);
      otherExchangeProfiles = profiles.Where(profile => profile.clientExchange != exchangeType);
      profiles = profiles.Except(otherExchangeProfiles);
    }

    foreach(ProfileRecord pr in profiles)
      AddOrDelete(pr);
  }

  /// <summary>
  /// Replaces the whole selection with the first case-insensitive name match. Otherwise it returns
  /// false and leaves the selection unchanged.
  /// </summary>
  public bool TrySelectProfile(string text, IEnumerable<ProfileRecord> profiles) {
    if(profiles.Any(x => string.Equals(x.Name, text, StringComparison.InvariantCultureIgnoreCase))) {
      this.profiles.Clear();
      TryAdd(profiles.First(x => string.Equals(x.Name, text, StringComparison.InvariantCultureIgnoreCase)));
      return true;
    }
    return false;
  }

  private void SetAll(IEnumerable<ProfileRecord> profiles, bool isSameExchange = false) {
    if(isSameExchange) {
      ClearIfOne(profiles);
      ExchangeType exchange = Exchange(profiles);
      profiles = profiles.Where(x => x.clientExchange == exchange);
    }

    // Only the counts are compared, so with 3 selected and 3 candidates the selection clears even
    // if the names differ.
    if(this.profiles.Count == profiles.Count()) {
      this.profiles.Clear();
      return;
    }

    // ToDictionary throws on duplicate profile names. It also replaces the map instance instead of
    // filling the existing one.
    this.profiles = profiles.ToDictionary(x => x.Name, x => x.clientExchange);
  }
  private void AddOrDelete(ProfileRecord profile) {
    if(profile == null)
      return;
    if(!TryRemove(profile))
      TryAdd(profile);
  }
  /// <summary>
  /// A lone selection that sits on another exchange than a lone candidate is dropped, so the
  /// exchange can be switched.
  /// </summary>
  private void ClearIfOne(IEnumerable<ProfileRecord> profiles) {
    if(this.profiles.Count == 1 && profiles.Count() == 1 && this.profiles.First().Value != profiles.First().clientExchange)
      this.profiles.Clear();
  }
  private bool TryAdd(ProfileRecord profile) {
    if(profiles.ContainsKey(profile.Name))
      return false;

    profiles.Add(profile.Name, profile.clientExchange);
    return true;
  }
  private bool TryRemove(ProfileRecord profile) {
    if(profiles.ContainsKey(profile.Name)) {
      profiles.Remove(profile.Name);
      return true;
    }
    return false;
  }
  private ExchangeType Exchange(IEnumerable<ProfileRecord> profiles) {
    if(this.profiles.Count > 0)
      return this.profiles.First().Value;

    if(profiles.Any())
      return profiles.First().clientExchange;

    return default;
  }

  /// <summary>
  /// Dispose only empties the map; the instance can still be used afterwards.
  /// </summary>
  public void Dispose() {
    profiles.Clear();
  }
}

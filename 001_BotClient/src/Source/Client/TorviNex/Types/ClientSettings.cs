using LandeRo.Network;

namespace TorviNex.Types;
public sealed class ClientSettings(NotificationData settings) {
  public Dictionary<string, NetworkData> GetUpdateProfilesData(IEnumerable<string> profiles) =>
    new() { { string.Join(", ", profiles), settings } };
}

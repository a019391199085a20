// Stand-in for the trading Core service: what one profile's Core holds in memory.
using LandeRo.Types;

namespace Core
{
    public class CoreState
    {
        public string ProfileName { get; }
        public ExchangeType Exchange { get; }
        public long StartTime { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public CoreState(string profileName, ExchangeType exchange)
        {
            ProfileName = profileName;
            Exchange = exchange;
        }
    }
}

// Stand-in for the trading Core service: reports, profile settings and signals of the profile's CoreState.
using LandeRo.Network;
using LandeRo.Utils;

namespace Core
{
    public class ProfileHandlers
    {
        private static readonly char[] Separators = { ',', ' ' };

        private readonly CoreState _state;

        public ProfileHandlers(CoreState state)
        {
            _state = state;
        }

        // Reports closed in [unixTimeFrom, unixTimeTo] (no upper bound when 0), of the markets (all when none), whose symbol
        // or quote asset is (or with notSymbols is not) in symbolsFilter and whose comment names (not) one of algoNamesFilter
        public ReportListData ReportList(ReportRequestData request)
        {
            var symbols = (request.symbolsFilter ?? "").ToLower().Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            var algoNames = (request.algoNamesFilter ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            var result = new ReportListData();
            foreach (var report in _state.Reports)
            {
                if (report.reportTime < request.unixTimeFrom || request.unixTimeTo > 0 && report.reportTime > request.unixTimeTo)
                {
                    continue;
                }
                if (request.marketTypes?.Count > 0 && !request.marketTypes.Contains(report.marketType))
                {
                    continue;
                }
                _state.TryGetPair(report.marketType, report.symbol, out var pair);
                if (symbols.Length > 0 && symbols.Any(x => x == report.symbol || x == pair?.quoteAsset) == request.notSymbols)
                {
                    continue;
                }
                if (algoNames.Length > 0 && algoNames.Any(x => (report.orderInfo.orderComment ?? "").Contains(x, StringComparison.OrdinalIgnoreCase)) == request.notAlgoNames)
                {
                    continue;
                }

                result.reports.Add(report);
                result.total += report.profitUSDT;
            }
            result.orderCount = result.reports.Count;
            return result;
        }

        // Get or update; the profile name "" means this Core's own profile. Always succeeds with the whole map.
        public ProfileSettingsData ProfileSettings(ProfileSettingsData request)
        {
            if (request.Command != ProfileSettingsCommand.UPDATE_PROFILE_REQUEST)
            {
                return ProfileSettingsData.CreateGetProfileResponse(_state.ProfileName, _state.Settings);
            }

            foreach (var (key, value) in request.Updated ?? new Dictionary<string, string>())
            {
                _state.SettingsMap[key] = value;
            }
            foreach (var key in request.Deleted ?? new HashSet<string>())
            {
                _state.SettingsMap.TryRemove(key, out _);
            }
            return ProfileSettingsData.CreateUpdateProfileResponse(true, _state.ProfileName, _state.Settings);
        }

        public void Signal(SignalData signal)
        {
            _state.Signals.Add(signal);
            Console.WriteLine($"[{_state.ProfileName}] signal {signal.orderSide} {signal.symbol} ({signal.marketType}, channel {signal.channelId})");
        }
    }
}

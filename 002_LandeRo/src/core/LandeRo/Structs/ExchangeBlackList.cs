/*
 * Keeps a time-bounded blacklist at three levels: whole market types, quote assets per market
 * type, and symbols per market type. Each entry carries an optional start and end timestamp.
 * Entries arrive from serialized profile settings, another blacklist, JSON change sets or single
 * add/remove calls, and each passes a validity check before an AddOrUpdate method either raises an
 * add event at once or schedules one for its start time, and, when a settings updater was
 * supplied, schedules removal at its end time. One scheduled action per level and purpose lives
 * under a fixed key; when it runs it scans the whole level, handles due entries and reschedules
 * itself for the nearest remaining time. Add and remove events are queued and raised in order on a
 * background thread, and after invalid entries are dropped or expired ones removed the current
 * contents are written back to the profile settings as JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using LandeRo;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Structs
{
    /// <summary>
    /// Market-level entries outrank quote and symbol entries: the query and confirmation methods
    /// treat a market that is in range as blocking every quote and symbol under it.
    /// </summary>
    public class ExchangeBlackList
    {
        /// <summary>
        /// Public and mutable; values are FilterTimeStamp objects that the AddOrUpdate methods
        /// change in place, so a reference taken from here sees later range changes.
        /// </summary>
        public readonly ConcurrentDictionary<MarketType, FilterTimeStamp> MarketTypesFilter = new();
        /// <summary>
        /// Per-market inner maps are created on the first add for that market and dropped by
        /// RemoveQuote once their last asset is removed.
        /// </summary>
        public readonly ConcurrentDictionary<MarketType, ConcurrentDictionary<string, FilterTimeStamp>> QuotesFilter = new();
        public readonly ConcurrentDictionary<MarketType, ConcurrentDictionary<string, FilterTimeStamp>> SymbolsFilter = new();

        /// <summary>
        /// Keyed by the same strings used as profile-setting names; at most one pending action per
        /// key, holding the earliest end time requested so far.
        /// </summary>
        private readonly ConcurrentDictionary<string, ScheduledAction> _removeExpiredItemsScheduledActions = new();
        /// <summary>
        /// Same keys as the expiry actions, but timed by start timestamps so add events for future
        /// entries fire when those entries become active.
        /// </summary>
        private readonly ConcurrentDictionary<string, ScheduledAction> _matchInTimeRangeScheduledActions = new();

        /// <summary>
        /// Set by Init; when null, expiry actions are not scheduled and UpdateProfileSettings
        /// changes nothing. The first argument edits the settings object, the second is a
        /// completion callback.
        /// </summary>
        private Action<Action<ProfileSettings>, Action> _updateProfileSettingsAction;

        /// <summary>
        /// Event work is queued here and drained by a background thread; the flag below records
        /// whether a drain thread is currently running.
        /// </summary>
        private readonly ConcurrentQueue<Action> _onItemUpdateActions = new();
        private readonly AtomicBool _onItemUpdateActionsIsExecuting = new(false);
        
        /// <summary>
        /// Raised on the drain thread, not the caller's thread, when an entry without a start time
        /// is added or when a scheduled start time is reached.
        /// </summary>
        public event Action<BlackListFilterType, IBlackListAssetInfo> OnBlacklistItemAdd;
        /// <summary>
        /// Raised on the drain thread only after an entry was actually taken out of a filter map.
        /// </summary>
        public event Action<BlackListFilterType, IBlackListAsset> OnBlacklistItemRemove;
        
        private bool IsUpdateProfileSettingsAvailable => _updateProfileSettingsAction != null;
        /// <summary>
        /// Every range and validity check compares against this clock; only AddSymbolForTime
        /// derives its end time from DateTime.UtcNow instead.
        /// </summary>
        private static long TimeOffsetUtcNow => TimeOffset.UtcNow;

        /// <summary>
        /// The updater is stored first so the nested Init can already write settings back if a
        /// stored entry fails validation. Each setting holds a JSON array; a JSON null yields a
        /// null list, which the nested Init treats as an empty level.
        /// </summary>
        public void Init(ProfileSettings profileSettings, Action<Action<ProfileSettings>, Action> updateProfileSettingsAction = null)
        {
            _updateProfileSettingsAction = updateProfileSettingsAction;

            var marketTypesFilters = JsonConvert.DeserializeObject<List<FilterMarketType>>(profileSettings.BlackListMarketTypes);
            var quotesFilters = JsonConvert.DeserializeObject<List<FilterInfo>>(profileSettings.BlackListQuotes);
            var symbolsFilters = JsonConvert.DeserializeObject<List<FilterInfo>>(profileSettings.BlackListSymbols);

            Init(marketTypesFilters, quotesFilters, symbolsFilters);
        }

        /// <summary>
        /// Replaces all three levels: each map is cleared and refilled from its list after
        /// SortByExpirationTime. Entries rejected by IsTimeStampValid are left out, and if any
        /// were, all three settings are rewritten so the persisted JSON no longer holds them.
        /// </summary>
        public void Init(List<FilterMarketType> marketTypesFilter, List<FilterInfo> quotesFilterInfo, List<FilterInfo> symbolsFilterInfo)
        {
            var isFiltersValid = true;
            
            MarketTypesFilter.Clear();
            if (marketTypesFilter != null)
                foreach (var filterMarketType in marketTypesFilter.SortByExpirationTime())
                {
                    if (!AddOrUpdateMarketTypeFilter(filterMarketType.marketType, filterMarketType.FromTimeStamp, filterMarketType.ToTimeStamp))
                        isFiltersValid = false;
                }

            QuotesFilter.Clear();
            if (quotesFilterInfo != null)
                foreach (var filterInfo in quotesFilterInfo.SortByExpirationTime())
                {
                    if (!AddOrUpdateQuoteFilter(filterInfo.marketType, filterInfo.asset, filterInfo.FromTimeStamp, filterInfo.ToTimeStamp))
                        isFiltersValid = false;
                }

            SymbolsFilter.Clear();
            if (symbolsFilterInfo != null)
                foreach (var filterInfo in symbolsFilterInfo.SortByExpirationTime())
                {
                    if (!AddOrUpdateSymbolFilter(filterInfo.marketType, filterInfo.asset, filterInfo.FromTimeStamp, filterInfo.ToTimeStamp))
                        isFiltersValid = false;
                }

            // Example: a stored quote entry whose end time has already passed makes
            // AddOrUpdateQuoteFilter return false, so the rewrite stores the quote list without
            // it.
            if (!isFiltersValid) UpdateProfileSettings(BlackListFilterType.MARKET, BlackListFilterType.QUOTE, BlackListFilterType.SYMBOL);
        }

        /// <summary>
        /// Merges another blacklist into this one without clearing anything first; an entry with
        /// the same key takes the other list's range. Invalid ranges are skipped and cause a
        /// rewrite of all three settings.
        /// </summary>
        public void AddFilters(ExchangeBlackList blackList)
        {
            var isFiltersValid = true;

            foreach (var kvp in blackList.MarketTypesFilter.SortByExpirationTime())
            {
                var marketType = kvp.Key;
                var timeStamp = kvp.Value;

                // Checked here because the AddOrUpdate result is not used in these loops; the call
                // below returns false for the same entry and does not store it.
                if (!IsTimeStampValid(timeStamp.FromTimeStamp, timeStamp.ToTimeStamp))
                    isFiltersValid = false;

                AddOrUpdateMarketTypeFilter(marketType, timeStamp.FromTimeStamp, timeStamp.ToTimeStamp);
            }

            foreach (var (marketType, quotesKvp) in blackList.QuotesFilter.SortByExpirationTime())
            foreach (var (quoteAsset, timeStamp) in quotesKvp)
            {
                if (!IsTimeStampValid(timeStamp.FromTimeStamp, timeStamp.ToTimeStamp))
                    isFiltersValid = false;

                AddOrUpdateQuoteFilter(marketType, quoteAsset, timeStamp.FromTimeStamp, timeStamp.ToTimeStamp);
            }

            foreach (var (marketType, symbolsKvp) in blackList.SymbolsFilter.SortByExpirationTime())
            foreach (var (symbol, timeStamp) in symbolsKvp)
            {
                if (!IsTimeStampValid(timeStamp.FromTimeStamp, timeStamp.ToTimeStamp))
                    isFiltersValid = false;

                AddOrUpdateSymbolFilter(marketType, symbol, timeStamp.FromTimeStamp, timeStamp.ToTimeStamp);
            }

            if (!isFiltersValid) UpdateProfileSettings(BlackListFilterType.MARKET, BlackListFilterType.QUOTE, BlackListFilterType.SYMBOL);
        }

        /// <summary>
        /// Packs the current market types into a bit mask through ConvertToFilterMask, ignoring
        /// their time ranges.
        /// </summary>
        [Obsolete("Use MarketTypeFilterToList() instead or marketTypeFilter directly.")]
        public int marketsFilter => ConvertToFilterMask(MarketTypesFilter.Keys);

        /// <summary>
        /// Each set bit of the mask selects one market type, decoded by ConvertToFilterMarketTypes
        /// into entries with no time range.
        /// </summary>
        [Obsolete("Use Init(List<FilterMarketType>, List<FilterInfo>, List<FilterInfo>) instead.")]
        public void Init(int marketTypesFilter, List<FilterInfo> quoteFilterInfo, List<FilterInfo> symbolFilterInfo)
        {
            var marketTypes = ConvertToFilterMarketTypes(marketTypesFilter);
            Init(marketTypes, quoteFilterInfo, symbolFilterInfo);
        }

        /// <summary>
        /// Returns false only when the range is invalid. A new or changed entry goes on to event
        /// and scheduling; an unchanged range returns true at once without either, so applying the
        /// same settings again raises no duplicate add events.
        /// </summary>
        private bool AddOrUpdateMarketTypeFilter(MarketType marketType, long fromTimeStamp = 0, long toTimeStamp = 0)
        {
            if (!IsTimeStampValid(fromTimeStamp, toTimeStamp)) return false;

            if (!MarketTypesFilter.ContainsKey(marketType))
            {
                // A new entry is stored as a fresh FilterTimeStamp; an existing one below is
                // changed in place, so no new object replaces it.
                MarketTypesFilter[marketType] = new FilterTimeStamp
                {
                    FromTimeStamp = fromTimeStamp,
                    ToTimeStamp = toTimeStamp
                };
            }
            else
            {
                var data = MarketTypesFilter[marketType];
                if (fromTimeStamp == data.FromTimeStamp && toTimeStamp == data.ToTimeStamp) return true;

                data.FromTimeStamp = fromTimeStamp;
                data.ToTimeStamp = toTimeStamp;
            }

            // A nonzero start defers the add event to MarketTypesMatchInTimeRange at that time; a
            // start of zero means active now, so the event is raised immediately. A start already
            // in the past is scheduled for the current time by AddScheduledAction.
            if (fromTimeStamp != 0)
                AddScheduledAction(_matchInTimeRangeScheduledActions, "BlackList.MarketTypes",
                    MarketTypesMatchInTimeRange, fromTimeStamp, nameof(MarketTypesMatchInTimeRange));
            else TriggerOnBlacklistItemAdd(BlackListFilterType.MARKET, marketType, fromTime: fromTimeStamp, toTime: toTimeStamp);
            
            // Expiry is scheduled only when settings can be written back, since
            // RemoveExpiredMarketTypes persists after removing. An end of zero means no expiry.
            if (IsUpdateProfileSettingsAvailable && toTimeStamp != 0)
                AddScheduledAction(_removeExpiredItemsScheduledActions, "BlackList.MarketTypes",
                    RemoveExpiredMarketTypes, toTimeStamp, nameof(RemoveExpiredMarketTypes));

            return true;
        }

        /// <summary>
        /// Blocks a symbol from now until now plus the given span: the start is 0, so the add event
        /// fires at once, and the end is a Unix-millisecond time. Example: a five-minute span gives
        /// an end 300000 ms after the current time. The add result is not checked.
        /// </summary>
        public void AddSymbolForTime(MarketType marketType, string symbol, TimeSpan time, bool updateProfileSettings = false)
        {
            var toTimeStamp = DateTime.UtcNow.Add(time).ToUnixTimeMilliseconds();
            AddOrUpdateSymbolFilter(marketType, symbol, 0, toTimeStamp);
            // Persists only the symbol level, and only when the caller asks for it.
            if (updateProfileSettings) UpdateProfileSettings(BlackListFilterType.SYMBOL);
        }

        /// <summary>
        /// Same flow as the market version one level deeper: the market's inner map is created when
        /// missing, then the asset entry is created, or changed in place when its range differs.
        /// </summary>
        private bool AddOrUpdateQuoteFilter(MarketType marketType, string quoteAsset, long fromTimeStamp = 0, long toTimeStamp = 0)
        {
            if (!IsTimeStampValid(fromTimeStamp, toTimeStamp)) return false;

            if (!QuotesFilter.ContainsKey(marketType))
                QuotesFilter[marketType] = new ConcurrentDictionary<string, FilterTimeStamp>();

            if (!QuotesFilter[marketType].ContainsKey(quoteAsset))
            {
                QuotesFilter[marketType][quoteAsset] = new FilterTimeStamp
                {
                    FromTimeStamp = fromTimeStamp,
                    ToTimeStamp = toTimeStamp
                };
            }
            else
            {
                var data = QuotesFilter[marketType][quoteAsset];
                if (fromTimeStamp == data.FromTimeStamp && toTimeStamp == data.ToTimeStamp) return true;

                data.FromTimeStamp = fromTimeStamp;
                data.ToTimeStamp = toTimeStamp;
            }

            // Future starts defer the add event to QuotesMatchInTimeRange; a start of zero raises
            // it now, as in the market version.
            if (fromTimeStamp != 0)
                AddScheduledAction(_matchInTimeRangeScheduledActions, "BlackList.Quotes",
                    QuotesMatchInTimeRange, fromTimeStamp, nameof(QuotesMatchInTimeRange));
            else TriggerOnBlacklistItemAdd(BlackListFilterType.QUOTE, marketType, quoteAsset, fromTimeStamp, toTimeStamp);

            // Quote expiry shares one schedule key, so an earlier end replaces the pending action
            // and a later one is picked up when that action reschedules itself.
            if (IsUpdateProfileSettingsAvailable && toTimeStamp != 0)
                AddScheduledAction(_removeExpiredItemsScheduledActions, "BlackList.Quotes",
                    RemoveExpiredQuotes, toTimeStamp, nameof(RemoveExpiredQuotes));

            return true;
        }

        /// <summary>
        /// Mirror of AddOrUpdateQuoteFilter over SymbolsFilter, with the symbol schedule keys and
        /// callbacks.
        /// </summary>
        private bool AddOrUpdateSymbolFilter(MarketType marketType, string symbol, long fromTimeStamp = 0, long toTimeStamp = 0)
        {
            if (!IsTimeStampValid(fromTimeStamp, toTimeStamp)) return false;

            if (!SymbolsFilter.ContainsKey(marketType))
                SymbolsFilter[marketType] = new ConcurrentDictionary<string, FilterTimeStamp>();

            if (!SymbolsFilter[marketType].ContainsKey(symbol))
            {
                SymbolsFilter[marketType][symbol] = new FilterTimeStamp
                {
                    FromTimeStamp = fromTimeStamp,
                    ToTimeStamp = toTimeStamp
                };
            }
            else
            {
                var data = SymbolsFilter[marketType][symbol];
                if (fromTimeStamp == data.FromTimeStamp && toTimeStamp == data.ToTimeStamp) return true;

                data.FromTimeStamp = fromTimeStamp;
                data.ToTimeStamp = toTimeStamp;
            }

            if (fromTimeStamp != 0)
                AddScheduledAction(_matchInTimeRangeScheduledActions, "BlackList.Symbols",
                    SymbolsMatchInTimeRange, fromTimeStamp, nameof(SymbolsMatchInTimeRange));
            else TriggerOnBlacklistItemAdd(BlackListFilterType.SYMBOL, marketType, symbol, fromTimeStamp, toTimeStamp);

            if (IsUpdateProfileSettingsAvailable && toTimeStamp != 0)
                AddScheduledAction(_removeExpiredItemsScheduledActions, "BlackList.Symbols",
                    RemoveExpiredSymbols, toTimeStamp, nameof(RemoveExpiredSymbols));

            return true;
        }

        /// <summary>
        /// Applies a change set keyed by the three setting names. For each key present, its JSON
        /// list becomes the full new contents of that level: listed entries are added or updated,
        /// missing ones are removed with remove events. Names in deletedFilters clear their whole
        /// level. If any list held an invalid range or deserialized to null, all three settings are
        /// rewritten.
        /// </summary>
        public void UpdateFilters(Dictionary<string, string> updatedFilters, HashSet<string> deletedFilters)
        {
            var isFiltersValid = true;
            
            if (updatedFilters.TryGetValue("BlackList.MarketTypes", out var updatedFilterJson))
                if (!UpdateFilter(updatedFilterJson, MarketTypesFilter,
                        (market, _, fromTime, toTime) => AddOrUpdateMarketTypeFilter(market, fromTime, toTime),
                        (market, _) => RemoveMarketType(market)))
                    isFiltersValid = false;

            if (updatedFilters.TryGetValue("BlackList.Quotes", out updatedFilterJson))
                if (!UpdateFilter(updatedFilterJson, QuotesFilter,
                        AddOrUpdateQuoteFilter, RemoveQuote))
                    isFiltersValid = false;

            if (updatedFilters.TryGetValue("BlackList.Symbols", out updatedFilterJson))
                if (!UpdateFilter(updatedFilterJson, SymbolsFilter,
                        AddOrUpdateSymbolFilter, RemoveSymbol))
                    isFiltersValid = false;

            // Deletions run after updates, so a level named in both ends up empty. Clearing goes
            // straight to the map, so no remove events are raised here.
            foreach (var deletedFilter in deletedFilters)
            {
                if (deletedFilter.Equals("BlackList.MarketTypes"))
                    MarketTypesFilter.Clear();

                if (deletedFilter.Equals("BlackList.Quotes"))
                    QuotesFilter.Clear();

                if (deletedFilter.Equals("BlackList.Symbols"))
                    SymbolsFilter.Clear();
            }

            if (!isFiltersValid)
                UpdateProfileSettings(BlackListFilterType.MARKET, BlackListFilterType.QUOTE, BlackListFilterType.SYMBOL);
        }

        /// <summary>
        /// Shorthand with no range: adding blocks the market from now with no expiry.
        /// </summary>
        public void UpdateMarketType(MarketType marketType, bool isAdded)
        {
            UpdateMarketType(marketType, 0, 0, isAdded);
        }

        /// <summary>
        /// isAdded picks add-or-update or remove; the add result is discarded, so an invalid range
        /// leaves the map unchanged and triggers no settings rewrite.
        /// </summary>
        public void UpdateMarketType(MarketType marketType, long fromTimeStamp, long toTimeStamp, bool isAdded)
        {
            UpdateFilter(isAdded,
                () => AddOrUpdateMarketTypeFilter(marketType, fromTimeStamp, toTimeStamp),
                () => RemoveMarketType(marketType));
        }

        /// <summary>
        /// Shorthand for a quote with no start or end.
        /// </summary>
        public void UpdateQuote(MarketType marketType, string assetName, bool isAdded)
        {
            UpdateQuote(marketType, assetName, 0, 0, isAdded);
        }

        /// <summary>
        /// Same dispatch as UpdateMarketType for one quote asset; removing a missing asset does
        /// nothing.
        /// </summary>
        public void UpdateQuote(MarketType marketType, string assetName, long fromTimeStamp, long toTimeStamp, bool isAdded)
        {
            UpdateFilter(isAdded,
                () => AddOrUpdateQuoteFilter(marketType, assetName, fromTimeStamp, toTimeStamp),
                () => RemoveQuote(marketType, assetName));
        }

        /// <summary>
        /// Shorthand for a symbol with no start or end.
        /// </summary>
        public void UpdateSymbol(MarketType marketType, string symbol, bool isAdded)
        {
            UpdateSymbol(marketType, symbol, 0, 0, isAdded);
        }

        /// <summary>
        /// Same dispatch as UpdateMarketType for one symbol; removing a missing symbol does
        /// nothing.
        /// </summary>
        public void UpdateSymbol(MarketType marketType, string symbol, long fromTimeStamp, long toTimeStamp, bool isAdded)
        {
            UpdateFilter(isAdded,
                () => AddOrUpdateSymbolFilter(marketType, symbol, fromTimeStamp, toTimeStamp),
                () => RemoveSymbol(marketType, symbol));
        }

        /// <summary>
        /// Shared dispatcher for the single-item Update methods.
        /// </summary>
        private static void UpdateFilter(bool isAdded, Func<bool> addOrUpdateAction, Action removeAction)
        {
            if (isAdded) addOrUpdateAction.Invoke();
            else removeAction.Invoke();
        }

        /// <summary>
        /// Updates filter with the given list of filter info, device by filter dictionary. If the filter is not in the list anymore, removes it from the filter dictionary.
        /// </summary>
        /// <param name="filterJson">List of FilterInfo</param>
        /// <param name="filterDictionary">Content of filter</param>
        /// <param name="addOrUpdateAction">Parameter list -> market, asset, fromTime, toTime</param>
        /// <param name="removeAction">Parameter list -> market, asset</param>
        private static bool UpdateFilter<T>(string filterJson, IReadOnlyDictionary<MarketType, T> filterDictionary, Func<MarketType, string, long, long, bool> addOrUpdateAction, Action<MarketType, string> removeAction)
        {
            // Stays true unless an add callback reports an invalid range; a null list returns
            // false at once, before any removal, so the existing level is kept.
            var isFilterValid = true;

            try
            {
                var filtersInfo = JsonConvert.DeserializeObject<List<FilterInfo>>(filterJson);
                if (filtersInfo == null) return false;

                foreach (var filterInfo in filtersInfo.SortByExpirationTime())
                {
                    if (!addOrUpdateAction.Invoke(filterInfo.marketType, filterInfo.asset, filterInfo.FromTimeStamp, filterInfo.ToTimeStamp))
                        isFilterValid = false;
                }

                // Removal pass; the value type T decides how entries are matched against the new
                // list. Removing while enumerating is allowed on ConcurrentDictionary.
                foreach (var (market, assetsKvp) in filterDictionary)
                {
                    switch (assetsKvp)
                    {
                        // Quote and symbol levels: each asset not listed for its market is
                        // removed. Example: market M holds assets A and B, and the new JSON lists
                        // only M/A, so B is removed and its remove event fires.
                        case IDictionary<string, FilterTimeStamp> assetsDictionary:
                        {
                            foreach (var assetKvp in assetsDictionary)
                                if (!filtersInfo.Exists(f => f.marketType == market && f.asset == assetKvp.Key))
                                    removeAction.Invoke(market, assetKvp.Key);
                            break;
                        }

                        default:
                        {
                            // Market level, where T is FilterTimeStamp: the market is removed when
                            // no list entry names it; the null asset is ignored by the market
                            // adapter.
                            if (!filtersInfo.Exists(f => f.marketType == market))
                                removeAction.Invoke(market, null);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown, so malformed JSON aborts UpdateFilters before the remaining
                // levels and deletions are applied.
                MTLogger.Error(e, $"An error occurred in {nameof(UpdateFilter)} method", nameof(UpdateFilter));
                throw;
            }

            return isFilterValid;
        }

        /// <summary>
        /// Serializes the requested levels into the settings object inside the updater callback.
        /// The result is true only if the completion callback runs before the updater returns; with
        /// no updater set it stays false.
        /// </summary>
        private bool UpdateProfileSettings(params BlackListFilterType[] filterTypes)
        {
            var result = false;
            _updateProfileSettingsAction?.Invoke(settings =>
            {
                foreach (var filterType in filterTypes)
                    switch (filterType)
                    {
                        case BlackListFilterType.MARKET:
                            settings.BlackListMarketTypes = JsonConvert.SerializeObject(MarketTypeFilterToList());
                            break;
                        case BlackListFilterType.QUOTE:
                            settings.BlackListQuotes = JsonConvert.SerializeObject(QuoteFilterToList());
                            break;
                        case BlackListFilterType.SYMBOL:
                            settings.BlackListSymbols = JsonConvert.SerializeObject(SymbolFilterToList());
                            break;
                    }
            }, () => result = true);

            return result;
        }

        /// <summary>
        /// The ContainsKey check and the TryRemove result together make the remove event fire only
        /// when this call removed the entry.
        /// </summary>
        private void RemoveMarketType(MarketType marketType)
        {
            if (!MarketTypesFilter.ContainsKey(marketType)) return;
            
            if(MarketTypesFilter.TryRemove(marketType, out _))
                TriggerOnBlacklistItemRemove(BlackListFilterType.MARKET, marketType);
        }

        /// <summary>
        /// An unknown market or asset returns without an event. After a removal the market's inner
        /// map is dropped if it became empty.
        /// </summary>
        private void RemoveQuote(MarketType marketType, string assetName)
        {
            if (!QuotesFilter.TryGetValue(marketType, out var quotesDictionary)) 
                return;
            
            if (!quotesDictionary.ContainsKey(assetName)) 
                return;
            
            if(quotesDictionary.TryRemove(assetName, out _))
                TriggerOnBlacklistItemRemove(BlackListFilterType.QUOTE, marketType, assetName);

            if (QuotesFilter[marketType].Count == 0)
                QuotesFilter.TryRemove(marketType, out _);
        }

        /// <summary>
        /// Mirror of RemoveQuote for SymbolsFilter, dropping the market's inner map once its last
        /// symbol goes.
        /// </summary>
        private void RemoveSymbol(MarketType marketType, string symbol)
        {
            if (!SymbolsFilter.TryGetValue(marketType, out var symbolsDictionary)) 
                return;
            
            if (!symbolsDictionary.ContainsKey(symbol)) 
                return;
            
            if(symbolsDictionary.TryRemove(symbol, out _))
                TriggerOnBlacklistItemRemove(BlackListFilterType.SYMBOL, marketType, symbol);

            if (SymbolsFilter[marketType].Count == 0)
                SymbolsFilter.TryRemove(marketType, out _);
        }

        /// <summary>
        /// True only when the market entry exists and the current time lies within its range; an
        /// entry whose start is still ahead does not count yet.
        /// </summary>
        public bool IsMarketTypeFiltered(MarketType marketType)
        {
            return IsMarketFilterMatch(marketType);
        }

        private bool IsMarketFilterMatch(MarketType marketType)
        {
            // ContainsMarketType guards the indexer and makes UNKNOWN never count as filtered,
            // even if it is stored.
            return ContainsMarketType(marketType) && IsInTimeRange(MarketTypesFilter[marketType]);
        }

        /// <summary>
        /// A market match wins first; otherwise only that market's entry for the quote is checked.
        /// </summary>
        public bool IsQuoteFiltered(MarketType marketType, string quoteAsset)
        {
            if (IsMarketFilterMatch(marketType))
                return true;

            return IsQuoteFilterMatch(marketType, quoteAsset);
        }

        private bool IsQuoteFilterMatch(MarketType marketType, string quoteAsset)
        {
            return ContainsQuote(marketType, quoteAsset) && IsInTimeRange(QuotesFilter[marketType][quoteAsset]);
        }

        /// <summary>
        /// A market match wins first; otherwise only that market's entry for the symbol is checked.
        /// </summary>
        public bool IsSymbolFiltered(MarketType marketType, string symbol)
        {
            if (IsMarketFilterMatch(marketType))
                return true;

            return IsSymbolFilterMatch(marketType, symbol);
        }

        private bool IsSymbolFilterMatch(MarketType marketType, string symbol)
        {
            return ContainsSymbol(marketType, symbol) && IsInTimeRange(SymbolsFilter[marketType][symbol]);
        }

        /// <summary>
        /// Market first, then quote or symbol. Example: market not listed, quote listed with an end
        /// already past, symbol not listed gives false, because the quote's range check fails.
        /// </summary>
        public bool IsFiltered(MarketType marketType, string quoteAsset, string symbol)
        {
            if (IsMarketTypeFiltered(marketType))
                return true;

            return IsQuoteFilterMatch(marketType, quoteAsset) || IsSymbolFilterMatch(marketType, symbol);
        }

        private bool ContainsMarketType(MarketType marketType)
        {
            return marketType != MarketType.UNKNOWN && MarketTypesFilter.ContainsKey(marketType);
        }

        private bool ContainsQuote(MarketType marketType, string quoteAsset)
        {
            // The null test covers a null inner map stored directly through the public dictionary.
            return QuotesFilter.TryGetValue(marketType, out var quotesDictionary) &&
                   quotesDictionary != null && quotesDictionary.ContainsKey(quoteAsset);
        }

        private bool ContainsSymbol(MarketType marketType, string symbol)
        {
            return SymbolsFilter.TryGetValue(marketType, out var symbolsDictionary) &&
                   symbolsDictionary != null && symbolsDictionary.ContainsKey(symbol);
        }

        /// <summary>
        /// Both bounds are inclusive, and each applies only when HasFromTimeStamp or HasToTimeStamp
        /// reports it as set. Example: a range of 1000 to 2000 matches at 1000 and at 2000 but not
        /// at 2001.
        /// </summary>
        private static bool IsInTimeRange(FilterTimeStamp filterTimeStamp)
        {
            var timeOffsetUtcNow = TimeOffsetUtcNow;
            return (!filterTimeStamp.HasFromTimeStamp || timeOffsetUtcNow >= filterTimeStamp.FromTimeStamp) &&
                   (!filterTimeStamp.HasToTimeStamp || timeOffsetUtcNow <= filterTimeStamp.ToTimeStamp);
        }

        /// <summary>
        /// Checks, when an add event is handled, that it still means the target is newly blocked at
        /// that level. The event's market must equal the target market. A quote event counts only
        /// if the market itself is not blocked, and a symbol event only if neither the market nor
        /// the given quote is, so a consumer reacts once, at the highest level. Example: with
        /// market and quote both in range, a QUOTE event gives false and the MARKET event true.
        /// </summary>
        public bool IsItemAddEventConfirmed(BlackListFilterType filterType, IBlackListAsset blackListAsset, MarketType targetMarket, [CanBeNull] string targetQuote = null, [CanBeNull] string targetSymbol = null)
        {
            if (targetMarket != blackListAsset.MarketType) return false;
            return filterType switch
            {
                BlackListFilterType.MARKET => IsMarketFilterMatch(targetMarket),
                BlackListFilterType.QUOTE => targetQuote == blackListAsset.Asset && IsQuoteFilterMatch(targetMarket, targetQuote) && !IsMarketFilterMatch(targetMarket),
                BlackListFilterType.SYMBOL => targetSymbol == blackListAsset.Asset && IsSymbolFilterMatch(targetMarket, targetSymbol) && !IsMarketFilterMatch(targetMarket) && !(targetQuote != null && IsQuoteFilterMatch(targetMarket, targetQuote)),
                _ => throw new ArgumentOutOfRangeException(nameof(filterType), @"Invalid filter type."),
            };
        }

        /// <summary>
        /// Counterpart for remove events: true only when the target is no longer blocked at the
        /// event's level and no other level given (market, quote or symbol) still blocks it.
        /// Example: removing a symbol while its quote is still in range gives false. The MARKET
        /// case does not compare the event's asset.
        /// </summary>
        public bool IsItemRemoveEventConfirmed(BlackListFilterType filterType, IBlackListAsset blackListAsset, MarketType targetMarket, [CanBeNull] string targetQuote = null, [CanBeNull] string targetSymbol = null)
        {
            if (targetMarket != blackListAsset.MarketType) return false;
            return filterType switch
            {
                BlackListFilterType.MARKET => !IsMarketFilterMatch(targetMarket) &&
                                              !(targetQuote != null && IsQuoteFilterMatch(targetMarket, targetQuote)) &&
                                              !(targetSymbol != null && IsSymbolFilterMatch(targetMarket, targetSymbol)),

                BlackListFilterType.QUOTE => targetQuote == blackListAsset.Asset && !IsQuoteFilterMatch(targetMarket, targetQuote) && !IsMarketFilterMatch(targetMarket) &&
                                             !(targetSymbol != null && IsSymbolFilterMatch(targetMarket, targetSymbol)),

                BlackListFilterType.SYMBOL => targetSymbol == blackListAsset.Asset && !IsSymbolFilterMatch(targetMarket, targetSymbol) && !IsMarketFilterMatch(targetMarket) &&
                                              !(targetQuote != null && IsQuoteFilterMatch(targetMarket, targetQuote)),

                _ => throw new ArgumentOutOfRangeException(nameof(filterType), @"Invalid filter type."),
            };
        }

        /// <summary>
        /// Start must not be negative; end must be 0 (none) or later than the current time; when
        /// both are set, end must come after start. Examples: (0, 0) is valid and unbounded; (-1,
        /// 0) fails; an end already past fails; (2000, 1500) fails on order.
        /// </summary>
        private static bool IsTimeStampValid(long fromTimeStamp, long toTimeStamp)
        {
            var isFromTimeValid = fromTimeStamp >= 0;
            // Checked against the live clock, so an entry that was valid when saved is rejected
            // once its end has passed; this is how Init and AddFilters drop expired entries.
            var isToTimeValid = toTimeStamp == 0 || toTimeStamp > TimeOffsetUtcNow;
            var isToTimeHigherThanFromTime = fromTimeStamp == 0 || toTimeStamp == 0 || toTimeStamp > fromTimeStamp;
            return isFromTimeValid && isToTimeValid && isToTimeHigherThanFromTime;
        }

        /// <summary>
        /// Raw lookup with no range check: an entry is returned even if it is not yet active or
        /// already past its end.
        /// </summary>
        public bool TryGetFilterQuote(MarketType market, string quoteAsset, [MaybeNullWhen(false)] out FilterTimeStamp filter)
        {
            filter = null;
            return QuotesFilter.TryGetValue(market, out var value) &&
                   value.TryGetValue(quoteAsset, out filter);
        }

        /// <summary>
        /// Same raw lookup for symbols.
        /// </summary>
        public bool TryGetFilterSymbol(MarketType market, string symbol, out FilterTimeStamp filter)
        {
            filter = null;
            return SymbolsFilter.TryGetValue(market, out var value) &&
                   value.TryGetValue(symbol, out filter);
        }

        /// <summary>
        /// Raw market lookup; unlike IsMarketTypeFiltered it also returns UNKNOWN and out-of-range
        /// entries.
        /// </summary>
        public bool TryGetFilterMarket(MarketType market, out FilterTimeStamp data)
        {
            return MarketTypesFilter.TryGetValue(market, out data);
        }

        /// <returns>True if <see cref="ScheduledAction"/> was added, otherwise false.</returns>
        private static bool AddScheduledAction(ConcurrentDictionary<string, ScheduledAction> scheduledActions, string actionKey, Func<long, long> function, long timeSpan, string actionName)
        {
            // Non-positive times mean now. One action per key: when one is pending, a strictly
            // earlier time replaces it and a later or equal time is dropped, because the running
            // callback rescans the level and reschedules for the next time, so later items are
            // reached then. Example: pending at 5000, a request for 3000 replaces it; a request
            // for 7000 keeps 5000 and returns false.
            timeSpan = timeSpan <= 0 ? TimeOffsetUtcNow : timeSpan;
            
            if (scheduledActions.TryGetValue(actionKey, out var scheduledTime))
            {
                if (timeSpan < scheduledTime.Time) ReplaceScheduledAction(scheduledActions, actionKey, function, timeSpan, actionName);
                return false;
            }

            // A time already past is clamped to now, giving a zero delay.
            var scheduledTimeSpan = timeSpan > TimeOffsetUtcNow ? timeSpan : TimeOffsetUtcNow;
            long nextScheduledTimeSpan = 0;
            
            // The delay is the clamped time minus now, and the name combines the action name and
            // that time for the scheduler's records.
            var action = Executor.ScheduleAfter(() =>
            {
                try
                {
                    // The callback gets the requested time, not the clamped one, and returns the
                    // next time to run or 0 for none.
                    nextScheduledTimeSpan = function.Invoke(timeSpan);
                    MTLogger.Info($"ActionScheduler [UtcNow: {TimeOffsetUtcNow.ToDateTimeString()}] has [EXECUTED] the action [{actionName}] on time [" +
                                  $"{scheduledTimeSpan.ToDateTimeString()}]");
                }
                finally
                {
                    // In finally so the key is either rescheduled or freed even if the callback
                    // throws; a leftover entry would keep the key occupied and later requests
                    // would only replace it when earlier.
                    if (nextScheduledTimeSpan != 0) ReplaceScheduledAction(scheduledActions, actionKey, function, nextScheduledTimeSpan, actionName);
                    else RemoveScheduledAction(scheduledActions, actionKey);
                }
            }, TimeSpan.FromMilliseconds(scheduledTimeSpan - TimeOffsetUtcNow), $"{actionName}({scheduledTimeSpan})");

            // Recorded with the clamped time, which later requests for this key are compared
            // against.
            scheduledActions.TryAdd(actionKey, new ScheduledAction(action, scheduledTimeSpan));
            MTLogger.Info($"ActionScheduler [UtcNow: {TimeOffsetUtcNow.ToDateTimeString()}] has scheduled a [NEW] action [{actionName}] for [" +
                          $"{scheduledTimeSpan.ToDateTimeString()}]");
            return true;
        }

        /// <returns>True if <see cref="ScheduledAction"/> was removed or found, otherwise false.</returns>
        private static bool RemoveScheduledAction(ConcurrentDictionary<string, ScheduledAction> scheduledActions, string actionKey)
        {
            // Cancels the pending action before dropping the key; a missing key returns false.
            if (!scheduledActions.TryGetValue(actionKey, out var scheduledAction)) return false;
            scheduledAction.Action?.Cancel();
            scheduledActions.TryRemove(actionKey, out _);
            return true;
        }

        /// <summary>
        /// Moves a key to a new time: the old action is cancelled and removed, so
        /// AddScheduledAction finds no entry and schedules afresh.
        /// </summary>
        private static void ReplaceScheduledAction(ConcurrentDictionary<string, ScheduledAction> scheduledActions, string actionKey, Func<long, long> function, long timeSpan, string actionName)
        {
            RemoveScheduledAction(scheduledActions, actionKey);
            AddScheduledAction(scheduledActions, actionKey, function, timeSpan, actionName);
        }

        /// <summary>
        /// Cancels every pending action before emptying the map.
        /// </summary>
        private static void ClearScheduledActions(ConcurrentDictionary<string, ScheduledAction> scheduledActions)
        {
            foreach (var scheduledAction in scheduledActions.Values)
                scheduledAction.Action?.Cancel();

            scheduledActions.Clear();
        }

        /// <summary>
        /// Queues work and starts a drain thread only when this call changes the flag to true, so
        /// queued actions run one at a time in the order they were enqueued.
        /// </summary>
        private static void ScheduleAndExecuteQueueActions(ConcurrentQueue<Action> scheduledActions, AtomicBool isExecuting, Action action)
        {
            scheduledActions.Enqueue(action);
            if (!isExecuting.TryChangeTo(true)) return;
            new Thread(ExecuteNextAction)
            {
                Name = $"{nameof(ExchangeBlackList)}.{nameof(ScheduleAndExecuteQueueActions)}.{nameof(ExecuteNextAction)}"
            }.Start();
            return;

            void ExecuteNextAction()
            {
                while (scheduledActions.TryDequeue(out var action))
                    try
                    {
                        action?.Invoke();
                    }
                    catch (Exception e)
                    {
                        // A failing action is logged and the loop goes on with the next one.
                        MTLogger.Error(e, e.Message, nameof(ScheduleAndExecuteQueueActions));
                    }

                // The flag is cleared before the queue is checked again: an action enqueued after
                // the last dequeue but before this line saw the flag still set, started no thread,
                // and is picked up by this recheck, which recurses on the same thread.
                isExecuting.Value = false;

                if (!scheduledActions.IsEmpty && isExecuting.TryChangeTo(true))
                    ExecuteNextAction();
            }
        }

        #region RemoveExpiredItemsMethods

        /// <summary>
        /// Runs from the expiry schedule. Removes market entries whose end is at or before the
        /// given time and returns the smallest end still ahead, or 0 when none, which ends the
        /// schedule. Example: ends 100, 250 and 400 with a run at 100 remove the first and return
        /// 250.
        /// </summary>
        private long RemoveExpiredMarketTypes(long expireTimeSpan)
        {
            HashSet<MarketType> symbolsToRemove = null;
            long nextExpireTicks = 0;
            foreach (var (market, filter) in MarketTypesFilter)
                if (filter.HasToTimeStamp)
                {
                    if (filter.ToTimeStamp <= expireTimeSpan)
                        (symbolsToRemove ??= new HashSet<MarketType>()).Add(market);
                    else if (nextExpireTicks == 0 || filter.ToTimeStamp < nextExpireTicks)
                        nextExpireTicks = filter.ToTimeStamp;
                }

            // Removal happens after the scan so each entry's remove event comes from
            // RemoveMarketType.
            if (symbolsToRemove != null)
                foreach (var item in symbolsToRemove)
                    RemoveMarketType(item);

            // Written even when nothing was removed, so the settings match the map after every
            // run.
            UpdateProfileSettings(BlackListFilterType.MARKET);
            return nextExpireTicks;
        }

        /// <summary>
        /// Same as RemoveExpiredMarketTypes over every market's quote entries; RemoveQuote also
        /// drops inner maps that become empty.
        /// </summary>
        private long RemoveExpiredQuotes(long expireTimeSpan)
        {
            HashSet<(MarketType, string)> itemsToRemove = null;
            long nextExpireTicks = 0;
            foreach (var (market, quotesKvp) in QuotesFilter)
            foreach (var (asset, filter) in quotesKvp)
                if (filter.HasToTimeStamp)
                {
                    if (filter.ToTimeStamp <= expireTimeSpan)
                        (itemsToRemove ??= new HashSet<(MarketType, string)>()).Add((market, asset));
                    else if (nextExpireTicks == 0 || filter.ToTimeStamp < nextExpireTicks)
                        nextExpireTicks = filter.ToTimeStamp;
                }

            if (itemsToRemove != null)
                foreach (var item in itemsToRemove)
                    RemoveQuote(item.Item1, item.Item2);

            UpdateProfileSettings(BlackListFilterType.QUOTE);
            return nextExpireTicks;
        }

        /// <summary>
        /// Same as RemoveExpiredQuotes over the symbol level.
        /// </summary>
        private long RemoveExpiredSymbols(long expireTimeSpan)
        {
            HashSet<(MarketType, string)> symbolsToRemove = null;
            long nextExpireTicks = 0;
            foreach (var (market, symbolsKvp) in SymbolsFilter)
            foreach (var (symbol, filter) in symbolsKvp)
                if (filter.HasToTimeStamp)
                {
                    if (filter.ToTimeStamp <= expireTimeSpan)
                        (symbolsToRemove ??= new HashSet<(MarketType, string)>()).Add((market, symbol));
                    else if (nextExpireTicks == 0 || filter.ToTimeStamp < nextExpireTicks)
                        nextExpireTicks = filter.ToTimeStamp;
                }

            if (symbolsToRemove != null)
                foreach (var item in symbolsToRemove)
                    RemoveSymbol(item.Item1, item.Item2);

            UpdateProfileSettings(BlackListFilterType.SYMBOL);
            return nextExpireTicks;
        }

        #endregion

        #region MatchInTimeRangeMethods

        /// <summary>
        /// Runs from the start-time schedule. Raises an add event for each market entry whose start
        /// is at or before the given time and returns the smallest start still ahead, or 0. Entries
        /// with a start of 0 also pass the comparison and are included. Example: starts 0, 500 and
        /// 900 at a run for 500 report the first two and return 900.
        /// </summary>
        private long MarketTypesMatchInTimeRange(long fromTimeSpan)
        {
            long nextTimeSpan = 0;
            foreach (var (market, filter) in MarketTypesFilter)
                if (filter.FromTimeStamp <= fromTimeSpan)
                    TriggerOnBlacklistItemAdd(BlackListFilterType.MARKET, market, fromTime: filter.FromTimeStamp, toTime: filter.ToTimeStamp);
                else if (nextTimeSpan == 0 || filter.FromTimeStamp < nextTimeSpan)
                    nextTimeSpan = filter.FromTimeStamp;

            return nextTimeSpan;
        }

        /// <summary>
        /// Same scan over every market's quote entries.
        /// </summary>
        private long QuotesMatchInTimeRange(long fromTimeSpan)
        {
            long nextTimeSpan = 0;
            foreach (var (market, quotesKvp) in QuotesFilter)
            foreach (var (asset, filter) in quotesKvp)
                if (filter.FromTimeStamp <= fromTimeSpan)
                    TriggerOnBlacklistItemAdd(BlackListFilterType.QUOTE, market, asset, filter.FromTimeStamp, filter.ToTimeStamp);
                else if (nextTimeSpan == 0 || filter.FromTimeStamp < nextTimeSpan)
                    nextTimeSpan = filter.FromTimeStamp;

            return nextTimeSpan;
        }

        /// <summary>
        /// Same scan over every market's symbol entries.
        /// </summary>
        private long SymbolsMatchInTimeRange(long fromTimeSpan)
        {
            long nextTimeSpan = 0;
            foreach (var (market, symbolsKvp) in SymbolsFilter)
            foreach (var (symbol, filter) in symbolsKvp)
                if (filter.FromTimeStamp <= fromTimeSpan)
                    TriggerOnBlacklistItemAdd(BlackListFilterType.SYMBOL, market, symbol, filter.FromTimeStamp, filter.ToTimeStamp);
                else if (nextTimeSpan == 0 || filter.FromTimeStamp < nextTimeSpan)
                    nextTimeSpan = filter.FromTimeStamp;

            return nextTimeSpan;
        }

        #endregion

        /// <summary>
        /// Snapshot used for serialization; UNKNOWN is left out, so it never reaches the settings.
        /// </summary>
        public List<FilterMarketType> MarketTypeFilterToList()
        {
            var result = new List<FilterMarketType>();
            foreach (var (market, filter) in MarketTypesFilter)
                if (market != MarketType.UNKNOWN)
                    result.Add(new FilterMarketType
                    {
                        marketType = market,
                        FromTimeStamp = filter.FromTimeStamp,
                        ToTimeStamp = filter.ToTimeStamp
                    });

            return result;
        }

        /// <summary>
        /// Also skips UNKNOWN markets and null or empty asset names.
        /// </summary>
        public List<FilterInfo> QuoteFilterToList()
        {
            var filterInfoList = new List<FilterInfo>();
            foreach (var (market, quotesKvp) in QuotesFilter)
                if (market != MarketType.UNKNOWN)
                    foreach (var (asset, filter) in quotesKvp)
                        if (!string.IsNullOrEmpty(asset))
                            filterInfoList.Add(new FilterInfo
                            {
                                marketType = market,
                                asset = asset,
                                FromTimeStamp = filter.FromTimeStamp,
                                ToTimeStamp = filter.ToTimeStamp
                            });
            return filterInfoList;
        }

        /// <summary>
        /// Same as QuoteFilterToList, over symbols.
        /// </summary>
        public List<FilterInfo> SymbolFilterToList()
        {
            var symbolInfoList = new List<FilterInfo>();
            foreach (var (market, symbolsKvp) in SymbolsFilter)
                if (market != MarketType.UNKNOWN)
                    foreach (var (symbol, filter) in symbolsKvp)
                        if (!string.IsNullOrEmpty(symbol))
                            symbolInfoList.Add(new FilterInfo
                            {
                                marketType = market,
                                asset = symbol,
                                FromTimeStamp = filter.FromTimeStamp,
                                ToTimeStamp = filter.ToTimeStamp
                            });
            return symbolInfoList;
        }

        /// <summary>
        /// Formatting and raising both happen inside the queued action, so the caller returns
        /// before handlers run. Zero times are logged as empty.
        /// </summary>
        private void TriggerOnBlacklistItemAdd(BlackListFilterType filterType, MarketType marketType, string asset = null, long fromTime = 0, long toTime = 0)
        {
            ScheduleAndExecuteQueueActions(_onItemUpdateActions, _onItemUpdateActionsIsExecuting, () =>
            {
                var fromSchedule = fromTime == 0 ? null : fromTime.ToDateTimeString();
                var toSchedule = toTime == 0 ? null : toTime.ToDateTimeString();

                MTLogger.Info($"{nameof(OnBlacklistItemAdd)} [EVENT] was triggered: " +
                              $"ft:{filterType}, mt:{marketType}, a:{asset}, t1:{fromSchedule}, t2:{toSchedule}");

                OnBlacklistItemAdd?.Invoke(filterType, new BlackListAssetInfo
                {
                    MarketType = marketType,
                    Asset = asset,
                    FromTimeStamp = fromTime,
                    ToTimeStamp = toTime
                });
            });
        }

        /// <summary>
        /// Queued like add events, so removals and adds reach handlers in the order they were
        /// triggered.
        /// </summary>
        private void TriggerOnBlacklistItemRemove(BlackListFilterType filterType, MarketType marketType, string asset = null)
        {
            ScheduleAndExecuteQueueActions(_onItemUpdateActions, _onItemUpdateActionsIsExecuting, () =>
            {
                MTLogger.Info($"{nameof(OnBlacklistItemRemove)} [EVENT] was triggered: ft:{filterType}, mt:{marketType}, a:{asset}");

                OnBlacklistItemRemove?.Invoke(filterType, new BlackListAsset
                {
                    MarketType = marketType,
                    Asset = asset
                });
            });
        }

        /// <summary>
        /// Cancels pending expiry actions and empties all three levels without raising remove
        /// events.
        /// </summary>
        public void Clear()
        {
            ClearScheduledActions(_removeExpiredItemsScheduledActions);
            MarketTypesFilter.Clear();
            QuotesFilter.Clear();
            SymbolsFilter.Clear();
        }

        /// <summary>
        /// Builds a compact text form such as {markets: [X, Y], quotes: {M: [...]}, symbols:
        /// {...}}. The opening brace comes from whichever section is written first and the closing
        /// one from the end. Inner items are appended as key/value pairs through their own
        /// ToString. An empty blacklist gives {}.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (MarketTypesFilter.Count > 0)
            {
                sb.Append("{markets: [");
                var first = true;
                foreach (var (market, _) in MarketTypesFilter)
                {
                    if (first)
                        first = false;
                    else
                        sb.Append(", ");

                    sb.Append(market.ToString());
                }

                sb.Append(']');
            }

            if (QuotesFilter.Count > 0)
            {
                if (sb.Length == 0)
                    sb.Append('{');
                else
                    sb.Append(", ");

                sb.Append("quotes: {");
                var first1 = true;
                foreach (var (market, quotesKvp) in QuotesFilter)
                {
                    if (first1)
                        first1 = false;
                    else
                        sb.Append(", ");

                    sb.Append(market).Append(": [");
                    var first2 = true;
                    foreach (var quote in quotesKvp)
                    {
                        if (first2)
                            first2 = false;
                        else
                            sb.Append(", ");

                        sb.Append(quote);
                    }

                    sb.Append(']');
                }

                sb.Append('}');
            }

            if (SymbolsFilter.Count > 0)
            {
                if (sb.Length == 0)
                    sb.Append('{');
                else
                    sb.Append(", ");

                sb.Append("symbols: {");
                var first1 = true;
                foreach (var (market, quotesKvp) in SymbolsFilter)
                {
                    if (first1)
                        first1 = false;
                    else
                        sb.Append(", ");

                    sb.Append(market).Append(": [");
                    var first2 = true;
                    foreach (var quote in quotesKvp)
                    {
                        if (first2)
                            first2 = false;
                        else
                            sb.Append(", ");

                        sb.Append(quote);
                    }

                    sb.Append(']');
                }

                sb.Append('}');
            }


            // A nonzero length means some section opened the brace, so it is closed here.
            if (sb.Length > 0)
            {
                sb.Append('}');
                return sb.ToString();
            }

            return "{}";
        }

        /// <summary>
        /// Turns market entries into FilterInfo rows with an empty asset, keeping their ranges.
        /// </summary>
        public static List<FilterInfo> ConvertToFilterInfo(List<FilterMarketType> marketTypes)
        {
            var result = new List<FilterInfo>();
            foreach (var filterMarketType in marketTypes)
                result.Add(new FilterInfo
                {
                    asset = string.Empty,
                    marketType = filterMarketType.marketType,
                    FromTimeStamp = filterMarketType.FromTimeStamp,
                    ToTimeStamp = filterMarketType.ToTimeStamp
                });

            return result;
        }

        /// <summary>
        /// Reverse of ConvertToFilterInfo; asset names are dropped.
        /// </summary>
        public static List<FilterMarketType> ConvertToFilterMarketTypes(List<FilterInfo> marketTypes)
        {
            var result = new List<FilterMarketType>();
            foreach (var filterInfo in marketTypes)
                result.Add(new FilterMarketType
                {
                    marketType = filterInfo.marketType,
                    FromTimeStamp = filterInfo.FromTimeStamp,
                    ToTimeStamp = filterInfo.ToTimeStamp
                });

            return result;
        }

        /// <summary>
        /// Decodes a bit mask: bit n, counted from 0, selects the market type whose numeric value
        /// is n + 1, and UNKNOWN is skipped. Example: mask 5 (bits 0 and 2) selects values 1 and 3.
        /// The results are sorted by numeric value and carry no range; a zero mask returns an empty
        /// list.
        /// </summary>
        public static List<FilterMarketType> ConvertToFilterMarketTypes(int filterMask)
        {
            var marketTypesList = new List<FilterMarketType>();
            if (filterMask == 0)
                return marketTypesList;

            var types = Enum.GetValues(typeof(MarketType));
            foreach (MarketType type in types)
                if (type != MarketType.UNKNOWN)
                {
                    var checkMask = 1 << ((byte)type - 1);
                    if ((filterMask & checkMask) > 0)
                        marketTypesList.Add(new FilterMarketType {marketType = type});
                }

            marketTypesList.Sort((x, y) => ((byte)x.marketType).CompareTo((byte)y.marketType));
            return marketTypesList;
        }

        /// <summary>
        /// Inverse of the decoding: value v sets bit v - 1. Example: values 1 and 3 give 1 | 4 = 5.
        /// </summary>
        private static int ConvertToFilterMask(IEnumerable<MarketType> value)
        {
            var result = 0;
            foreach (var mtType in value) result |= 1 << ((byte)mtType - 1);
            return result;
        }
        
        /// <summary>
        /// Pairs the scheduler handle with the time it is set to fire, so AddScheduledAction can
        /// tell whether a new request is earlier.
        /// </summary>
        private readonly struct ScheduledAction
        {
            public ScheduledAction(IScheduledAction action, long time)
            {
                Action = action;
                Time = time;
            }

            public IScheduledAction Action { get; }
            public long Time { get; }
        }
    }
}

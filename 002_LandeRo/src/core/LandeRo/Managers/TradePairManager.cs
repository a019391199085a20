/*
 * Keeps per-market trade pair data for one exchange type and builds lookup indexes from it: quote
 * names with their base assets for each market, and one preferred pair per base/quote key across
 * spot and futures. Pair lists arrive through InitOrUpdate and prices through the two
 * InitOrUpdatePrices overloads. Each of these sets a per-market flag. Init rebuilds the indexes,
 * but only once every valid market has both its pair list and its prices. Price conversion, pair
 * lookup by assets and the dust check all read the base/quote index. Search and the symbol getters
 * read the stored per-market dictionaries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using U = LandeRo.Utils.LandeRoUtils;
using System.Linq;
using System.Runtime.InteropServices;

namespace LandeRo.Managers {
	public static class TradePairManagerExtentions {
       /// <summary>
       /// Strips the symbol down to its quote part by removing "-swap", then the first base asset
       /// match, then one "-" and one "/". For example, "btc-usdt-swap" with base "btc" becomes
       /// "btc-usdt", then "-usdt", then "usdt".
       /// </summary>
       public static string GetQuoteAssetName(this string symbol, string baseAsset) =>
           symbol
               .Replace("-swap","")
               .ReplaceFirst(baseAsset, "", StringComparison.CurrentCulture)
               .ReplaceFirst("-", "", StringComparison.CurrentCulture)
               .ReplaceFirst("/", "", StringComparison.CurrentCulture);
   }
	
	// single MarketType
	public class TradePairManager {
		/// <summary>
		/// Index for one market. It maps each quote name to its quote asset and to the base assets
		/// listed under it. The index only grows; Init adds to it again on each run and relies on
		/// the duplicate checks here.
		/// </summary>
		public class MarketAssetsData {
			private Dictionary<string, string> _quoteAssets;
			
			private Dictionary<string, List<string>> _baseAssets;

			public MarketAssetsData(MarketType marketType) {
				_quoteAssets = new Dictionary<string, string>();
				_baseAssets = new Dictionary<string, List<string>>();
			}

			/// <summary>
			/// Registers a quote name once, with an empty base list. A second call for the same
			/// name keeps the first quote asset.
			/// </summary>
			private void AddQuoteAsset(string quoteAsset, string quoteName) {
				if (_baseAssets.ContainsKey(quoteName)) return;
				_quoteAssets[quoteName] = quoteAsset;
				_baseAssets[quoteName] = new List<string>();
			}
			
			/// <summary>
			/// The quote name comes from the symbol, not from quoteAsset, so swap and plain symbols
			/// with the same base and quote share one entry. Base assets are kept unique with a
			/// linear Contains check.
			/// </summary>
			public void AddBaseAsset(string symbol, string baseAsset, string quoteAsset) {
				var quoteName = symbol.GetQuoteAssetName(baseAsset);
				if (!_baseAssets.ContainsKey(quoteName))
					AddQuoteAsset(quoteAsset, quoteName);
				var baseAssets = _baseAssets[quoteName];
				if (!baseAssets.Contains(baseAsset))
					baseAssets.Add(baseAsset);
			}
			
			public List<string> GetQuoteAssets() => new (_quoteAssets.Values);

			public List<string> GetQuoteNames() => new (_quoteAssets.Keys);

			/// <summary>
			/// Returns the stored list itself, not a copy, or null when the quote name was never
			/// added.
			/// </summary>
			public List<string> GetBaseAssets(string quoteName) {
				_baseAssets.TryGetValue(quoteName, out var baseAssets);
				return baseAssets;
			}
		}

		private readonly ExchangeType _exchangeType;
		/// <summary>
		/// Pairs per market, keyed by symbol. The first pair list for a market is stored here and
		/// later lists are merged into it.
		/// </summary>
		private readonly ConcurrentDictionary<MarketType, ConcurrentDictionary<string, TradePairData>> _tradePairListData = new ();
		/// <summary>
		/// One pair per base/quote key, filled from spot and futures only. Init prefers tradable
		/// pairs, and spot over futures, when both share a key. TryGetPrice, TryGetTradePair and
		/// GetIsDust read this index.
		/// </summary>
		private readonly ConcurrentDictionary<TradePairKey, TradePairData> _baseAssetLists = new ();
		/// <summary>
		/// These two flags are seeded false for each valid market in the constructor. IsInitialized
		/// needs every flag true before Init will build anything.
		/// </summary>
		private readonly ConcurrentDictionary<MarketType, bool> _isInitialized = new ();
		private readonly ConcurrentDictionary<MarketType, bool> _isPriceUpdated = new ();

		/// <summary>
		/// Created on the first InitOrUpdate call, before any market can be marked initialized, so
		/// Add inside Init always finds it. The getters still guard against null.
		/// </summary>
		private Dictionary<MarketType, MarketAssetsData> _dataByMarket;
		
		/// <summary>
		/// Dot-delimited list of asset names. IsGone uses it to silence the not-found report in
		/// TryGetPrice. It is empty for every exchange type except one.
		/// </summary>
		private readonly string _goneAssets = "";
		private readonly DustSettings _dustSettings;
		private readonly bool _isDustRecognitionSupported;
		private readonly MarketType _dustMarketType;
		/// <summary>
		/// Lower-cased copies, so they can be compared with the lower-cased asset in GetIsDust.
		/// </summary>
		private readonly string[] _dustMainQuoteAssets;

		public TradePairManager(ExchangeType exchangeType, IExchangeUtils exchangeUtils) {
			_exchangeType = exchangeType;
			
			foreach (var validMarket in exchangeUtils.GetValidMarkets()) {
				_isInitialized[validMarket] = false;
				_isPriceUpdated[validMarket] = false;
			}

			if (_exchangeType == ExchangeType.BINANCE) {
				_goneAssets = ".add.atd.boba.cover.eon.eop.meetone.nft.qi.";
			}

			_dustSettings = exchangeUtils.DustSettings;
			_isDustRecognitionSupported = _dustSettings.IsDustRecognitionSupported;
			_dustMarketType = _dustSettings.DustMarketType;
			_dustMainQuoteAssets = _dustSettings.MainQuoteAssets.Select(asset => asset.ToLowerInvariant()).ToArray();
		}

		/// <summary>
		/// True only when both flags are true for every valid market. If there are no valid
		/// markets, both loops are empty and the result is true.
		/// </summary>
		public bool IsInitialized() {
			foreach (var (_,value) in _isInitialized) {
				if (!value) return false;
			}

			foreach (var (_, value) in _isPriceUpdated) {
				if (!value) return false;
			}

			return true;
		}
		
		/// <summary>
		/// An unknown market gives false. The price flag is read with the indexer, so it is only
		/// checked for markets that passed the first test.
		/// </summary>
		public bool IsMarketInitialized(MarketType marketType, bool checkPriceUpdated = false) {
			if (_isInitialized.TryGetValue(marketType, out bool initialized) == false || initialized == false)
				return false;

			if (checkPriceUpdated && _isPriceUpdated[marketType] == false)
				return false;

			return true;;
		}
		
		/// <summary>
		/// Initializes or updates trade pairs data. If newListedPairs isn't null
		/// than some new trading pairs were found
		/// </summary>
		/// <param name="data"></param>
		/// <param name="newListedPairs"></param>
		/// <param name="clientUpdate"></param>
		public void InitOrUpdate(TradePairListData data, [MaybeNull] out List<string> newListedPairs, bool clientUpdate = false) {
			// newListedPairs stays null unless Update finds new or newly trading symbols.
			newListedPairs = null;
			
			// Capacity of four matches the four market types that Init handles by name.
			_dataByMarket ??= new Dictionary<MarketType, MarketAssetsData>(4);
			
			if (data.IsEmpty) return;
			var marketType = data.marketType;
			// The first non-empty list for a market initializes it. Every later list for that
			// market goes to Update instead.
			if (!_tradePairListData.ContainsKey(marketType)) {
				_tradePairListData[marketType] = data.TradePairs;
				
				foreach (var tradePair in data.TradePairs) {
					var (symbol, trade) = tradePair;
					
					// Margin pairs that do not allow margin trading are stored in the dictionary
					// but skip the defaulting below.
					if (marketType == MarketType.MARGIN && !trade.IsMarginTradingAllowed()) continue;
					
					// A missing marginAsset falls back to the quote asset. Init repeats this for
					// pairs added later.
					if (string.IsNullOrEmpty(trade.marginAsset)) {
						trade.marginAsset = trade.quoteAsset;
					}
					
					if (marketType is MarketType.SPOT or MarketType.FUTURES) {
						// Only tradable spot and futures pairs are seeded here, and TryAdd keeps
						// the first pair for a key. Init later decides between spot and futures.
						if (trade.IsTradable) {
							var tradeKey = TradePairKey.GetTradePairKey(trade.baseAsset, trade.quoteAsset);
							_baseAssetLists.TryAdd(tradeKey, trade);
						}
					}
				}

				if (!_isInitialized[marketType]) {
					MTLogger.Debug($"{marketType} isInitialized: False -> True, isPriceUpdated: {_isPriceUpdated[marketType]}");
				}
				_isInitialized[marketType] = true;

				// Builds the indexes now if this was the last missing piece. Otherwise Init
				// returns at once.
				Init();
				return;
			}
			
			Update(data, out newListedPairs, clientUpdate);
		}

		/// <summary>
		/// We wasn't able to get unified tradePairPriceListUpdateEvent
		/// for all exchanges, so we have to merge it like that.
		/// </summary>
		public void InitOrUpdatePrices(TradePairPriceListData pairs) {
			// The market type is taken from the first price, so one call is expected to carry one
			// market. Symbols not yet stored are ignored.
			if(pairs == null || pairs.prices == null || pairs.prices.Count == 0) return;

			var marketType = pairs.prices[0].marketType;
			// Prices that arrive before the pair list are dropped, because there are no pairs to
			// attach them to.
			if (!IsMarketInitialized(marketType)) return;
			
			var tradePairs = _tradePairListData[marketType];
			
			foreach (var pairPriceData in pairs.prices) {
				if (tradePairs.TryGetValue(pairPriceData.symbol, out var pair)) {
					pair.TickerPrice = pairPriceData.price;
				}
			}

			if (!_isPriceUpdated[marketType]) {
				MTLogger.Debug($"{marketType} isInitialized: {_isInitialized[marketType]}, isPriceUpdated: False -> True");
			}
			_isPriceUpdated[marketType] = true;

			Init();
		}
		
		/// <summary>
		/// This method is used to parse data stream from the ticker endpoint.
		/// Returns the list of added symbols.
		/// At this point the list of tradepairs is built and we need to just update prices
		/// </summary>
		/// <returns>List of newly added symbols (if any)</returns>
		public List<string> InitOrUpdatePrices(TickerListData tickerListData) {
			// Returns null when there is nothing to report, and returns early if the market has no
			// pair list yet. The returned list holds stored symbols still in BREAK or PRE_TRADING
			// status that received a ticker, plus symbols not stored at all.
			if (tickerListData == null || tickerListData.tickers.Count == 0) return null;

			List<string> newSymbols = null;
			var marketType = tickerListData.marketType;
			if (!IsMarketInitialized(marketType)) return newSymbols;
			var tradePairs = _tradePairListData[marketType];
			foreach (var (_, value) in tickerListData.tickers) {
				var ticker = value;
				if (tradePairs.TryGetValue(ticker.symbol, out var pair)) {
					// A ticker for a pair in break or pre-trading is reported, because it may have
					// started trading. Its price is still updated.
					if (pair.status is SymbolStatusType.BREAK or SymbolStatusType.PRE_TRADING) {
						(newSymbols ??= new List<string>()).Add(ticker.symbol);
					}
                    pair.TickerPrice = ticker.lastPrice;
                    pair.TickerEventTime = ticker.eventTime;
				}
				else {
					// It means that we've got new trading pair
					// (exists on exchange and not exists в tradePairListData) 
					U.MTLog(MTLogLevel.INFO, $"InitOrUpdatePrices | got new possible trading pair {ticker.symbol} on {marketType} market");
					(newSymbols ??= new List<string>()).Add(ticker.symbol);
				}
			}

			if (!_isPriceUpdated[marketType]) {
				MTLogger.Debug($"{marketType} isInitialized: {_isInitialized[marketType]}, isPriceUpdated: False -> True");
			}
			_isPriceUpdated[marketType] = true;

			Init();
			return newSymbols;
		}

		/// <summary>
		/// Merges a later pair list into the stored dictionary for its market. newListedPairs
		/// collects symbols that moved from BREAK or PRE_TRADING to TRADING, and unknown symbols
		/// that are tradable.
		/// </summary>
		private void Update(TradePairListData data, [MaybeNull] out List<string> newListedPairs, bool clientUpdate = false) {
			newListedPairs = null;
			if (!IsMarketInitialized(data.marketType)) return;
			var dict = _tradePairListData[data.marketType];
			
			foreach (var tradePair in data.TradePairs) {
				var (_, newTradePair) = tradePair;
				// Lookup and storage use the pair's own symbol field, not the key it had in the
				// incoming dictionary.
				if (dict.TryGetValue(newTradePair.symbol, out var origTradePair)) {
                    if (origTradePair.status is SymbolStatusType.BREAK or SymbolStatusType.PRE_TRADING
						&& newTradePair.status == SymbolStatusType.TRADING) {
						(newListedPairs ??= new List<string>()).Add(origTradePair.symbol);
					}
					// clientUpdate picks ClientUpdate over Update for pairs that already exist.
					// Both receive the incoming pair.
					if (clientUpdate) {
						origTradePair.ClientUpdate(newTradePair);
					}
					else {
						origTradePair.Update(newTradePair);
					}
				}
				else {
					if(newTradePair.IsTradable) {
                        // It means that we've got new trading pair
						// (we already had list of tps, exists on exchange and not exists in tradePairListData)
						(newListedPairs ??= new List<string>()).Add(newTradePair.symbol);
					} else {
						U.MTLog(MTLogLevel.INFO , $"Added new tradePair {newTradePair.marketType} {newTradePair.symbol} {newTradePair.status}" );
					}
					// New pairs are stored whether or not they are tradable, and are only reported
					// when tradable.
					dict[newTradePair.symbol] = newTradePair;
				}
			}
			
			Init();
		}

		/// <summary>
		/// Walks every stored pair and refills the quote/base indexes and the base/quote index. It
		/// runs after every update but only once all markets carry pair lists and prices. Nothing
		/// is removed from _dataByMarket, so pairs that stop being allowed remain listed.
		/// </summary>
		private void Init() {
			if (!IsInitialized()) {
				return;
			}
			
			foreach (var (key, value) in _tradePairListData) {
				foreach (var (_, tradeData) in value) {
					// I decided to make Init an additional level, because what if
					// I get PerpetualChange event before Exchange info event is succeed ==> crash
					switch (tradeData.marketType) {
						case MarketType.SPOT:
							if(tradeData.IsSpotTradingAllowed())
								Add(tradeData.marketType, tradeData.symbol, tradeData.baseAsset, tradeData.quoteAsset);
							break;
						case MarketType.MARGIN:
							if(tradeData.IsMarginTradingAllowed())
								Add(tradeData.marketType, tradeData.symbol, tradeData.baseAsset, tradeData.quoteAsset);
							break;
						case MarketType.FUTURES:
							if(tradeData.IsFuturesTradingAllowed())
								Add(tradeData.marketType, tradeData.symbol, tradeData.baseAsset, tradeData.quoteAsset);
							break;
						case MarketType.DELIVERY:
							if(tradeData.IsDeliveryTradingAllowed())
								Add(tradeData.marketType, tradeData.symbol, tradeData.baseAsset, tradeData.quoteAsset);
							break;
						default:
							U.MTLog(MTLogLevel.ERROR,$"TradePairManager | Init | Unknown MarketType {tradeData.marketType}");
							break;
					}

					// Pairs added through Update never passed the defaulting in InitOrUpdate, so
					// it is applied here as well.
					if (string.IsNullOrEmpty(tradeData.marginAsset)) {
						tradeData.marginAsset = tradeData.quoteAsset;
					}

					// The switch uses the pair's own market type, while this index check uses the
					// dictionary key.
					if (key is MarketType.SPOT or MarketType.FUTURES) {
						var tradeKey = TradePairKey.GetTradePairKey(tradeData.baseAsset, tradeData.quoteAsset);
						if (_baseAssetLists.TryGetValue(tradeKey, out var oldValue)) {
							if (tradeData.IsTradable) {
								// A tradable pair replaces the stored one when the stored one is
								// not tradable, or when a spot pair meets a non-spot one. For
								// example, a tradable futures pair for a key never displaces a
								// tradable spot pair. A tradable spot pair does replace a tradable
								// futures pair.
								if (!oldValue.IsTradable || oldValue.marketType != MarketType.SPOT && tradeData.marketType == MarketType.SPOT) {
									_baseAssetLists[tradeKey] = tradeData;
								}
							}
							else {
								// A non-tradable pair removes the entry only if the stored pair is
								// also non-tradable. A tradable entry is never removed by a
								// non-tradable pair.
								if (!oldValue.IsTradable) {
									_baseAssetLists.Remove(tradeKey, out _);
								}
							}
						}
						else {
							if (tradeData.IsTradable) {
								_baseAssetLists.TryAdd(tradeKey, tradeData);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the market's MarketAssetsData on first use.
		/// </summary>
		private void Add(MarketType marketType, string symbol, string baseAsset, string quoteAsset) {
			if (_dataByMarket.TryGetValue(marketType, out var assetData) == false) {
				assetData = new MarketAssetsData(marketType);
				_dataByMarket[marketType] = assetData;
			}
			assetData.AddBaseAsset(symbol, baseAsset, quoteAsset);
		}

		public List<string> GetQuoteNames(MarketType marketType) {
			if (_dataByMarket != null && _dataByMarket.TryGetValue(marketType, out var data)) {
				return data.GetQuoteNames();
			}

			return null;
		}
		
		public List<string> GetQuotes(MarketType marketType) {
			if (_dataByMarket != null && _dataByMarket.TryGetValue(marketType, out var data)) {
				return data.GetQuoteAssets();
			}
			
			return null;
		}

		public List<string> GetBaseAssets(MarketType marketType, string quoteAsset) {
			if (_dataByMarket != null && _dataByMarket.TryGetValue(marketType, out var data)) {
				return data.GetBaseAssets(quoteAsset);
			}
			
			return null;
		}

		/// <summary>
		/// Returns an empty list, never null, when the market has no pairs.
		/// </summary>
		public List<string> GetSymbols(MarketType marketType) {
			var symbols = new List<string>();

			if (!_tradePairListData.TryGetValue(marketType, out var tradePairs)) return symbols;
			
			if (tradePairs.IsEmpty == false) {
				symbols.AddRange(tradePairs.Keys);
			}
			return symbols;
		}

		/// <summary>
		/// Only tradable pairs whose quoteName equals quote are included.
		/// </summary>
		public List<string> GetSymbols(MarketType marketType, string quote) =>
			GetTradePairListByQuoteName(marketType, quote).TradePairs.Keys.ToList();

		public TradePairListData GetTradePairListByQuoteName(MarketType marketType, string quote) {
			var tplist = new TradePairListData();

			if (!_tradePairListData.TryGetValue(marketType, out var tradePairs)) return tplist;
			
			foreach (var (_, value) in tradePairs) {
				if (value.quoteName == quote && value.IsTradable) {
					tplist.Add(value);
				}
			}
			return tplist;
		}

		/// <summary>
		/// Symbols are first tried in lower case, then exactly as given. A miss returns the
		/// NullPair sentinel, not null.
		/// </summary>
		public TradePairData GetTradePair(MarketType marketType, string symbol) {
			if (_tradePairListData.TryGetValue(marketType, out var tradePairs)) {
				// check lower-case match
				if (tradePairs.TryGetValue(symbol.ToLower(), out var tmp)) {
					return tmp;
				}
				
				// check exact match
				if (tradePairs.TryGetValue(symbol, out tmp)) {
					return tmp;
				}
			}
			
			return TradePairData.NullPair;
		}

		/// <summary>
		/// Detects a miss by comparing against the NullPair sentinel that GetTradePair returns.
		/// </summary>
		public bool TryGetTradePair(MarketType marketType, string symbol, out TradePairData trade) {
			trade = GetTradePair(marketType, symbol);
			if (trade == TradePairData.NullPair) return false;
			return true;
		}

		public int GetTradePairCount(MarketType marketType) {
			if (_tradePairListData.TryGetValue(marketType, out var dict)) {
				return dict.Count;
			}

			return 0;
		}

		public TradePairListData GetTradePairList(MarketType marketType) {
			var tplist = new TradePairListData { marketType = marketType };

			if (!_tradePairListData.TryGetValue(marketType, out var pairs)) {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"TradePairsManager does not contain {marketType} key");
				return tplist;
			}

			foreach (var (_, value) in pairs) {
				tplist.Add(value);
			}
			return tplist;
		}

		/// <summary>
		/// The market must already be stored, because the indexer throws otherwise. A pair whose
		/// own market type differs is logged but still included.
		/// </summary>
		public TradePairPriceListData GetTradePairPriceList(MarketType marketType) {
			var tpPriceList = new TradePairPriceListData();

			foreach (var (key, value) in _tradePairListData[marketType]) {
                if (marketType != value.marketType) {
					U.MTLog(MTLogLevel.ERROR, $"{marketType} != {value.marketType}");
				}

				var pair = new TradePairPriceUpdateData {
					symbol = key,
					marketType = value.marketType,
					price = value.TickerPrice
				};
				tpPriceList.prices.Add(pair);
			}
			return tpPriceList;
		}
		
		/// <summary>
		/// Gets the price ratio between passed tradePair and asset. Returns false if failed.
		///
		/// Example:
		/// GetPriceRatio(Btc/Usdt, Btc) equals 1 (1 btc = 1 btc)
		/// GetPriceRatio(Btc/Usdt, Usdt) equals 30000 (1 btc = 30000 usdt)
		/// GetPriceRatio(Eth/Usdt, Usdt) equals 2000 (1 eth = 2000 usdt)
		/// GetPriceRatio(Btc/Eth, Eth)   equals 10 (1 btc = 10 eth)
		/// 
		/// If this function returns false there is no such TradePair
		/// </summary>
		public bool GetPriceRatio(TradePairData tradePair, string asset, out double priceRatio, bool enableLog = true) {
			// The pair's base asset is priced in asset through TryGetPrice. For example, if
			// btc/usdt has a ticker price of 30000 and asset is usdt, the ratio is 30000. The
			// pair's quote asset is not used.
			priceRatio = 0;
			if (string.IsNullOrEmpty(asset)) {
				if (enableLog) {
					U.MTLog(MTLogLevel.ERROR, "Asset is null or empty");
				}
				return false;
			}

			if (TryGetPrice(tradePair.baseAsset, asset, out var priceRate, enableLog)) {
				priceRatio = priceRate;
				return true;
			}

			if (enableLog) {
				U.MTLog(MTLogLevel.ERROR, "Failed to get " + tradePair.symbol + "+" + asset + " priceRatio");
			}
			return false;
		}

		/// <summary>
		/// Fills result with pairs where the substring appears. The first matching field sets a
		/// weight: 100 for base asset, 80 for symbol, 60 for quote asset, 40 for margin asset, 20
		/// for quote name, minus the match position. For example, "eth" matches base "eth" at 0 for
		/// a weight of 100, and it matches symbol "btceth" at 3 for 77. The weight is written onto
		/// the shared stored pair. MarketType.ALL searches every market.
		/// </summary>
		public void Search(string substring, MarketType marketType, ref List<TradePairData> result) {
			result.Clear();
			substring = substring.ToLower();
			foreach ((MarketType mType, var innerDict) in _tradePairListData) {
				if (marketType != MarketType.ALL) {
					if (mType != marketType) continue;
				}
				
				foreach (var (_, tradeData) in innerDict) {
					// I need to rebuild it to make the priorities `base` > `symbol` > `quote`
					if (tradeData.baseAsset.ToLower().Contains(substring)) {
						var index = tradeData.baseAsset.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
						tradeData.searchWeight = (100 - index);
						result.Add(tradeData);
					}
					else if (tradeData.symbol.ToLower().Contains(substring)) {
						var index = tradeData.symbol.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
						tradeData.searchWeight = (80 - index);
						result.Add(tradeData);
					}
					else if (tradeData.quoteAsset.ToLower().Contains(substring)) {
						var index = tradeData.quoteAsset.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
						tradeData.searchWeight = (60 - index);
						result.Add(tradeData);
					}
					else if (tradeData.marginAsset.ToLower().Contains(substring)) {
						var index = tradeData.marginAsset.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
						tradeData.searchWeight = (40 - index);
						result.Add(tradeData);
					}
					else if (tradeData.quoteName.ToLower().Contains(substring)) {
						var index = tradeData.quoteName.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
						tradeData.searchWeight = (20 - index);
						result.Add(tradeData);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns priceRatio couldn't return something like (btc+usdt = 30,000; eth+usdt = 1,000) = 30
		/// So we need to find some middlePair
		/// (so btc+middlePair = 0.1; eth+middlePair = 0,0001) = price
		/// </summary>
		public bool TryGetPrice(string assetA, string assetB, out double priceRatio, bool enableLog = true) {
			// Scans _goneAssets for the asset and accepts a hit only when dots sit directly on
			// both sides. A part-name inside a longer entry therefore does not count. After a
			// rejected hit, the scan goes on past that match.
			bool IsGone(string asset) {
				asset = asset.ToLowerInvariant();
				var length = asset.Length;
				var gone = _goneAssets;
				var start = 0;
				while (true) {
					var index = gone.IndexOf(asset, start);
					if (index < 0) return false;
					if (gone[index - 1] is '.' && gone[index + length] is '.') {
						return true;
					}
					start = index + length;
				}
			}

			// One asset name is treated as the other before any lookup on either side.
			assetA = assetA == "bnfcr" ? "usdt" : assetA;
			assetB = assetB == "bnfcr" ? "usdt" : assetB;
			
			priceRatio = 0;
			
			if (string.IsNullOrEmpty(assetA) || string.IsNullOrEmpty(assetB)) {
				Achtung.Bug($"Null or empty asset passed  // assetA: '{assetA ?? "<null>"}', assetB: '{assetB ?? "<null>"}'");
				return false;
			}

			// Equal names give a ratio of 1 without a lookup.
			if (assetA == assetB) {
				priceRatio = 1;
				return true;
			}

			//currently USE chain of trade pairs need to bee in next order:
			// BaseAssets: BTC ETH USDT - correct
			// BaseAssets: USDT ETH BTC - no
			
			// 1) check in base pairs
			var tradeKey = TradePairKey.GetTradePairKey(assetA, assetB);;
			TradePairData td;
			// Direct key (A, B) gives the ticker price as the price of A in B. The reversed key
			// gives its inverse. For example, with btc/usdt at 30000, usdt priced in btc is
			// 1/30000.
			if (_baseAssetLists.TryGetValue(tradeKey, out td)) {
				priceRatio = td.TickerPrice;
				return true;
			}

			tradeKey = TradePairKey.GetTradePairKey(assetB, assetA);
			if (_baseAssetLists.TryGetValue(tradeKey, out td) ) {
				priceRatio = 1 / td.TickerPrice;
				return true;
			}

			// 2) check with reverse base pairs
			foreach ((TradePairKey key, TradePairData value) in _baseAssetLists) {
				var nTradeKey = TradePairKey.GetTradePairKey(assetA, value.baseAsset);
				var mTradeKey = TradePairKey.GetTradePairKey(value.baseAsset, assetB);
				
				TradePairData aInNData, mInBData;
				if (_baseAssetLists.TryGetValue(nTradeKey, out aInNData) && _baseAssetLists.TryGetValue(mTradeKey, out mInBData)) {
					priceRatio = aInNData.TickerPrice * mInBData.TickerPrice;
					return true;
				}
				
				nTradeKey = TradePairKey.GetTradePairKey(assetA, value.baseAsset);
				mTradeKey = TradePairKey.GetTradePairKey(assetB, value.baseAsset);
				if (_baseAssetLists.TryGetValue(nTradeKey, out aInNData) && _baseAssetLists.TryGetValue(mTradeKey, out mInBData)) {
					priceRatio = aInNData.TickerPrice / mInBData.TickerPrice;
					return true;
				}
			}

			// Not-found is reported only when logging is enabled and assetA is not in the dotted
			// list.
			if (enableLog && !IsGone(assetA)) {
				Achtung.Bug($"TradePair not found  // assets: {assetA}+{assetB}");
			}
			return false;
		}

		/// <summary>
		/// Finds a pair for two assets in either base/quote order, with no intermediate asset.
		/// Unlike TryGetPrice, it does not remap any asset name.
		/// </summary>
		public bool TryGetTradePair(string assetA, string assetB, [MaybeNullWhen(false)] out TradePairData data) {
			if (string.IsNullOrEmpty(assetA) || string.IsNullOrEmpty(assetB)) {
				Achtung.Bug($"Null or empty asset passed  // assetA: '{assetA ?? "<null>"}', assetB: '{assetB ?? "<null>"}'");
				data = null;
				return false;
			}

			var tradeKey = TradePairKey.GetTradePairKey(assetA, assetB);
			if (_baseAssetLists.TryGetValue(tradeKey, out data)) {
				return true;
			}
			
			tradeKey = TradePairKey.GetTradePairKey(assetB, assetA);
			if (_baseAssetLists.TryGetValue(tradeKey, out data)) { 
				return true;
			}
			
			data = null;
			return false;
		}

		public bool GetIsDust(BalanceData balance) {
			// For the pair's base asset, the amount is checked against minQty and the amount times
			// price against minNotional. For the quote asset, the limits swap and the price is
			// inverted. For example, with base limits minQty 0.001, minNotional 10 and price
			// 30000, 0.0002 is dust by quantity. 0.002 is not, since 0.002 × 30000 = 60. A quote
			// balance of 5 against that pair is dust because 5 < 10.
			bool IsDustAmount(TradePairData tradePair, BalanceData b) {
				var price = tradePair.TickerPrice;
				double minQty, minNotion;
				
				// usually asset is a baseAsset
				if (string.Equals(tradePair.baseAsset, b.asset, StringComparison.OrdinalIgnoreCase)) {
					minQty = tradePair.minQty;
					minNotion = tradePair.minNotional;
				}
				// if it is not it should be a quoteAsset. Revert price
				else {
					minQty = tradePair.minNotional;
					minNotion = tradePair.minQty;
					if (price > 0) {
						price = 1 / price;
					}
				}
				var amount = Math.Abs(b.totalAmount);
				if (minQty > 0 && amount < minQty) {
					return true;
				}

				if (minNotion > 0 && price > 0 && amount * price < minNotion) {
					return true;
				}
				return false;
			}
			
			// Empty, negative or partly locked balances are never dust, and neither are balances
			// outside the dust market or in a convert-to asset.
			if (balance.totalAmount <= 0 || balance.lockedAmount > 0) {
				return false;
			}

			if (!_isDustRecognitionSupported) {
				return false;
			}

			if (balance.marketType != _dustMarketType) {
				return false;
			}

			var asset = balance.asset.ToLowerInvariant();
			if (_dustSettings.IsConvertToAsset(asset)) {
				return false;
			}
			
			// Need to check all possible pairs with MainQuoteAssets until
			// find at least one with less qty or price
			
			var hasAnyPair = false;
			// The balance is dust only if every pair found with a main quote asset calls it dust.
			// One pair that does not rejects it. If no pair is found at all, the miss is reported
			// and the result is false.
			foreach (var quoteAsset in _dustMainQuoteAssets) {
				if (quoteAsset == asset) continue;
				if (TryGetTradePair(asset, quoteAsset, out var tradePair)) {
					if (IsDustAmount(tradePair, balance) == false) {
						return false;
					}

					hasAnyPair = true;
				}
			}
			
			if (!hasAnyPair) {
				Achtung.Bug($"No trade pair found" +
				            $"  // base: {asset}, quotes: {String.Join(",", _dustMainQuoteAssets)}");
				return false;
			}

			return true;
		}

		/// <summary>
		/// True means the order is below the minimum. One exchange type compares the notional qty ×
		/// price against minNotional; for example, 0.0002 × 30000 = 6 &lt; 10 gives true. All
		/// others compare qty alone against minQty.
		/// </summary>
		public bool CheckMinNotionalQty(TradePairData tradePair, decimal qty, decimal price) {
			if (_exchangeType == ExchangeType.BINANCE) {
				return qty * price < (decimal)tradePair.minNotional;
			}
			return qty < (decimal)tradePair.minQty;
		}
	}
}

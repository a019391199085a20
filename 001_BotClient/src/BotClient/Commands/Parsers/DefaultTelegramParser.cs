using TorviNex.Commands.Managers;
using TorviNex.Exchanges;
using TorviNex.Exchanges.Binance;
using TorviNex.Types;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Network;
using LandeRo.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace TorviNex.Commands.Parsers
{
    public class DefaultTelegramParser: IParser
    {
        public HashSet<string> KeyWords { get; set; }

        public HashSet<string> FuturesWords { get; set; }
        public HashSet<string> SpotWords { get; set; }
        public HashSet<string> DeliveryWords { get; set; }
        public HashSet<string> MarginalWords { get; set; }

        public HashSet<string> BuyWords { get; set; }
        public HashSet<string> SellWords { get; set; }

        public HashSet<string> BinanceWords { get; set; }
        public HashSet<string> OkxWords { get; set; }
        public HashSet<string> ByBitWords { get; set; }

        public DefaultTelegramParser()
        {
            SpotWords = new HashSet<string>() { "spot" };
            FuturesWords = new HashSet<string>() { "futures", "usdt-m" };
            DeliveryWords = new HashSet<string>() { "delivery", "coin-m" };
            MarginalWords = new HashSet<string>() { "marginal", "margin" };

            SellWords = new HashSet<string>() { "sell", "short" };
            BuyWords = new HashSet<string>() { "buy", "long" };

            KeyWords = new HashSet<string>() { "scam", "called", "gave", "dont", "don't", "reached" };

            BinanceWords = new HashSet<string>() { "binance" };
            OkxWords = new HashSet<string>() { "okx" };
            ByBitWords = new HashSet<string>() { "bybit" };
        }

        private bool TryParseMarket(string text, MarketType marketType, IEnumerable<string> words)
        {
            string key = string.Empty;

            foreach (var word in words)
            {
                key += $"{string.Join('+', word.ToCharArray())}|";
            }

            return marketType switch
            {
                MarketType.FUTURES => Validator.TryRegexParse($"(\\b|\\S)({key}f+u+t+u+r+(e+|e+s+|)|ф+ь+ю+ч+(е+р+с+ы+|и+)|u+s+d+t+([^a-z0-9]*)m+)(\\W|$)", text),
                MarketType.SPOT => Validator.TryRegexParse($"(\\b|\\S)({key}s+p+o+t+|с+п+о+т+)(\\W|$)", text),
                MarketType.DELIVERY => Validator.TryRegexParse($"(\\b|\\S)({key}d+e+l+i+v+e+r(|i+)|д+е+л+и+в+е+р+(|и+)|q+u+a+r+t+e+r+l+y+|c+o+i+n+([^a-z0-9]*)m+)(\\W|$)", text),
                _ => false,
            };
        }

        private bool TryParseSide(string text, OrderSideType sideType, IEnumerable<string> words, out List<decimal> prices)
        {
            string key = string.Empty;

            foreach (string word in words)
            {
                key += $"{string.Join('+', word.ToCharArray())}|";
            }

            MatchCollection matches = null;
            bool parse = sideType switch
            {
                OrderSideType.BUY => Validator.TryRegexParse($"(\\b|\\S)({key}b+u+y+|l+o+n+g+|(п*о*)к+у+п+(к+а+|(и+|a+)т+ь+)|л+о+н+г+).*", text, out matches),
                OrderSideType.SELL => Validator.TryRegexParse($"(\\b|\\S)({key}s+h+o+r+t+|s+e+l+|п+р+о+д+а+(т+ь+|ж+а+|в+а+т+ь)|ш+о+р+т+(и+т+ь+|)).*", text, out matches),
                _ => false,
            };

            prices = new List<decimal>();

            if (matches != null && matches.Count > 0)
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    if (Validator.TryRegexParse(@"\d+(\.|,)\d+|\b\d+(?=\s|$)", matches[i].Value, out MatchCollection matchList))
                    {
                        for (int j = 0; j < matchList.Count; j++)
                        {
                            if ( Validator.TryParse(matchList[j].Value.Replace('.', ','), out decimal data, false))
                            {
                                prices.Add(data);
                            }
                        }
                    }
                }
            }

            return parse;
        }

        private bool TryParseFirstSide(string text, HashSet<string> buyWords, IEnumerable<string> sellWords, out OrderSideType orderSide)
        {
            orderSide = OrderSideType.NONE;

            string key = string.Empty;

            foreach (var word in buyWords)
            {
                key += $"{string.Join('+', word.ToCharArray())}|";
            }

            foreach (string word in sellWords)
            {
                key += $"{string.Join('+', word.ToCharArray())}|";
            }

            if (Validator.TryRegexParse($"(\\b|\\S)({key}b+u+y+|l+o+n+g+|(п*о*)к+у+п+(к+а+|(и+|a+)т+ь+)|л+о+н+г+|s+h+o+r+t+|s+e+l+|п+р+о+д+а+(т+ь+|ж+а+|в+а+т+ь)|ш+о+р+т+(и+т+ь+|))(\\W|$)", text, out MatchCollection value)
                && value.Count > 0)
            {
                if (TryParseSide(value[0].Value, OrderSideType.SELL, sellWords, out _))
                {
                    orderSide = OrderSideType.SELL;
                }
                else if (TryParseSide(value[0].Value, OrderSideType.BUY, buyWords, out _))
                {
                    orderSide = OrderSideType.BUY;
                }
            }

            return orderSide != OrderSideType.NONE;
        }

        private bool TryParseExchange(string text, ExchangeType exchangeType, IEnumerable<string> words)
        {
            string key = string.Empty;

            foreach (string word in words)
            {
                key += $"{string.Join('+', word.ToCharArray())}|";
            }

            return exchangeType switch
            {
                ExchangeType.BINANCE => Validator.TryRegexParse($"(\\b|\\S)({key}b+i+n+a+n+c+e*|б+а+н+а+н+е*|б+и+н+а+н+с+)([^a-z0-9]|$)", text),
                ExchangeType.OKX => Validator.TryRegexParse($"(\\b|\\S)({key}o+k+e*x+|о+к+е+к+с+|о+к+х+)([^a-z0-9]|$)", text),
                ExchangeType.BYBIT => Validator.TryRegexParse($"(\\b|\\S)({key}b+y+b*i+t+)([^a-z0-9]|$)", text),
                _ => false,
            };
        }

        private bool TryParseKeyWords(string text, IEnumerable<string> words)
        {
            return Validator.TryRegexParse($"\\b({string.Join('|', words.Select(x => { return String.Join('+', x.ToCharArray()); }))})", text);
        }

        private bool TryParseSymbols(string text, ExchangeType exchangeType, MarketType marketType, out HashSet<string> symbols)
        {
            symbols = new HashSet<string>();

            string[] parseData = Regex.Split(text.ToLower(), @"\s+");

            foreach (Symbol symbol in ExchangeManager.GetExchange(exchangeType).GetSymbolsInfo(marketType))
            {
                string value = symbol.SymbolName.ToLower();

                if (parseData.Contains(value))
                {
                    symbols.Add(value);
                }
            }

            return symbols.Count > 0;
        }

        private bool TryParsePrice(SignalData signalData, IEnumerable<decimal> buyPrices, IEnumerable<decimal> sellPrices)
        {
            if (signalData.orderSide == OrderSideType.SELL && sellPrices.Any())
            {
                signalData.price = sellPrices.ElementAt(0);
                return true;
            }

            if (buyPrices.Any())
            {
                signalData.price = buyPrices.ElementAt(0);
                return true;
            }

            if (signalData.price == 0)
            {
                if (ExchangeManager.GetExchange(signalData.exchangeType).TryGetPrice(signalData.symbol, signalData.marketType, out var symbolPrice) && symbolPrice != null)
                {
                    signalData.price = symbolPrice.Price;
                    return true;
                }
            }

            return false;
        }

        private bool TryParseTakeProfit(string text, SignalData signalData, IEnumerable<decimal> buyPrices, IEnumerable<decimal> sellPrices)
        {
            if (Validator.TryRegexParse($"(\\b|\\S)(t+a+k+e+|t+p+|p+r+o+f+i+t+).*", text, out Match match))
            {
                if (Validator.TryRegexParse($"\\b\\d+[.,]?\\d*", match.Value, out Match takeProfitTarget)
                    && Validator.TryParse(takeProfitTarget.Value, out var takeProfitValue, false))
                {
                    signalData.useTakeProfit = true;
                    signalData.takeProfitPercentage = match.Value.Substring(takeProfitTarget.Index + takeProfitTarget.Length).TrimStart().StartsWith('%') ? (float)takeProfitValue : Math.Abs((float)(takeProfitValue * 100 / signalData.price - 100));
                }

                return true;
            }

            if (signalData.orderSide == OrderSideType.BUY && sellPrices.Any())
            {
                signalData.useTakeProfit = true;
                signalData.takeProfitPercentage = Math.Abs((float)(sellPrices.ElementAt(0) * 100 / signalData.price - 100));
                return true;
            }

            if (signalData.orderSide == OrderSideType.SELL && buyPrices.Any())
            {
                signalData.useTakeProfit = true;
                signalData.takeProfitPercentage = Math.Abs((float)(buyPrices.ElementAt(0) * 100 / signalData.price - 100));
                return true;
            }

            return false;
        }

        private bool TryParseStopLoss(string text, SignalData signalData)
        {
            if (Validator.TryRegexParse($"(\\b|\\S)(s+l|s+t+o+p|l+o+s+).*", text, out Match match))
            {
                if (Validator.TryRegexParse($"\\b\\d+[.,]?\\d*", match.Value, out Match stopLossTarget)
                    && Validator.TryParse(stopLossTarget.Value, out var stopLossValue, false))
                {
                    signalData.useStopLoss = true;
                    signalData.stopLossPersentage = match.Value.Substring(stopLossTarget.Index + stopLossTarget.Length).TrimStart().StartsWith('%') ? (float)stopLossValue : Math.Abs((float)(stopLossValue * 100 / signalData.price - 100));
                }

                return true;
            }

            return false;
        }

        public bool TryParse(string text, [MaybeNullWhen(false)] out List<SignalData> signalDatas)
        {
            MTLogger.Info("Signal message: " + text);

            signalDatas = new List<SignalData>();

            List<decimal> buyPrices = new List<decimal>();
            List<decimal> sellPrices = new List<decimal>();

            SignalData signalData = new SignalData();

            if (TryParseKeyWords(text, KeyWords))
            {
                signalDatas = null;
                return false;
            }

            if (TryParseExchange(text, ExchangeType.BINANCE, BinanceWords))   {
                MTLogger.Info($"Success parsed exchange: Binance");
                signalData.exchangeType = ExchangeType.BINANCE;
            }
            else if (TryParseExchange(text, ExchangeType.OKX, OkxWords))   {
                MTLogger.Info($"Success parsed exchange: OKX");
                signalData.exchangeType = ExchangeType.OKX;
            }
            else if (TryParseExchange(text, ExchangeType.BYBIT, ByBitWords)) {
                MTLogger.Info($"Success parsed exchange: BYBIT");
                signalData.exchangeType = ExchangeType.BYBIT; 
            }
            else {
                MTLogger.Info($"Failed parsed exchange");
                signalData.exchangeType = ExchangeType.BINANCE; 
            }

            if (TryParseMarket(text, MarketType.FUTURES, FuturesWords)) {
                MTLogger.Info($"Success parsed market: Futures");
                signalData.marketType = MarketType.FUTURES; 
            }
            else if (TryParseMarket(text, MarketType.SPOT, SpotWords))  {
                MTLogger.Info($"Success parsed market: Spot");
                signalData.marketType = MarketType.SPOT; 
            }
            else if (TryParseMarket(text, MarketType.DELIVERY, DeliveryWords)) {
                MTLogger.Info($"Success parsed market: Delivary");
                signalData.marketType = MarketType.DELIVERY; 
            }
            else  {
                MTLogger.Info($"Failed parsed market");
                signalData.marketType = MarketType.SPOT; 
            }

            if (!TryParseFirstSide(text, BuyWords, SellWords, out signalData.orderSide))
            {
                MTLogger.Info($"Failed parsed order side");
                signalData.orderSide = OrderSideType.BUY;
            }
            else
            {
                MTLogger.Info($"Success parsed market: {signalData.orderSide}");

                TryParseSide(text, OrderSideType.BUY, BuyWords, out buyPrices);
                TryParseSide(text, OrderSideType.SELL, SellWords, out sellPrices);
            }

            if (TryParseSymbols(text, signalData.exchangeType, signalData.marketType, out var symbols))
            {
                MTLogger.Info($"Success parsed symbols: {symbols.Join()}");

                byte[] data = signalData.Serialize();

                foreach (string symbol in symbols)
                {
                    SignalData buffer = new SignalData();
                    buffer.Deserialize(data);
                    buffer.symbol = symbol;

                    signalDatas.Add(buffer);
                }
            }
            else
            {
                MTLogger.Info($"Failed to parse Symbol; Signal message is WRONG");
                return false;
            }

            if (signalDatas.Count == 1)
            {
                if (!TryParsePrice(signalDatas[0], buyPrices, sellPrices)) {
                    MTLogger.Info($"Failed to parse Price; Signal message is WRONG");
                    return false;
                }
            }
            else
            {
                for (int i = 0; i < signalDatas.Count; i++)
                {
                    if (ExchangeManager.GetExchange(signalDatas[i].exchangeType).TryGetPrice(signalDatas[i].symbol, signalDatas[i].marketType, out var symbolPrice) && symbolPrice != null)
                    {
                        signalDatas[i].price = symbolPrice.Price;
                    }
                    else
                    {
                        signalDatas.RemoveAt(i);
                        i--;
                    }
                }
            }

            if (signalDatas.Count == 1)
            {
                MTLogger.Info($"Try to parse TP/SL");

                TryParseTakeProfit(text, signalDatas[0], buyPrices, sellPrices);
                TryParseStopLoss(text, signalDatas[0]);
            }

            return signalDatas.Count > 0;
        }
    }
}

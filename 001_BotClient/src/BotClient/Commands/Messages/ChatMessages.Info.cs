/*
 * Formats chat replies about profiles: open positions, order reports, notification choices, error
 * texts, dates, durations, balances and orders. Position and report lists are split into several
 * message chunks. The first chunk starts with the failed-connection block from FailedConnected,
 * and the last ends with the profiles that returned nothing. Each data line is built by InputItem,
 * which bolds a label and prints the value uppercase in monospace. TreeItem prefixes inner lines
 * and TreeLast prefixes the final line of a block. ChatConfig holds a configuration reference set
 * through Init and returns fixed defaults until then.
 */
using TorviNex.Commands.Managers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StepType = TorviNex.Commands.Command.StepType;

namespace TorviNex.Commands.Messages
{
    public static partial class ChatMessages
    {
        #region CHAT_MESSAGES_ELEMENTS

        /// <summary>
        /// Tree prefixes put before data lines: TreeLast for the final line of a block, TreeItem
        /// for the lines above it. They start as empty strings, so lines carry no prefix until
        /// these are assigned.
        /// </summary>
        public static string TreeLast = string.Empty;
        public static string TreeItem = string.Empty;
        public static string TreeT = string.Empty;
        public static string TreeSpace = string.Empty;

        /// <summary>
        /// Reads each setting through the stored configuration on every access, so a later Init
        /// takes effect at once. Before Init, or when it is given null, the defaults are English,
        /// Telegram and one button column.
        /// </summary>
        private static class ChatConfig
        {
            private static FileConfigManager FileConfig;

            public static LanguageType Language => FileConfig?.Language ?? LanguageType.EN;
            public static MessangerType Messanger => FileConfig?.Messanger ?? MessangerType.TELEGRAM;
            public static int CountButtonColumns => FileConfig?.CountButtonColumns ?? 1;

            public static void Init(FileConfigManager fileConfig)
            {
                FileConfig = fileConfig;
            }
        }
        #endregion

        /// <summary>
        /// Returns message chunks of at most five position blocks each. The buffer is flushed
        /// before the 6th, 11th and later positions, so 12 positions give chunks of 5, 5 and 2. The
        /// failed-connection block counts toward the first chunk only. Profiles with a null value
        /// are skipped silently. Profiles whose position dictionary is empty are listed together at
        /// the end of the last chunk.
        /// </summary>
        public static List<string> PositionsInfo(SortedDictionary<string, Dictionary<MarketType, PositionListData>> profilesPositions, IEnumerable<string> failedConnected, ExchangeType exchangeType)
        {
            StringBuilder positionBuilder = new StringBuilder();
            positionBuilder.AppendLine(FailedConnected(failedConnected));

            // With no profiles the result is one chunk holding only the failed-connection text,
            // which may be just a line break.
            if (profilesPositions.Count == 0)
            {
                return new List<string>() { positionBuilder.ToString() };
            }

            List<string> dependProfiles = new List<string>();
            List<string> finalStringAllProfilesPositions = new List<string>();

            int countAllProfilesPositions = 0;
            foreach (KeyValuePair<string, Dictionary<MarketType, PositionListData>> positionsProfile in profilesPositions)
            {
                if (positionsProfile.Value == null)
                {
                    continue;
                }

                List<string> stringAllProfilesPositions = ProfilePositionsInfo(positionsProfile.Key, positionsProfile.Value, exchangeType);
                if (stringAllProfilesPositions == null)
                {
                    dependProfiles.Add(positionsProfile.Key);
                    continue;
                }

                foreach (string position in stringAllProfilesPositions)
                {
                    // The counter runs across all profiles, so one profile's blocks can be split
                    // between two chunks.
                    if (countAllProfilesPositions > 0 && countAllProfilesPositions % 5 == 0)
                    {
                        finalStringAllProfilesPositions.Add(positionBuilder.ToString());
                        positionBuilder = new StringBuilder();
                    }

                    positionBuilder.AppendLine(position);
                    countAllProfilesPositions++;
                }
            }

            if (dependProfiles.Count > 0)
            {
                positionBuilder.AppendLine(EmptyResponeProfiles(dependProfiles));
            }

            // The buffer still holding the tail is always added, so the result is never empty.
            finalStringAllProfilesPositions.Add(positionBuilder.ToString());
            return finalStringAllProfilesPositions;
        }

        /// <summary>
        /// Returns null only when the market dictionary is empty; the caller treats that as an
        /// empty response. A profile whose markets hold no positions gets an empty list instead,
        /// and produces no text at all. Blocks are emitted per market, then per symbol entry, then
        /// per position side.
        /// </summary>
        private static List<string> ProfilePositionsInfo(string profile, Dictionary<MarketType, PositionListData> positions, ExchangeType exchangeType)
        {
            if (positions.Count == 0)
            {
                return null;
            }

            List<string> stringProfilePositions = new List<string>();

            foreach (KeyValuePair<MarketType, PositionListData> pos in positions)
            {
                foreach (ConcurrentDictionary<PositionSide, PositionData> pd in pos.Value.positions.Values)
                {
                    foreach (PositionData p in pd.Values)
                    {
                        stringProfilePositions.Add(ProfilePositionInfo(profile, p, exchangeType));
                    }
                }
            }

            return stringProfilePositions;
        }

        private static string ProfilePositionInfo(string profile, PositionData position, ExchangeType exchangeType)
        {
            // The success flag is discarded and the quote is used as the out value leaves it, so a
            // failed lookup does not stop the block from being built.
            _ = ExchangeManager.TryGetQueteByAsset(exchangeType, position.marketType, position.symbol.ToUpperInvariant(), out string quote);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Bold(profile, COLON));

            sb.Append(TreeItem, InputItem(position.symbol.ToUpper(), Translate(position.positionSide)));
            sb.Append(TreeItem, InputItem(FieldQuantity, position.positionAmount));
            sb.Append(TreeItem, InputItem(FieldPrice, $"{position.markPrice} {quote}"));
            sb.Append(TreeItem, InputItem(FieldROE, $"{position.ROE}%"));
            // PNL is rounded to five decimals, so 1.2345678 prints as 1.23457.
            sb.Append(TreeLast, InputItem(FieldPNL, $"{Math.Round(position.unrealizedPNL, 5)} {quote}"));

            return sb.ToString();
        }

        /// <summary>
        /// Builds one report string. With groupReports false it first lists totals per order
        /// comment. It then prints one block per profile when groupReports is true, and always ends
        /// with a summary line over all profiles. Percentages divide the summed totalUSDT by the
        /// average executedQtyUSDT. For example, totals 2 and 3 on orders of 100 and 200 give 5
        /// USDT and 5*100/150 = 3.33%.
        /// </summary>
        public static string Reports(SortedDictionary<string, ReportListData> reportListData, BlockingCollection<string> failedConnection, bool groupReports = true)
        {
            if (reportListData.Count == 0 && failedConnection.Count == 0)
            {
                // Only when there are neither reports nor failed profiles does it return the empty
                // text followed by a blank line.
                return TextEmpty + "\n\n";
            }

            int totalCountReports = 0;
            double total = 0;
            double totalExecutEud = 0;
            double totalComment = 0;
            double totalExecutEudComment = 0;

            Dictionary<string, List<ReportData>> groupInfo = new();
            if (!groupReports)
            {
                // Removes the listed prefixes from each orderComment on the report objects
                // themselves, so callers see the shortened comments afterwards. Reports whose
                // cleaned comments match are grouped under one key.
                foreach (ReportListData? reportInfo in reportListData.Values)
                {
                    reportInfo.reports.ForEach(report =>
                    {
                        report.orderInfo.orderComment = report.orderInfo.orderComment.Replace("Algorithm: Averages; ", null);
                        report.orderInfo.orderComment = report.orderInfo.orderComment.Replace("Algorithm: Shot; ", null);
                        report.orderInfo.orderComment = report.orderInfo.orderComment.Replace("Info: ", null);
                        // TryAdd creates a group for a new comment; for an existing one the report
                        // is appended to that group instead.
                        if (!groupInfo.TryAdd(report.orderInfo.orderComment, new List<ReportData>() { report }))
                        {
                            groupInfo[report.orderInfo.orderComment].Add(report);
                        }
                    });
                }
            }

            StringBuilder allResult = new StringBuilder();
            if (failedConnection.Count > 0)
            {
                allResult.Append(
                    $"{Bold($"{TextFailedConnect}:\n")}" +
                    TreeLast +
                    InputItem(FieldProfiles, failedConnection.OrderBy(x => x).Join()));
                allResult.Append('\n');
            }

            if (!groupReports)
            {
                foreach (KeyValuePair<string, List<ReportData>> reportInfo in groupInfo)
                {
                    reportInfo.Value.ForEach(x =>
                    {
                        totalComment += x.totalUSDT;
                    });

                    // With no value and no current level, InputItem prints just the bold comment,
                    // a colon and an empty monospace value before the line break.
                    allResult.Append(InputItem<string>(reportInfo.Key));
                    allResult.Append(
                        TreeItem +
                        InputItem(FieldOrders, reportInfo.Value.Count) +
                        TreeLast +
                        InputItem(FieldTotal, reportInfo.Value.Count > 0 ? $"{LandeRoUtils.DoubleToString(totalComment, 12)} USDT\n" : "0 USDT")
                        );
                    // totalComment is reset after each comment group, because the profile loop
                    // below reuses it.
                    totalComment = 0;
                }
            }

            foreach (KeyValuePair<string, ReportListData> reportData in reportListData)
            {
                foreach (ReportData report in reportData.Value.reports)
                {
                    // Null reports are left out of the sums but still counted by reports.Count, so
                    // they lower the averages.
                    if (report == null)
                    {
                        continue;
                    }

                    totalComment += report.totalUSDT;
                    total += report.totalUSDT;
                    totalExecutEudComment += report.executedQtyUSDT;
                    totalExecutEud += report.executedQtyUSDT;
                }

                if (groupReports)
                {
                    // Double division means an empty report list gives NaN rather than an
                    // exception. The count checks below then print zeros instead.
                    totalExecutEudComment /= reportData.Value.reports.Count;

                    allResult.Append(
                        InputItem(FieldProfile, reportData.Key) +
                        TreeItem +
                        InputItem(FieldOrders, reportData.Value.reports.Count.ToString()) +
                        TreeItem +
                        InputItem(FieldAvgOrder, $"{(reportData.Value.reports.Count > 0 ? LandeRoUtils.DoubleToString(totalExecutEudComment, 12) + " USDT" : "0 USDT")}") +
                        TreeLast +
                        InputItem(FieldTotal, $"{(reportData.Value.reports.Count > 0 ? $"{LandeRoUtils.DoubleToString(totalComment, 12)} USDT {Math.Round((totalComment * 100 / totalExecutEudComment), 2)}%" : "0 USDT 0%")}"));

                    allResult.Append("\n");
                }

                // Both per-profile sums are reset even when groupReports is false, so each profile
                // starts from zero.
                totalComment = 0;
                totalExecutEudComment = 0;
            }

            foreach (KeyValuePair<string, ReportListData> pair in reportListData)
            {
                totalCountReports += pair.Value.reports.Count;
            }

            // The overall average is taken over every report of every profile. The summary line
            // falls back to zeros when the count is zero.
            totalExecutEud /= totalCountReports;

            allResult.Append(totalCountReports > 0
                ? $"{Bold(FieldOrders)}: {totalCountReports} | {Bold(FieldAvgOrder)}: {LandeRoUtils.DoubleToString(totalExecutEud, 12) + " USDT"} | {Bold(FieldTotal)}: {LandeRoUtils.DoubleToString(total, 12)} USDT {LandeRoUtils.DoubleToString(total * 100 / totalExecutEud, 12)}%"
                : $"{Bold(FieldOrders)}: {totalCountReports} | {Bold(FieldAvgOrder)}: 0 USDT | {Bold(FieldTotal)}: 0 USDT 0%");

            allResult.Append("\n\n");

            return allResult.ToString();
        }

        /// <summary>
        /// Returns report chunks of at most three profile blocks each; the buffer is flushed before
        /// the 4th, 7th and later blocks. Null entries and profiles without reports are listed
        /// together in the last chunk.
        /// </summary>
        public static List<string> ReportsInfo(Dictionary<string, ReportListData> reportListData, IEnumerable<string> failedConnected)
        {
            StringBuilder stringAllResult = new StringBuilder();
            stringAllResult.Append(FailedConnected(failedConnected));

            if (reportListData.Count == 0)
            {
                stringAllResult.AppendLine(TextEmptyReports);
                return new List<string>() { stringAllResult.ToString() };
            }

            ReportListData reportAllProfiles = new ReportListData();
            List<string> dependProfiles = new List<string>();
            List<string> finalStringAllProfilesReports = new List<string>();

            int countAllProfilesReports = 0;
            foreach (KeyValuePair<string, ReportListData> reportsProfile in reportListData)
            {
                if (reportsProfile.Value == null)
                {
                    dependProfiles.Add(reportsProfile.Key);
                    continue;
                }

                // The flush check runs before the empty-report check, so a skipped profile never
                // leaves an empty chunk behind.
                if (countAllProfilesReports > 0 && countAllProfilesReports % 3 == 0)
                {
                    finalStringAllProfilesReports.Add(stringAllResult.ToString());
                    stringAllResult = new StringBuilder();
                }

                string? stringSpecificProfileReports = ProfileReportsInfo(reportsProfile.Key, reportsProfile.Value);
                if (string.IsNullOrEmpty(stringSpecificProfileReports))
                {
                    dependProfiles.Add(reportsProfile.Key);
                    continue;
                }

                // Only profiles that produced text feed the combined totals. The combined block is
                // recomputed from the merged report list, not from these summed fields.
                reportAllProfiles.total += reportsProfile.Value.total;
                reportAllProfiles.orderCount += reportsProfile.Value.reports.Count;
                reportAllProfiles.reports.AddRange(reportsProfile.Value.reports);

                stringAllResult.AppendLine(stringSpecificProfileReports);
                countAllProfilesReports++;
            }

            if (dependProfiles.Count > 0)
            {
                stringAllResult.AppendLine(EmptyResponeProfiles(dependProfiles));
            }

            finalStringAllProfilesReports.Add(stringAllResult.ToString());

            // The count includes null and empty profiles, so two entries of which only one has
            // reports still get a total block. The same total block is appended to every chunk,
            // not just the last.
            if (reportListData.Count > 1)
            {
                for (int i = 0; i < finalStringAllProfilesReports.Count; i++)
                {
                    finalStringAllProfilesReports[i] += ProfileReportsInfo(TextTotal, reportAllProfiles);
                }
            }

            return finalStringAllProfilesReports;
        }

        /// <summary>
        /// Returns an empty string when there are no reports, which callers use as the empty
        /// signal. Otherwise it prints the order count, the average executedQtyUSDT, the summed
        /// totalUSDT, and that sum as a percentage of the average. Every report must be non-null
        /// here.
        /// </summary>
        private static string ProfileReportsInfo(string profile, ReportListData reportListData)
        {
            if (reportListData.reports.Count == 0)
            {
                return string.Empty;
            }

            double total = 0;
            double totalExecutEud = 0;

            foreach (ReportData report in reportListData.reports)
            {
                totalExecutEud += report.executedQtyUSDT;
                total += report.totalUSDT;
            }

            totalExecutEud /= reportListData.reports.Count;

            StringBuilder report_builder = new StringBuilder();
            report_builder.AppendLine(Bold(profile, COLON));

            report_builder.Append(TreeItem, InputItem(FieldOrders, reportListData.reports.Count));
            report_builder.Append(TreeItem, InputItem(FieldAvgOrder, $"{LandeRoUtils.DoubleToPercent(totalExecutEud)} USDT"));
            report_builder.Append(TreeLast, InputItem(FieldTotal, $"{LandeRoUtils.DoubleToPercent(total)} USDT, {LandeRoUtils.DoubleToPercent(total * 100 / totalExecutEud)}%"));

            return report_builder.ToString();
        }

        /// <summary>
        /// Profile names are sorted before joining, so the text does not depend on the order they
        /// were collected in.
        /// </summary>
        public static string FailedConnected(IEnumerable<string> profiles)
        {
            if (profiles.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Bold($"{TextFailedConnect}:\n"));
                sb.Append(TreeLast, InputItem(FieldProfiles, profiles.OrderBy(x => x).Join()));

                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike FailedConnected, names keep the order given. The block is always built, even for
        /// an empty sequence.
        /// </summary>
        public static string EmptyResponeProfiles(IEnumerable<string> profiles)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Bold(TextEmpty, COLON));
            sb.AppendLine(TreeLast, InputItem(FieldProfiles, profiles.Join()));
            return sb.ToString();
        }

        /// <summary>
        /// Ends with the marker from Arrow when level equals currentLevel, otherwise with a plain
        /// line break. With the defaults, ACTION against null, there is no marker. A null name
        /// prints as an empty bold label, and a null parameter as an empty value.
        /// </summary>
        public static string InputItem<T>(string name, T parametr = default, StepType? level = StepType.ACTION, StepType? currentLevel = default)
        {
            return $"{Bold(name ?? string.Empty)}{COLON}{Monospace($"{parametr}".ToUpper())} {Arrow(level, currentLevel)}";
        }

        /// <summary>
        /// Appends infoText inside the uppercased monospace value and always ends with a line
        /// break, without the step marker.
        /// </summary>
        public static string InputItem<T>(string name, T parametr, string infoText)
        {
            return $"{Bold(name ?? string.Empty)}{COLON}{Monospace($"{parametr}{infoText}".ToUpper())}\n";
        }

        /// <summary>
        /// Null or empty input yields an empty string instead of a bold blank line.
        /// </summary>
        public static string HeaderItem(string item)
        {
            return string.IsNullOrEmpty(item) ? string.Empty : Bold(item + "\n\n");
        }

        /// <summary>
        /// Two null levels compare equal, so both left unset also produce the marker.
        /// </summary>
        public static string Arrow(StepType? level, StepType? currentLevel) => Arrow(level == currentLevel);
        public static string Arrow(bool isArrow) => (isArrow) ? "˂\n" : "\n";

        /// <summary>
        /// Fixed order in which notification labels are offered.
        /// </summary>
        public static List<string> Notifications()
        {
            return new List<string> {
                FieldEmulationON,
                FieldOrderFill,
                FieldCompleteDeals,
                FieldAlgorithmNotification,
                FieldAlgorithmLatencyNotification,
                FieldSystemStatusAlerts,
                FieldPeriodicTradingReport,
                FieldHourlyTradingReport,
                FieldTradingBan,
                FieldLicenseAPIKey,
                FieldVersionUpdate,
                FieldListingNotification,
                FieldLeverageNotification
            };
        }

        /// <summary>
        /// Yields the label of each enabled flag, in the same relative order as Notifications. A
        /// null argument yields one empty string rather than an empty sequence, so callers always
        /// get at least one item.
        /// </summary>
        public static IEnumerable<string> SelectedNotifications(NotificationData data)
        {
            if (data == null)
            {
                yield return string.Empty;
                yield break;
            }

            if (data.NotificationsEmulationEnabled)
            {
                yield return FieldEmulationON;
            }

            if (data.NotificationsSendOrderFilled)
            {
                yield return FieldOrderFill;
            }

            if (data.NotificationsSendUserNotification)
            {
                yield return FieldCompleteDeals;
            }

            if (data.NotificationsSendAlgorithmNotification)
            {
                yield return FieldAlgorithmNotification;
            }

            if (data.NotificationsSendPerformanceAlerts)
            {
                yield return FieldSystemStatusAlerts;
            }

            if (data.NotificationsSendReportNotification)
            {
                yield return FieldPeriodicTradingReport;
            }

            if (data.NotificationsSendReportHourNotification)
            {
                yield return FieldHourlyTradingReport;
            }

            if (data.NotificationsSendBanNotification)
            {
                yield return FieldTradingBan;
            }

            if (data.NotificationsSendLicenseNotification)
            {
                yield return FieldLicenseAPIKey;
            }

            if (data.NotificationsSendUpdateNotification)
            {
                yield return FieldVersionUpdate;
            }

            if (data.NotificationsSendListingNotification)
            {
                yield return FieldListingNotification;
            }

            if (data.NotificationsSendLeverageNotification)
            {
                yield return FieldLeverageNotification;
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string, so the result can be appended
        /// unconditionally.
        /// </summary>
        public static string DifferenExchanges(string profiles)
        {
            return string.IsNullOrEmpty(profiles) ?
                string.Empty :
                $"\n{ErrorOtherExchange}: {profiles}\n{ErrorCantSelectDifferentExchange}";
        }

        public static string NotFoundProfiles(string profiles)
        {
            return string.IsNullOrEmpty(profiles) ?
                string.Empty :
                $"{ErrorNotFound}{COLON}{profiles}";
        }

        /// <summary>
        /// Counts entries split on commas and spaces, ignoring empty pieces, to choose the singular
        /// or plural message. "BTC" uses the singular, "BTC, ETH" the plural. The input must not be
        /// null, because Split is called on it.
        /// </summary>
        public static string IncorrectSymbols(string symbols)
        {
            return symbols.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Length <= 1
                ? $"{ErrorIncorrectSymbol}{COLON}{symbols}"
                : $"{ErrorIncorrectSymbols}{COLON}{symbols}";
        }

        /// <summary>
        /// Same singular or plural choice as IncorrectSymbols, applied to profile names.
        /// </summary>
        public static string IncorrectProfiles(string profiles)
        {
            return profiles.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Length <= 1
                ? $"{ErrorIncorrectProfile}{COLON}{profiles}"
                : $"{ErrorIncorrectProfiles}{COLON}{profiles}";
        }

        public static string FailedConnection(string profileName)
        {
            StringBuilder sb = new StringBuilder(InputItem(FieldProfile, profileName));
            sb.Append(TreeLast);
            sb.Append(InputItem(TextAnswer, TextFailedConnect));
            sb.Append('\n');

            return sb.ToString();
        }

        /// <summary>
        /// With dateFormat set, it returns the format hint and ignores dateTime. Otherwise year,
        /// month and day are printed without zero padding, and a null value prints only the
        /// separators.
        /// </summary>
        public static string DateTimeConvert(DateTimeOffset? dateTime, bool dateFormat = false)
        {
            return dateFormat
                ? Monospace(TextDateFormat)
                : Monospace($"[ {dateTime?.Year}/{dateTime?.Month}/{dateTime?.Day} ]");
        }

        /// <summary>
        /// Includes only the parts that are greater than zero and trims the trailing colon. 3661
        /// seconds gives "1h:1m:1s", 3600 gives "1h", and zero or negative input gives an empty
        /// string. Fractional seconds are dropped.
        /// </summary>
        public static string TimceConvert(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            string time = string.Empty;

            if (t.Days > 0)
            {
                time += $"{t.Days}d:";
            }

            if (t.Hours > 0)
            {
                time += $"{t.Hours}h:";
            }

            if (t.Minutes > 0)
            {
                time += $"{t.Minutes}m:";
            }

            if (t.Seconds > 0)
            {
                time += $"{t.Seconds}s:";
            }

            return time.Trim(':');
        }

        public static string AvaibleAssetsInfo(string asset, BalanceData balanceData)
        {
            // Rounds toward negative infinity at three decimals, so 1.23456 shows as 1.234 and
            // -1.2341 as -1.235.
            return $"{asset.ToUpper()} [{Math.Round(balanceData.AvailableAmount, 3, MidpointRounding.ToNegativeInfinity)}]";
        }

        public static string TPSLInfo(TPSLInfoData tpslData)
        {
            // The order value shown is quantity times entry price.
            return $"{tpslData.symbol} | {FieldOrder}: {tpslData.qty * tpslData.entryPrice} | TP: {Translate(tpslData.takeProfitSettings.isOn)}, SL: {Translate(tpslData.stopLossSettings.isOn)}";
        }

        public static string OrderInfo(OrderData orderData, ExchangeType exchangeType)
        {
            return $"{orderData.symbol}  {orderData.price}  {Translate(orderData.side)}  {FieldOrder}: {orderData.qty * orderData.price} {ExchangeManager.ContainsBaseAsset(exchangeType, orderData.marketType, orderData.symbol)}";
        }

        internal static bool IsActiveOrder(OrderData data)
        {
            // An order is active only with a positive quantity and a status of NEW or
            // PARTIALLY_FILLED. An emulated order qualifies only when it is neither a stop-loss
            // nor a take-profit.
            return data.qty > 0 && (data.status == OrderStatus.NEW || data.status == OrderStatus.PARTIALLY_FILLED) && (!data.isEmulated || (!data.isStopLoss && !data.isTakeProfit));
        }

        /// <summary>
        /// Only RU gets the Russian label; every other language uses the English one.
        /// </summary>
        public static string PageFrom(int currentPage, int pages)
        {
            string pageFrom;
            if (Language == LanguageType.RU)
            {
                pageFrom = $"[Страница: {currentPage}/{pages}]";
            }
            else
            {
                pageFrom = $"[Page: {currentPage}/{pages}]";
            }

            return pageFrom;
        }

        /// <summary>
        /// Each group starts after a blank line with its key, followed by one "command -
        /// description" line per entry.
        /// </summary>
        private static string DescriptionCommands()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var group in GroupCommands)
            {
                sb.Append($"\n{group.Key}\n");
                foreach (var item in group.Value)
                {
                    sb.Append($"{item.Key} - {item.Value}\n");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds title under the given key and returns true. If title is already taken, it counts
        /// keys equal to title ignoring case, then raises the suffix until "title_n" is free. So
        /// with "Main" and "Main_2" present, nextTitle becomes "Main_3". titles.values must already
        /// be created.
        /// </summary>
        private static bool TryAddTitle(long key, string title, out string nextTitle, ref TitleValues titles)
        {
            nextTitle = title;
            if (titles.values.TryAdd(title, key.ToString()))
                return true;
            int count = titles.values.Count(item => string.Equals(item.Key, title, StringComparison.CurrentCultureIgnoreCase));
            while (titles.values.ContainsKey($"{title}_{count + 1}"))
                count++;
            nextTitle = $"{title}_{count + 1}";
            return titles.values.TryAdd($"{title}_{count + 1}", key.ToString());
        }

        /// <summary>
        /// Wraps the title dictionary, which maps each shown title to its numeric key as a string.
        /// It is passed by ref so TryAddTitle works on the caller's copy.
        /// </summary>
        private struct TitleValues
        {
            public Dictionary<string, string> values;
        }
    }
}

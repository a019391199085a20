/*
 * Turns enum values and per-profile data into chat text. The Translate extensions map enum members
 * to text members of ChatMessages, and any member not listed maps to an empty string. Formating
 * and its wrappers (Bold, Italic, Link and others) wrap a value in a tag named by the TagType's
 * Description only when Messanger is TELEGRAM, and return plain text otherwise; RemoveTags strips
 * those tags again. The report builders put the failed-connection text first and draw each profile
 * as a tree using TreeItem and TreeLast. Most of them split output into several strings after a
 * fixed number of profiles, so each string can go out as its own message.
 */
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.StaticServices;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace TorviNex.Commands.Messages
{
    public static partial class ChatMessages
    {
        #region translate extensions
        /// <summary>
        /// Maps the auto-stop trigger to its display text. Any member not listed returns an empty
        /// string rather than throwing, so callers that concatenate the result just get no text.
        /// </summary>
        public static string Translate(this CommandAutoStopAction.AutostopType autostopType)
        {
            return autostopType switch
            {
                CommandAutoStopAction.AutostopType.ON_BALANCE => TextOnBalance,
                CommandAutoStopAction.AutostopType.ON_REPORT => TextOnReport,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// Returns the display text for an auto-stop action; members that are not listed give an
        /// empty string.
        /// </summary>
        public static string Translate(this CommandAutoStopAction.ActionType actionType)
        {
            return actionType switch
            {
                CommandAutoStopAction.ActionType.START => TextStart,
                CommandAutoStopAction.ActionType.STOP => TextStop,
                CommandAutoStopAction.ActionType.REMOVE => TextRemove,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// ClientOrderType and OrderType below map to the same five texts, so both enums show
        /// identical labels for matching members.
        /// </summary>
        public static string Translate(this ClientOrderType clientOrderType)
        {
            return clientOrderType switch
            {
                ClientOrderType.LIMIT => TextLimitOrder,
                ClientOrderType.MARKET => TextMarketOrder,
                ClientOrderType.STOP_LIMIT => TextStopLimitOrder,
                ClientOrderType.STOP_MARKET => TextStopMarketOrder,
                ClientOrderType.POST_ONLY => TextPostOnlyOrder,
                _ => string.Empty,
            };
        }
        public static string Translate(this OrderType orderType)
        {
            return orderType switch
            {
                OrderType.LIMIT => TextLimitOrder,
                OrderType.MARKET => TextMarketOrder,
                OrderType.STOP_LIMIT => TextStopLimitOrder,
                OrderType.STOP_MARKET => TextStopMarketOrder,
                OrderType.POST_ONLY => TextPostOnlyOrder,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// Sell and buy map to their texts. Any other value yields an empty string.
        /// </summary>
        public static string Translate(this OrderSideType orderSideType)
        {
            return orderSideType switch
            {
                OrderSideType.SELL => TextSell,
                OrderSideType.BUY => TextBuy,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// Only the three listed exchanges have a label; any other ExchangeType member renders as
        /// an empty string.
        /// </summary>
        public static string Translate(this ExchangeType exchangeType)
        {
            return exchangeType switch
            {
                ExchangeType.BINANCE => TextBinance,
                ExchangeType.OKX => TextOKX,
                ExchangeType.BYBIT => TextBybit,
                _ => string.Empty,
            };
        }
        public static string Translate(this PositionSide positionSide)
        {
            return positionSide switch
            {
                PositionSide.SHORT => TextShort,
                PositionSide.LONG => TextLong,
                PositionSide.BOTH => TextBoth,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// CANCEL here and in the TPSL action translation below share the same TextCancel text.
        /// </summary>
        public static string Translate(this CommandGetOrdersInfo.ActionType action)
        {
            return action switch
            {
                CommandGetOrdersInfo.ActionType.ORDERS_INFO => TextInfo,
                CommandGetOrdersInfo.ActionType.ORDERS_CANCEL => TextCancel,
                _ => string.Empty,
            };
        }
        public static string Translate(this CommandTPSLAction.ActionType action)
        {
            return action switch
            {
                CommandTPSLAction.ActionType.CANCEL => TextCancel,
                CommandTPSLAction.ActionType.PANIC => TextPanic,
                CommandTPSLAction.ActionType.SPLIT => TextSplit,
                CommandTPSLAction.ActionType.JOIN => TextJoin,
                _ => string.Empty,
            };
        }
        public static string Translate(this AlgorithmData.ActionType actionType)
        {
            return actionType switch
            {
                AlgorithmData.ActionType.START_ALL => TextStartAll,
                AlgorithmData.ActionType.STOP_ALL => TextStopAll,
                _ => string.Empty,
            };
        }
        public static string Translate(this ModifyLeverageRequestData.ActionType actionType)
        {
            return actionType switch
            {
                ModifyLeverageRequestData.ActionType.MODIFY_TO_NEW => TextModifyToNew,
                ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX => TextModifyToMax,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Gives each parameter group its button caption, so a caller can label a group from its
        /// enum value alone.
        /// </summary>
        public static string Translate(this GroupParametersType parametrsType)
        {
            return parametrsType switch
            {
                GroupParametersType.NAME => TextButtonAlgorithmName,
                GroupParametersType.MARKET_AND_ASSETS => TextButtonMarketAndAssets,
                GroupParametersType.ORDER => TextButtonOrder,
                GroupParametersType.TAKE_PROFIT => TextButtonTakeProfit,
                GroupParametersType.STOP_LOSS => TextButtonStopLoss,
                GroupParametersType.ALGORITHM_PARAMETERS => TextButtonAlgorithmParameters,
                _ => string.Empty,
            };
        }
        /// <summary>
        /// Reads the TimeFrame's numeric value as a number of seconds and chooses the largest unit
        /// that fits: seconds below 60, minutes below 3600, hours below 86400, days otherwise. The
        /// unit word comes from the matching *ToString extension for that count. For example, 900
        /// gives 15 with MinutesToString, and 14400 gives 4 with HoursToString.
        /// </summary>
        public static string Translate(this TimeFrame timeFrame)
        {
            int seconds = (int)timeFrame;

            string result;
            if (seconds < 3600)
            {
                if (seconds < 60)
                    result = $"{seconds} {seconds.SecondsToString()}";
                else
                {
                    // Integer division truncates, so a value that is not a whole number of minutes
                    // is rounded down (90 seconds shows as 1 minute).
                    var mins = seconds / 60;
                    result = $"{mins} {mins.MinutesToString()}";
                }
            }
            else
            {
                if (seconds < 86400)
                {
                    var hours = seconds / 3600;
                    result = $"{hours} {hours.HoursToString()}";
                }
                else
                {
                    // Every value of 86400 or more is shown in whole days, with the remainder
                    // dropped; 129600 seconds shows as 1 day.
                    var days = seconds / 86400;
                    result = $"{days} {days.DaysToString()}";
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Builds the final text for a value. The optional values are passed through the Join
        /// extension and placed right after the value, inside the same tag. The url is used only
        /// for LINK, and only on Telegram.
        /// </summary>
        public static string Formating<T>(this T value, TagType tag, string? url = null, string[]? values = null)
        {
            string result;
            // On any messenger other than Telegram the tag and url are ignored and only the plain
            // value plus values is returned.
            if (Messanger != MessangerType.TELEGRAM)
            {
                result = $"{value}{values?.Join()}";
            }
            else
            {
                // UNKNOWN adds no tag. LINK puts the url into an href attribute. Every other tag
                // is wrapped as an opening and closing pair named by the enum's Description.
                result = tag switch
                {
                    TagType.UNKNOWN => $"{value}{values?.Join()}",
                    TagType.LINK => $"<{tag.Description()} href=\"{url}\">{value}{values?.Join()}</{tag.Description()}>",
                    _ => $"<{tag.Description()}>{value}{values?.Join()}</{tag.Description()}>",
                };
            }

            return result;
        }
        /// <summary>
        /// Any suffix passed in values, such as COLON, is placed inside the bold tag, so the suffix
        /// gets the same styling as the value.
        /// </summary>
        public static string Bold<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.BOLD, null, values);
        }
        public static string Italic<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.ITALIC, null, values);
        }
        public static string Underline<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.UNDERLINE, null, values);
        }
        public static string Strikeline<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.STRIKELINE, null, values);
        }
        /// <summary>
        /// The only wrapper that takes a url; it goes into the href attribute on Telegram and is
        /// dropped on other messengers.
        /// </summary>
        public static string Link<T>(this T value, string url, params string[] values)
        {
            return Formating(value, TagType.LINK, url, values);
        }
        public static string Spoiler<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.SPOILER, null, values);
        }
        public static string Preformated<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.PREFORMATTED, null, values);
        }
        public static string Monospace<T>(this T value, params string[] values)
        {
            return Formating(value, TagType.MONOSPACE, null, values);
        }
        /// <summary>
        /// Undoes Formating by removing the plain opening and closing form of every TagType's
        /// description.
        /// </summary>
        public static string RemoveTags(this string value)
        {
            foreach (var tag in Enum.GetValues<TagType>())
            {
                value = value.Replace("<" + tag.Description() + ">", null)
                             .Replace("</" + tag.Description() + ">", null);
            }
            // Link openings carry an href attribute, so the exact replacements above miss them.
            // This regex removes "<a", at most one further character, "href=\"", the shortest
            // quoted text and the closing quote and bracket.
            return Regex.Replace(value, "<a.?href=\".*?\">", string.Empty);
        }

        /// <summary>
        /// Groups the per-order answers of each profile into pages of five profiles. The
        /// failed-connection text appears only at the start of the first page. Profiles with a null
        /// answer map are skipped and not counted. For example, 12 non-null profiles give pages of
        /// 5, 5 and 2.
        /// </summary>
        public static List<string> CoreAnswerProfilesItem(SortedDictionary<string, ConcurrentDictionary<string, NotificationMessageData>?> profilesAnswers, IEnumerable<string> failedConnected)
        {
            StringBuilder builder = new();
            builder.Append(FailedConnected(failedConnected));

            // With no profiles, a single page is returned that holds only the failed-connection
            // text, which may itself be empty.
            if (profilesAnswers.Count == 0)
                return new List<string> { builder.ToString() };

            List<string> result = new();
            int counter = 0;
            foreach (var item in profilesAnswers)
            {
                if (item.Value != null)
                {
                    // The page break is checked before appending, so the sixth, eleventh and later
                    // profiles start a new page, and a page is never left empty.
                    if (counter > 0 && (counter % 5) == 0)
                    {
                        result.Add(builder.ToString());
                        builder = new();
                    }

                    // Copying the concurrent map into a SortedDictionary takes a snapshot ordered
                    // by key before grouping.
                    builder.AppendLine(CoreAnswersProfile(item.Key, new(item.Value)));
                    counter++;
                }
            }

            // The last page is always added, even when it holds fewer than five profiles.
            result.Add(builder.ToString());
            return result;
        }
        /// <summary>
        /// Counts the answers of one profile by message text. An answer whose notificationCode is
        /// -1 counts under TextSuccess. Any other answer counts under its own msgString, so
        /// identical errors are merged. For example, two successes and one error give two lines,
        /// each with its count.
        /// </summary>
        private static string CoreAnswersProfile(string profile, SortedDictionary<string, NotificationMessageData> data)
        {
            SortedDictionary<string, int> groups = new();
            StringBuilder builder = new();

            int count = 0;
            foreach (var item in data)
            {
                string key = (int)item.Value.notificationCode == -1 ? TextSuccess : item.Value.msgString;
                groups.TryAdd(key, 0);
                groups[key]++;
            }

            // With no answers the profile is left out entirely. The caller still calls AppendLine
            // on the result, which adds an empty line.
            if (groups.Count == 0)
                return string.Empty;

            builder.AppendLine(profile);
            foreach (var item in groups)
            {
                // Every group but the last gets the TreeItem marker and the last gets TreeLast,
                // which closes the tree.
                builder.Append(count < groups.Count - 1 ? TreeItem : TreeLast);
                builder.Append(InputItem(item.Key, item.Value));

                count++;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds balance pages of three profiles each. All positive amounts are added up per asset
        /// across profiles. Profiles that report no positive balance are collected and listed
        /// together at the end rather than shown as empty entries.
        /// </summary>
        public static List<string> TextBalanceInfo(SortedDictionary<string, AccountInfoData> profileceAccountInfoData, IEnumerable<string> failedConnected)
        {
            SortedDictionary<string, double> allBalances = new();
            List<string> profilesError = new();
            StringBuilder builder = new();
            builder.Append(FailedConnected(failedConnected));

            if (profileceAccountInfoData.Count == 0)
                return new List<string> { builder.ToString() };

            List<string> result = new();
            int counter = 0;
            foreach (var item in profileceAccountInfoData)
            {
                if (item.Value != null)
                {
                    if (counter > 0 && (counter % 3) == 0)
                    {
                        result.Add(builder.ToString());
                        builder = new();
                    }

                    // TextBalanceProfile adds this profile's amounts into allBalances and returns
                    // an empty string when the profile has no positive balance. That empty result
                    // is how a profile ends up in the error list.
                    string info = TextBalanceProfile(item.Key, item.Value, ref allBalances);
                    if (string.IsNullOrEmpty(info))
                        profilesError.Add(item.Key);
                    else
                        builder.AppendLine(info);
                    counter++;
                }
            }

            // The error list goes onto the last page only.
            if (profilesError.Count > 0)
                builder.AppendLine(EmptyResponeProfiles(profilesError));

            result.Add(builder.ToString());
            // Totals are added only after the loop, once allBalances is complete. They are
            // appended to every page, and only when there is more than one entry and not every
            // entry failed.
            if (profileceAccountInfoData.Count > 1 && profilesError.Count != profileceAccountInfoData.Count)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    result[i] += TextAllBalances(allBalances);
                }
            }

            return result;
        }
        /// <summary>
        /// Keeps only assets whose totalAmount is above zero, so zero or negative balances are
        /// neither shown nor summed. Asset keys are uppercased only for display. Keys that differ
        /// only in case are summed separately, because they are separate keys in allBalances.
        /// </summary>
        private static string TextBalanceProfile(string profile, AccountInfoData accountInfoData, ref SortedDictionary<string, double> allBalances)
        {
            Dictionary<string, BalanceData> positiveBalanes = accountInfoData.balances.Where(x => x.Value.totalAmount > 0.0).ToDictionary(x => x.Key, x => x.Value);
            int count = positiveBalanes.Count();

            if (count == 0)
                return string.Empty;

            StringBuilder builder = new();
            builder.AppendLine(profile.Bold(COLON));

            int counter = 0;
            foreach (var balance in positiveBalanes)
            {
                builder.Append(counter == count - 1 ? TreeLast : TreeItem);
                builder.Append(InputItem(balance.Key.ToUpper(), balance.Value.totalAmount.DoubleToString()));
                counter++;

                // The first time an asset appears it is added with its amount; later profiles add
                // to it. For example, BTC 0.5 in one profile and 0.25 in another total 0.75.
                if (!allBalances.TryAdd(balance.Key, balance.Value.totalAmount))
                    allBalances[balance.Key] += balance.Value.totalAmount;
            }

            // The trailing blank line separates this profile's block from the next one on the
            // page.
            builder.AppendLine();
            return builder.ToString();
        }
        /// <summary>
        /// Draws the cross-profile totals under a bold "all profiles" heading. Assets are listed in
        /// the sorted key order of the dictionary.
        /// </summary>
        private static string TextAllBalances(SortedDictionary<string, double> balances)
        {
            StringBuilder builder = new();
            builder.AppendLine((TextAll + " " + TextProfiles).Bold());

            int counter = 0;
            foreach (var balance in balances)
            {
                builder.Append(counter == balances.Count - 1 ? TreeLast : TreeItem);
                builder.Append(InputItem(balance.Key.ToUpper(), balance.Value.DoubleToString()));
                counter++;
            }
            builder.AppendLine();
            return builder.ToString();
        }

        /// <summary>
        /// Lists only the orders whose key appears in selected, and returns an empty string when
        /// none match. A null order map means the profile could not be reached, so the
        /// failed-connection text for that profile is returned instead.
        /// </summary>
        public static string TextOrdersInfo(string profileName, ConcurrentDictionary<string, OrderData>? data, IEnumerable<string> selected)
        {
            if (data != null)
            {
                StringBuilder builder = new(string.Empty);
                foreach (var order in data)
                {
                    if (selected.Contains(order.Key))
                    {
                        builder.Append(InputItem(order.Value.symbol.ToUpper(), order.Value.side.Translate()));
                        // Price is written by hand rather than through InputItem, so the monospace
                        // price and the quantity item share one tree line.
                        builder.Append(TreeItem + (FieldPrice + COLON).Bold() + $"{order.Value.price} ".Monospace() + InputItem(FieldQuantity, order.Value.qty));
                        // Order size is quantity times price, with price cast to decimal so it can
                        // be multiplied by the decimal quantity.
                        builder.Append(TreeItem + InputItem(FieldOrderSize, order.Value.qty * (decimal)order.Value.price));
                        builder.Append(TreeItem + InputItem(FieldOrderType, order.Value.orderType.Translate()));
                        builder.Append(TreeItem + InputItem(FieldTP, $"{order.Value.takeProfitSettings.percentage}% {order.Value.takeProfitSettings.isOn.Translate()}"));
                        builder.Append(TreeItem + InputItem(FieldSL, $"{order.Value.stopLossSettings.percentage}% {order.Value.stopLossSettings.isOn.Translate()}"));
                        // A missing or empty comment shows as "N/A". Otherwise the listed prefixes
                        // are removed in any letter case, using invariant-culture comparison, and
                        // whatever text is left is shown.
                        builder.Append(TreeLast + InputItem(FieldComment, string.IsNullOrEmpty(order.Value.info.orderComment)
                                                                                ? "N/A"
                                                                                : order.Value.info.orderComment.Replace("ALGORITHM: ", null, true, System.Globalization.CultureInfo.InvariantCulture)
                                                                                                               .Replace("SHOT; ", null, true, System.Globalization.CultureInfo.InvariantCulture)
                                                                                                               .Replace("AVERAGES; ", null, true, System.Globalization.CultureInfo.InvariantCulture)
                                                                                                               .Replace("INFO: ", null, true, System.Globalization.CultureInfo.InvariantCulture)));
                        // A newline after each order's block separates consecutive orders.
                        builder.Append('\n');
                    }
                }

                return builder.ToString();
            }
            else
            {
                return FailedConnection(profileName);
            }
        }

        /// <summary>
        /// Draws all profiles as one box-drawing table with eleven columns. The header row and
        /// every data row must list their cells in the same order as sizeColumns.
        /// </summary>
        public static string TextCoreInfoTable(SortedDictionary<string, CoreStatusData?> profilesCoreStatus, IEnumerable<string> failedConnected)
        {
            // The first column is two wider than MaxLenghtKey's result for the profile names.
            // Every other column is two wider than its header text.
            List<int> sizeColumns = new() { Extensions.MaxLenghtKey(profilesCoreStatus) + 2, FieldCPULoad.Length + 2, FieldRAMAvailable.Length + 2, FieldCoreRAM.Length + 2, FieldFreeDiskSpace.Length + 2, FieldCoreThread.Length + 2, FieldCoreLicense.Length + 2, FieldCoreVersion.Length + 2, FieldCoreNameOS.Length + 2, FieldApiExpiredTime.Length + 2, FieldLatency.Length + 2 };
            int countColumns = sizeColumns.Count;

            // Draws one horizontal rule: the left corner, then for each column AppendX called with
            // a dash and that column's width, a junction between columns but not after the last,
            // and finally the right corner.
            string BuildBorder(string angleLeft, string angleMidle, string andleRight)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(angleLeft);
                for (int i = 0; i < countColumns; i++)
                {
                    sb.AppendX("─", sizeColumns[i]);

                    if (i != countColumns - 1)
                    {
                        sb.Append(angleMidle);
                    }
                }
                sb.Append(andleRight);

                return sb.ToString();
            }

            // Pads each cell on the left and right using the pair DevideSpace returns for the
            // column width and text length. Each cell is closed with a vertical bar. A row with
            // more cells than sizeColumns would index past the width list.
            string BuildRow(string[] columns)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("│");
                for (int i = 0; i < columns.Length; i++)
                {
                    var res = Extensions.DevideSpace(sizeColumns[i], columns[i].Length);
                    sb.Append(new string(' ', res.Item1), columns[i], new string(' ', res.Item2));
                    sb.Append("│");
                }

                return sb.ToString();
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendLine(BuildBorder("╭", "┬", "╮"));
            builder.AppendLine(BuildRow(new string[] { FieldProfile, FieldCPULoad, FieldRAMAvailable, FieldCoreRAM, FieldFreeDiskSpace, FieldCoreThread, FieldCoreLicense, FieldCoreVersion, FieldCoreNameOS, FieldApiExpiredTime, FieldLatency }));


            foreach (var item in profilesCoreStatus)
            {
                // A separator line goes before every data row, so the header and each profile sit
                // in their own band.
                builder.AppendLine(BuildBorder("├", "┼", "┤"));

                // A profile with no status still gets a row, with EMPTY_CORE_STATUS_DATA in every
                // column after the name.
                if (item.Value == null)
                {
                    builder.AppendLine(BuildRow(new[] { item.Key, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA, EMPTY_CORE_STATUS_DATA }));
                    continue;
                }

                builder.AppendLine(BuildRow(new[] { item.Key, $"{item.Value.avgCPU}{"%"}", $"{item.Value.coreCPU} {MEGABYTE}", $"{item.Value.avgMemory} {MEGABYTE}", $"{item.Value.coreUsedMB} {MEGABYTE}", $"{item.Value.coreThreads}", $"{item.Value.licenseName}", $"{item.Value.buildVersion}", $"{item.Value.coreNameOS}", $"{item.Value.exchangeAPIKeysExpirationTime.ToDateTimeString("yyyy-MM-dd")}", $"{item.Value.avgCoreExchageLatency} {MILLISECONDS}" }));
            }
            // The bottom border closes the table even when there are no profile rows.
            builder.AppendLine(BuildBorder("╰", "┴", "╯"));
            return builder.ToString();
        }

        /// <summary>
        /// Builds the same status as a vertical list instead of a table, in pages of three
        /// profiles. Unlike the table, profiles with null status are skipped and not counted.
        /// </summary>
        public static List<string> TextCoreInfo(SortedDictionary<string, CoreStatusData?> profilesCoreStatus, IEnumerable<string> failedConnected)
        {
            StringBuilder builder = new();
            builder.Append(FailedConnected(failedConnected));

            if (profilesCoreStatus.Count == 0)
                return new List<string> { builder.ToString() };

            List<string> result = new();
            int counter = 0;
            foreach (var profile in profilesCoreStatus)
            {
                if (profile.Value != null)
                {
                    if (counter > 0 && (counter % 3) == 0)
                    {
                        result.Add(builder.ToString());
                        builder = new();
                    }

                    builder.AppendLine(TextCoreStatusProfile(profile.Key, profile.Value));
                    counter++;
                }
            }

            result.Add(builder.ToString());
            return result;
        }
        /// <summary>
        /// Renders one profile as a tree of field and value lines. Units are passed as suffixes to
        /// Monospace, so each unit sits inside the monospace tag with its number.
        /// </summary>
        private static string TextCoreStatusProfile(string profile, CoreStatusData data)
        {
            var builder = new StringBuilder();
            builder.AppendLine(profile.Bold(COLON));
            builder.AppendLine(TreeItem + FieldCPULoad.Bold(COLON) + data.avgCPU.Monospace("%"));
            builder.AppendLine(TreeItem + FieldCoreCPU.Bold(COLON) + data.coreCPU.Monospace("%"));
            builder.AppendLine(TreeItem + FieldRAMAvailable.Bold(COLON) + data.avgMemory.Monospace(MEGABYTE));
            builder.AppendLine(TreeItem + FieldCoreRAM.Bold(COLON) + data.coreUsedMB.Monospace(MEGABYTE));
            builder.AppendLine(TreeItem + FieldFreeDiskSpace.Bold(COLON) + data.freeMB.Monospace(MEGABYTE));
            builder.AppendLine(TreeItem + FieldCoreThread.Bold(COLON) + data.coreThreads.Monospace());
            builder.AppendLine(TreeItem + FieldCoreLicense.Bold(COLON) + data.licenseName.Monospace());
            builder.AppendLine(TreeItem + FieldCoreVersion.Bold(COLON) + data.buildVersion.Monospace());
            builder.AppendLine(TreeItem + FieldCoreNameOS.Bold(COLON) + data.coreNameOS.Monospace());
            // The API key expiry is formatted as a year-month-day date.
            builder.AppendLine(TreeItem + FieldApiExpiredTime.Bold(COLON) + data.exchangeAPIKeysExpirationTime.ToDateTimeString("yyyy-MM-dd").Monospace());
            builder.AppendLine(TreeLast + FieldLatency.Bold(COLON) + data.avgCoreExchageLatency.Monospace(MILLISECONDS));

            return builder.ToString();
        }

        /// <summary>
        /// Puts every profile's auto-stop result on a single page, however many there are. With an
        /// empty list, only the failed-connection text is returned.
        /// </summary>
        public static List<string> AutoStopsResult(List<(string, bool)> profilesResult, IEnumerable<string> failedConnected)
        {
            StringBuilder builder = new();
            builder.Append(FailedConnected(failedConnected));

            if (profilesResult.Count == 0)
                return new List<string> { builder.ToString() };

            List<string> result = new();
            foreach (var item in profilesResult)
            {
                builder.Append(AutoStopInfo(item.Item1, item.Item2));
            }

            result.Add(builder.ToString());
            return result;
        }
        /// <summary>
        /// Writes the profile name item followed by a closing tree item that holds the boolean
        /// result.
        /// </summary>
        public static string AutoStopInfo(string name, bool result)
        {
            StringBuilder builder = new();
            builder.Append(InputItem(FieldProfile, name));
            builder.AppendLine(TreeLast + InputItem(TextAnswer, result));
            return builder.ToString();
        }
    }
}

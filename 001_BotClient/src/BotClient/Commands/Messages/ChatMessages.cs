/*
 * Builds the MessageData screens the chat bot shows at each selection step. Most methods turn
 * domain data (symbols, markets, balances, channels, profiles, algorithms) into a label-to-value
 * dictionary or a list. They wrap it in inline ButtonsData with a navigation row and pair it with
 * a prompt and an error text. Every AvailableMarket overload first reduces its input to a
 * per-market count, then hands off to the ConcurrentDictionary<MarketType, int> overload that
 * builds the buttons. NotValid and both AddDescription methods change the MessageData they are
 * given and return it, so they can be applied to a builder's result.
 */
using TorviNex.Commands.Managers;
using TorviNex.Types;
using TorviNex.Utils;
using TorviNex.Types.Enums;
using LandeRo.Network;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using LandeRo.Types;
using LandeRo.Algorithms;
using LandeRo.Utils;
using LandeRo;

namespace TorviNex.Commands.Messages
{
	public static partial class ChatMessages
	{
		/// <summary>
		/// Puts TextMessage in front of the current BaseText and returns the same instance. The
		/// lock on the message keeps this from interleaving with the appending overload on the same
		/// object.
		/// </summary>
		public static MessageData AddDescription(string TextMessage, MessageData dataMessage)
		{
			lock (dataMessage)
			{
				dataMessage.BaseText = TextMessage + dataMessage.BaseText;
				return dataMessage;
			}
		}

		/// <summary>
		/// Unlike the overload above, this one appends: with BaseText "Hello" and TextMessage "
		/// world" the result is "Hello world". It returns the same instance, so calls can be
		/// chained.
		/// </summary>
		public static MessageData AddDescription(this MessageData dataMessage, string TextMessage)
		{
			lock (dataMessage)
			{
				dataMessage.BaseText += TextMessage;
				return dataMessage;
			}
		}

		/// <summary>
		/// When there is more than one symbol, the navigation row is All_BackNext_MenuExecute
		/// instead of BackNext_MenuExecute. A lazy symbols sequence is enumerated twice, once by
		/// ListButtons and once by Count.
		/// </summary>
		public static MessageData SelectSymbols(IEnumerable<string> symbols)
		{
			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtons(symbols, CountButtonColumns),
				BaseButtons = symbols.Count() > 1 ? BaseButtons.All_BackNext_MenuExecute : BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextInputSymbol,
				ErrorText = ErrorSymbol,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// Shows every notification as a one-column checkbox list, with the entries from
		/// SelectedNotifications(data) checked.
		/// </summary>
		public static MessageData Notification(NotificationData data)
		{
			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(Notifications(), SelectedNotifications(data), 1),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextNotification,
				ErrorText = ErrorNotification,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// Destination markets are the markets returned for this quote, plus extras, minus the
		/// source market.
		/// </summary>
		public static MessageData MessageTransferMarket(ExchangeType exchange, MarketType from, string quote)
		{
			if (ExchangeManager.TryGetMarketsByQuote(exchange, quote, out HashSet<MarketType> markets))
			{
				// The quote is compared ignoring case, so "BNB" and "bnb" both take this branch
				// when moving from SPOT on BINANCE.
				if (exchange == ExchangeType.BINANCE && String.Equals(quote,"bnb", StringComparison.InvariantCultureIgnoreCase) && from == MarketType.SPOT)
				{
					_ = markets.Add(MarketType.DELIVERY);
					_ = markets.Add(MarketType.MARGIN);
				}
                else
                {
					// If from is SPOT, the Remove below drops SPOT again. Example: from FUTURES
					// with quote usdt offers the quote's markets plus SPOT, without FUTURES.
					_ = markets.Add(MarketType.SPOT);
				}
				
			}

			// Removing the source market means it is never offered as a transfer target.
			_ = markets.Remove(from);

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.Markets(exchange, markets.ToArray()),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextSelectMarket,
				ErrorText = ErrorMarket,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// Only assets with a positive totalAmount are offered. The label comes from
		/// AvaibleAssetsInfo and the button value is the uppercased asset key. ToDictionary throws
		/// if two assets produce the same label.
		/// </summary>
		public static MessageData AvailableAssets(AccountInfoData balance, ExchangeType exchangeType)
		{
			var values = balance.balances.Where(item => item.Value.totalAmount > 0).ToDictionary(item => AvaibleAssetsInfo(item.Key, item.Value), item => item.Key.ToUpper());

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtons(values, CountButtonColumns),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextInputSymbol,
				ErrorText = ErrorSymbol,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// Labels come from GetName(chat id, title) and the value is the chat id as a string. On a
		/// label collision, ChangeName rewrites the title and the loop retries until TryAdd
		/// succeeds. No BaseText is set, and the row is Execute_BackMenu.
		/// </summary>
		public static MessageData AvailableChannelsSettings(IEnumerable<KeyValuePair<long, TdLib.TdApi.Chat>> chats, IEnumerable<long> selectedChats)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();

			foreach (KeyValuePair<long, TdLib.TdApi.Chat> item in chats)
			{
				string name = item.Value.Title;

				while (!values.TryAdd(IChatExchangeChannel.GetName(item.Key, name), item.Key.ToString()))
				{
					name = IChatExchangeChannel.ChangeName(name);
				}
			}

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(values, selectedChats.Select(x => $"{x}"), CountButtonColumns),
				BaseButtons = BaseButtons.Execute_BackMenu
			};

			return new MessageData()
			{
				ErrorText = ErrorChannel,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// A null chats sequence passes a null dictionary to ListButtonsCheckBox. selectedChats is
		/// still enumerated, so it must not be null.
		/// </summary>
		public static MessageData AvailableChannels(IEnumerable<KeyValuePair<long, TdLib.TdApi.Chat>> chats, IEnumerable<long> selectedChats)
		{
			Dictionary<string, string> values = chats == null ? null : new Dictionary<string, string>();

			if (chats != null)
			{
				foreach (KeyValuePair<long, TdLib.TdApi.Chat> item in chats)
				{
					string name = item.Value.Title;

					// Here the raw title is the label. Duplicate titles are renamed with
					// ChangeName until the key is free.
					while (!values.TryAdd(name, $"{item.Key}"))
					{
						name = IChatExchangeChannel.ChangeName(name);
					}
				}
			}

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(values, selectedChats.Select(x => $"{x}"), CountButtonColumns),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextSelectChannels,
				ErrorText = ErrorChannel,
				Buttons = pressedButtons
			};
		}

		public static MessageData AvailableMarket(ExchangeType exchangeType, ConcurrentDictionary<MarketType, OrderListData> orders)
		{
			// Counts, per market, only the orders that IsActiveOrder accepts.
			Dictionary<MarketType, int> values = orders.ToDictionary(item => item.Key, item => item.Value.orders.Count(order => IsActiveOrder(order.Value)));
			return AvailableMarket(exchangeType, new ConcurrentDictionary<MarketType, int>(values));
		}

		public static MessageData AvailableMarket(ConcurrentDictionary<MarketType, AccountInfoData> balance, ExchangeType exchangeType)
		{
			// Counts non-zero balances per market. A null balances collection counts as 0, and a
			// null dictionary gives an empty screen.
			Dictionary<MarketType, int> values = balance?.ToDictionary(item => item.Key, item => item.Value.balances?.Count(item => item.Value.totalAmount != 0) ?? 0) ?? new Dictionary<MarketType, int>();
			return AvailableMarket(exchangeType, new ConcurrentDictionary<MarketType, int>(values));
		}

		public static MessageData AvailableMarket(ExchangeType exchangeType, Dictionary<MarketType, HashSet<string>> items)
		{
			// The count is the number of entries in each market's set. A null input becomes an
			// empty dictionary.
			Dictionary<MarketType, int> values = items?.ToDictionary(item => item.Key, item => item.Value.Count) ?? new Dictionary<MarketType, int>();
			return AvailableMarket(exchangeType, new ConcurrentDictionary<MarketType, int>(values));
		}

		public static MessageData AvailableMarket(ExchangeType exchangeType, ConcurrentDictionary<MarketType, TPSLInfoListData> items)
		{
			// The count is the number of infoData entries per market.
			Dictionary<MarketType, int> values = items?.ToDictionary(item => item.Key, item => item.Value.infoData.Count) ?? new Dictionary<MarketType, int>();
			return AvailableMarket(exchangeType, new ConcurrentDictionary<MarketType, int>(values));
		}

		public static MessageData AvailableMarket(ExchangeType exchangeType, ConcurrentDictionary<MarketType, int> counter)
		{
			// Each label is the translated market name with its count, for example "… [3]". The
			// value is the enum name, for example "SPOT".
			Dictionary<string, string> values = counter?.ToDictionary(item => $"{Translate(item.Key, exchangeType, false)} [{item.Value}]", item => $"{item.Key}");

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtons(values, values?.Count ?? 0),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextSelectMarket,
				ErrorText = ErrorMarket,
				Buttons = pressedButtons
			};
		}

		public static MessageData SelectProfile(ProfileManager profilesManager, params ExchangeType[] noExchange)
		{
			ButtonsData btnData;

			// names is lazy and filters out profiles whose exchange is in noExchange. If no
			// profile survives, the add-profile buttons are shown instead.
			IEnumerable<string> names = profilesManager.Profiles.Where(x => !noExchange.Contains(x.clientExchange)).Select(x => x.Name);
			if (profilesManager.Profiles.Any(p => !noExchange.Contains(p.clientExchange)))
			{
				btnData = new ButtonsData
				{
					ButtonsType = ButtonsType.INLINE,
					AdvancedButtons = AdvancedButtons.ListButtons(names, CountButtonColumns),
					BaseButtons = BaseButtons.BackMenu
				};
			}
			else
			{
				btnData = ButtonsAddProfile;
			}

			return new MessageData()
			{
				BaseText = TextSelectProfile,
				ErrorText = ErrorProfile,
				Buttons = btnData
			};
		}

		public static MessageData SelectProfile(ProfileManager profilesManager)
		{
			IEnumerable<ProfileRecord> profiles = profilesManager.Profiles;
			ButtonsData btnData;

			// With no profiles at all, the screen falls back to ButtonsAddProfile.
			if (profiles.Any())
			{
				IEnumerable<string> names = profiles.Select(x => x.Name);
				btnData = new ButtonsData
				{
					ButtonsType = ButtonsType.INLINE,
					AdvancedButtons = AdvancedButtons.ListButtons(names, CountButtonColumns),
					BaseButtons = BaseButtons.BackMenu
				};
			}
			else
			{
				btnData = ButtonsAddProfile;
			}

			return new MessageData()
			{
				BaseText = TextSelectProfile,
				ErrorText = ErrorProfile,
				Buttons = btnData
			};
		}

		public static MessageData SelectProfiles(SelectedProfiles profileSelectManager, ProfileManager profilesManager)
		{
			IEnumerable<string> names = profilesManager.Profiles.Select(profile => profile.Name);
			ButtonsData btnData;

			if (names.Any())
			{
				btnData = new ButtonsData
				{
					ButtonsType = ButtonsType.INLINE,
					AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(names, profileSelectManager.profiles?.Keys, CountButtonColumns),
					BaseButtons = (profilesManager.Profiles.Count() > 1) ? BaseButtons.All_BackNext_MenuExecute : BaseButtons.BackNext_MenuExecute
				};
			}
			else
			{
				btnData = ButtonsAddProfile;
			}

			return new MessageData()
			{
				BaseText = TextSelectProfile,
				ErrorText = ErrorProfile,
				Buttons = btnData
			};
		}

		public static MessageData NotValid(MessageData messageData, string error = default)
		{
			// An explicit error takes precedence over the stored ErrorText, and both are
			// uppercased. Example: error "bad" appends "\n\n", the bold label, COLON and
			// Monospace("BAD") to BaseText.
			var errText = String.IsNullOrEmpty(error) ? messageData.ErrorText?.ToUpper() : error.ToUpper();
			messageData.BaseText = $"{messageData.BaseText}\n\n{Bold(TextNotValid)}{COLON}{Monospace(errText)}";
			// ErrorText is replaced rather than appended, but BaseText grows with each call.
			// Calling this twice on the same message shows the error twice.
			messageData.ErrorText = $"\n{TextNotValid}{COLON}{errText}";

			return messageData;
		}

		public static MessageData AlgorithmAutoStopNames(ExchangeType exchangeType, ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>> alghoritms
			, ConcurrentDictionary<CommandAutoStopAction.AutostopType, ConcurrentDictionary<long, AutoStopAlgorithmData>> selectedAlghoritms = null
			, CommandAutoStopAction.ActionType actionType = CommandAutoStopAction.ActionType.REMOVE, CommandAutoStopAction.AutostopType? autostopType = default)
		{
			Dictionary<string, string> values = new();

			foreach (var algList in alghoritms)
			{
				if (algList.Value == null)
					continue;

				// When autostopType is given, only that type's list is shown. Null lists are
				// skipped.
				if (autostopType != null && algList.Key != autostopType)
					continue;

				foreach (var alg in algList.Value)
				{
					// REMOVE lists every algorithm, START lists only stopped ones, and STOP lists
					// only running ones.
					if (actionType == CommandAutoStopAction.ActionType.REMOVE || (actionType == CommandAutoStopAction.ActionType.START && !alg.isRunning) || (actionType == CommandAutoStopAction.ActionType.STOP && alg.isRunning))
					{
						
						// ON_BALANCE entries carry a single market and asset. Other types join
						// their translated markets with "|". TryAdd keeps the first entry when
						// labels collide.
						if(algList.Key == CommandAutoStopAction.AutostopType.ON_BALANCE)
							_ = values.TryAdd($"[{Translate(alg.marketType, exchangeType, false)}] {alg.asset.ToUpper()} [{alg.minMargin}] [{Translate(algList.Key)}] [{alg.id}]", $"{alg.id}");
						else
                        {
							var market = new List<string>();
							foreach (var marketType in alg.marketTypes)
							{
								market.Add((Translate(marketType, exchangeType, false)));
							}

							_ = values.TryAdd($"[{market.Join("|")}] [{alg.minMargin}] [{Translate(algList.Key)}] [{alg.id}]", $"{alg.id}");
						}
					}
				}
			}


			// Selected ids from all autostop types are flattened into strings so they match the
			// dictionary values.
			List<string> selectedAlghNames = new();
			if(selectedAlghoritms != null)
            {
				foreach (var algList in selectedAlghoritms.Values)
				{
					foreach (var item in algList.Values)
					{
						selectedAlghNames.Add(item.id.ToString());
					}
				}
			}
			
			// Entries are shown in one column. The All variant of the navigation row appears only
			// when more than one entry is listed.
			ButtonsData pressedButtons = new()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(values, selectedAlghNames, 1),
				BaseButtons = values.Values.Count > 1 ? BaseButtons.All_BackNext_MenuExecute : BaseButtons.BackNext_MenuExecute
			};

			// An empty filtered result switches the prompt to TextNoAvailableAutostops, while the
			// buttons are still built.
			return new MessageData()
			{
				BaseText = values.Count > 0 ? TextSelectAutostop : TextNoAvailableAutostops,
				ErrorText = ErrorAlgorithm,
				Buttons = pressedButtons
			};
		}

		public static MessageData AlgorithmNames(IEnumerable<AlgorithmData> alghoritms, IEnumerable<AlgorithmData> selectedAlghoritms)
		{
			// Each label is the "info" argument plus the id, and the value is the id. ToDictionary
			// throws on duplicate labels.
			Dictionary<string, string> values = alghoritms.ToDictionary(x => $"{x.GettArgumentValue("info")} id:[{x.id}]", x => $"{x.id}");

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(values, selectedAlghoritms.Select(x => $"{x.id}"), CountButtonColumns),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = alghoritms.Any() ? TextSelectAlgorithmName : TextNoAvailableAlgorithms,
				ErrorText = ErrorAlgorithm,
				Buttons = pressedButtons
			};
		}

		public static MessageData AlgorithmNames(IEnumerable<AlgorithmData> alghoritms)
		{
			// Same labels as the checkbox overload, but shown as a plain list with nothing marked.
			Dictionary<string, string> values = alghoritms.ToDictionary(x => $"{x.GettArgumentValue("info")} id:[{x.id}]", x => $"{x.id}");

			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtons(values, CountButtonColumns),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = alghoritms.Any() ? TextSelectAlgorithmName : TextNoAvailableAlgorithms,
				ErrorText = ErrorAlgorithm,
				Buttons = pressedButtons
			};
		}

		/// <summary>
		/// The caller's button grid is used as given. Passing hasNextButton false drops Next and
		/// uses Back_MenuExecute.
		/// </summary>
		public static MessageData AlgorithmParameters(List<List<Button>> parameters, bool hasNextButton = true)
		{
			ButtonsData parametersData = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = parameters,
				BaseButtons = hasNextButton ? BaseButtons.BackNext_MenuExecute : BaseButtons.Back_MenuExecute,
			};

			return new MessageData()
			{
				BaseText = TextSelectParameter,
				ErrorText = ErrorParameter,
				Buttons = parametersData,
			};
		}

		/// <summary>
		/// Lists the quote names as plain buttons, with ErrorAlgorithm as the error text.
		/// </summary>
		public static MessageData QuotesNames(IEnumerable<string> quotes)
		{
			ButtonsData pressedButtons = new ButtonsData()
			{
				ButtonsType = ButtonsType.INLINE,
				AdvancedButtons = AdvancedButtons.ListButtons(quotes, CountButtonColumns),
				BaseButtons = BaseButtons.BackNext_MenuExecute
			};

			return new MessageData()
			{
				BaseText = TextQuotes,
				ErrorText = ErrorAlgorithm,
				Buttons = pressedButtons
			};
		}
	}
}

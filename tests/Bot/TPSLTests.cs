using LandeRo.Network;
using LandeRo.Types;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class TPSLTests
    {
        private readonly BotFixture _bot;

        public TPSLTests(BotFixture bot) => _bot = bot;

        // Two equal records: the list tells them apart
        [Fact]
        public void ListJoinsTheChosenRecords()
        {
            var (first, second) = (Record(0.5, 64000), Record(0.5, 64000));
            try
            {
                var user = _bot.User;
                user.Send("/start");
                user.WaitForText("Menu");
                user.Press("Order");
                user.Press("TPSL_EDIT");
                var records = Open();
                Assert.Contains(records, b => b.Data == $"{first.id}");
                Assert.Contains(records, b => b.Data == $"{second.id}");

                user.Press($"{first.id}");
                user.Press($"{second.id}");
                ChatUser.WaitFor(() => user.LastBotMessage().Buttons.SelectMany(row => row).Count(b => b.Text.StartsWith("✅")) == 2 ? "" : null, "both records chosen");
                user.Press("Next");
                user.WaitForText("Select action");
                user.Send("join");
                user.WaitForText("Action: JOIN", "Execute request?");
                user.Press("Execute");
                user.WaitForText("alpha", "Success");

                user.Send("EDIT_TPSL");
                records = Open();
                Assert.Contains(records, b => b.Data == $"{first.id}" && b.Text.Contains("Order: 64000 "));
                Assert.DoesNotContain(records, b => b.Data == $"{second.id}");
            }
            finally
            {
                lock (_bot.Alpha.State)
                    _bot.Alpha.State.TPSLs.infoData.RemoveAll(x => x.id == first.id || x.id == second.id);
            }
        }

        [Fact]
        public void EditCancelsTheChosenRecord()
        {
            var record = Record(0.25, 64000);
            try
            {
                var user = _bot.User;
                user.Send("EDIT_TPSL");
                Assert.Contains(Open(), b => b.Data == $"{record.id}");

                user.Press($"{record.id}");
                user.WaitForText("btcusdt | Order: 16000");
                user.Press("Next");
                user.Press("CANCEL");
                user.WaitForText("Action: CANCEL", "Execute request?");
                user.Press("Execute");
                user.WaitForText("alpha", "Success");

                user.Send("EDIT_TPSL");
                Assert.DoesNotContain(Open(), b => b.Data == $"{record.id}");
            }
            finally
            {
                lock (_bot.Alpha.State)
                    _bot.Alpha.State.TPSLs.infoData.RemoveAll(x => x.id == record.id);
            }
        }

        // From the TP/SL list's first step: alpha, USDT-M; the records it offers
        private List<(string Text, string Data)> Open()
        {
            var user = _bot.User;
            user.WaitForText("TPSL Info List", "Select profile");
            user.Press("alpha");
            user.WaitForText("Select market");
            return user.PressUntil("FUTURES", m => m.Text.Contains("Select order")).Buttons.SelectMany(row => row).ToList();
        }

        // A TP/SL record on alpha's BTCUSDT futures, as a filled market order with TP and SL on leaves it
        private TPSLInfoData Record(double qty, double entryPrice)
        {
            var state = _bot.Alpha.State;
            lock (state)
            {
                var record = new TPSLInfoData
                {
                    id = state.NextId(),
                    marketType = MarketType.FUTURES,
                    symbol = "btcusdt",
                    side = OrderSideType.BUY,
                    qty = qty,
                    entryPrice = entryPrice,
                    requestExchangeType = state.Exchange
                };
                record.takeProfitSettings.isOn = true;
                record.stopLossSettings.isOn = true;
                state.TPSLs.infoData.Add(record);
                return record;
            }
        }
    }
}

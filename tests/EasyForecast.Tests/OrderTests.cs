/*
 * Drives order handling in Form1 and the PostOrder dialog. FormWithLevels builds a local trade of
 * 58 hourly candles with RSI levels and computes its levels once in trainer mode. It also points
 * the journal at a fresh temp path. ExecuteOrder is then called by reflection with buy and sell
 * orders, and the tests read the semicolon-separated journal as header, entry row and exit row.
 * The stop-loss test instead runs against the server and waits for the form's refresh to fill the
 * stop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Binance.Net.Objects;
using Xunit;

namespace EasyForecast.Tests
{
    public class OrderTests
    {
        // главное окно с построенными уровнями (и по RSI 3) и файлом журнала
        static Form1 FormWithLevels(out Trade trade, out string journal)
        {
            Functionality func = new Functionality();
            // Thirty turns give 58 candles; trainer mode with FromDate at DateTime.MaxValue lets
            // GetKlines build all levels from them, and it is switched off again before the form
            // is made.
            Settings glob = Form1Tests.OneTrade(func, Make.Zigzag(new decimal[] { 10, 20, 14, 26, 18, 30, 12, 24, 8, 19, 11, 32, 25, 29, 15, 40, 26, 35, 20, 46, 30, 38, 18, 44, 30, 52, 36, 45, 22, 42 }, new DateTime(2026, 1, 5)));
            trade = glob.selTrade;
            trade.RSI = true;
            trade.RSIperiod = 3;
            trade.isLoadedKline = true;
            trade.TrainerMode = true;
            trade.FromDate = DateTime.MaxValue;
            trade.GetKlines();
            trade.TrainerMode = false;
            journal = Path.GetTempFileName();
            // The temp file is deleted at once, so the path exists only if the form writes a
            // journal.
            File.Delete(journal);
            glob.pathSavePoint = journal;
            return new Form1(glob, func);
        }

        static BinanceOrder Order(OrderSide side, decimal price, decimal quantity)
        {
            // The fixed order time lies after the last candle of FormWithLevels unless a test
            // overrides it.
            return new BinanceOrder { Symbol = "ETHBTC", Side = side, Price = price, OriginalQuantity = quantity, Time = new DateTime(2026, 2, 1) };
        }

        [Fact]
        public void OrderDialogRecomputesTotalAndAmountAndRefusesNonNumbers()
        {
            Functionality func = new Functionality();
            Settings glob = Form1Tests.OneTrade(func, Make.Zigzag(new decimal[] { 1, 2, 1 }, new DateTime(2026, 1, 5)));
            PostOrder post = new PostOrder(glob, func, 0.05, OrderSide.Buy, false);
            post.Show();
            TextBox price = Make.Get<TextBox>(post, "textBox1");
            TextBox amount = Make.Get<TextBox>(post, "textBox2");
            TextBox total = Make.Get<TextBox>(post, "textBox3");
            // The dialog shows the price with a comma as decimal separator, and its title names
            // the side and the base coin of ETHBTC.
            Assert.Equal("0,05", price.Text);
            Assert.Equal("Buy ETH", post.Text);

            amount.Text = "2";
            // Amount and total follow each other through the price: amount 2 at 0.05 gives total
            // 0.1, total 1 gives amount 1 / 0.05 = 20, and price 0.5 keeps amount 20 and gives
            // total 10.
            Assert.Equal("0,1", total.Text);
            total.Text = "1";
            Assert.Equal("20", amount.Text);
            price.Text = "0.5";//точка тоже понимается
            Assert.Equal("10", total.Text);
            price.Text = "abc";
            // A price that does not parse disables the order button and colours the field; a valid
            // one enables the button again.
            Assert.False(Make.Get<Button>(post, "button2").Enabled);
            Assert.Equal(Color.DarkGoldenrod, price.BackColor);
            price.Text = "0,25";
            Assert.True(Make.Get<Button>(post, "button2").Enabled);
            Make.InCulture("en-US", () => price.Text = "0,5");//культура с точкой: запятая - тоже дробная часть
            // Amount is still 20, so 0.5 read from "0,5" gives total 10 again.
            Assert.Equal("10", total.Text);
            post.Close();

            //позиции нет: ссылка показывает баланс (у продажи - в монетах по цене) и переносит его в ордер
            glob.selTrade.BalanceBase = 2;
            // With a base balance of 2 and no position, a buy shows 2 BTC and a sell 2 / 0.05 = 40
            // ETH; clicking the link fills amount 40 and total 2 for either side.
            foreach (OrderSide side in new[] { OrderSide.Buy, OrderSide.Sell })
                using (PostOrder order = new PostOrder(glob, func, 0.05, side, false))
                {
                    order.Show();
                    Assert.Equal(side == OrderSide.Buy ? "2 BTC" : "40 ETH", Make.Get<LinkLabel>(order, "linkLabel1").Text);
                    Make.Call(order, "linkLabel1_LinkClicked", null, null);
                    Assert.Equal(new[] { "40", "2" }, new[] { Make.Get<TextBox>(order, "textBox2").Text, Make.Get<TextBox>(order, "textBox3").Text });
                }
        }

        [Fact]
        public void BuyThenSellClosesALongIntoTheJournal()
        {
            Trade trade;
            string journal;
            Form1 form = FormWithLevels(out trade, out journal);
            // The fee is a percentage per order: 0.2 on the 200 entry and 0.22 on the 220 exit.
            trade.Fee = 0.1m;
            trade.Blue = trade.Blue.GetRange(0, 1);//у старшего уровня одна точка - паттерна нет
            Make.InCulture("en-US", () => Make.Call(form, "ExecuteOrder", Order(OrderSide.Buy, 100, 2), false));//день луны - и когда месяц в датах первый
            Make.Call(form, "ExecuteOrder", Order(OrderSide.Sell, 110, 2), false);
            Assert.Null(trade.ActivePosition);

            string[] lines = File.ReadAllLines(journal);
            File.Delete(journal);
            // A new journal holds the header followed by one row for each side of the round trip.
            Assert.Equal(3, lines.Length);
            Assert.Equal(new Journal().Header(), lines[0]);
            string[] enter = lines[1].Split(';');
            string[] exit = lines[2].Split(';');
            Assert.Equal(new[] { "ETHBTC", "1h", "Long" }, enter.Skip(1).Take(3));
            Assert.Equal(new[] { "", "0" }, new[] { enter[5], enter[25] });//синего паттерна нет; день луны
            Assert.Equal("07", enter[11]);//последний жёлтый паттерн: после последней точки уровня
            // The entry row carries the price 100 twice, the amount 2 and the total 2 × 100 = 200;
            // its exit columns from 34 stay empty.
            Assert.Equal(new[] { "100", "100", "2", "200" }, enter.Skip(27).Take(4));
            Assert.Equal("", enter[34]);
            Assert.Equal(new[] { "110", "2", "220" }, exit.Skip(34).Take(3));
            // Profit is (110 - 100) × 2 = 20 less both fees, 19.58, which is 9.79% of the 200
            // entry total.
            Assert.Equal(new[] { "0,1%", "19,58", "9,79%" }, exit.Skip(38).Take(3));//20 - 0,2 - 0,22 комиссии
        }

        [Fact]
        public void ZeroAmountOrderIsLeftOut()
        {
            Trade trade;
            string journal;
            Form1 form = FormWithLevels(out trade, out journal);
            Make.Call(form, "ExecuteOrder", Order(OrderSide.Buy, 100, 0), false);
            // An order of zero quantity opens no position and writes no journal, so the file never
            // appears.
            Assert.Null(trade.positions);
            Assert.False(File.Exists(journal));
        }

        [Fact]
        public void SellThenBuyClosesAShortWithItsForecastInTheJournal()
        {
            Trade trade;
            string journal;
            Form1 form = FormWithLevels(out trade, out journal);
            trade.Candles["1h"].Insert(0, null);//старые свечи не загрузились: свеча ордера ищется всё равно
            BinanceOrder sell = Order(OrderSide.Sell, 20, 2);
            sell.Time = new DateTime(2026, 1, 7, 8, 0, 0);//предпоследняя свеча
            Make.Call(form, "ExecuteOrder", sell, false);
            Make.Call(form, "ExecuteOrder", Order(OrderSide.Buy, 18, 2), false);
            Assert.Null(trade.ActivePosition);

            string[] lines = File.ReadAllLines(journal);
            File.Delete(journal);
            string[] enter = lines[1].Split(';');
            string[] exit = lines[2].Split(';');
            Assert.Equal("Short", enter[3]);
            //красный 8-2: за 8 всегда шла 2; единственная нога 8-2 прошла от 32 до 15 (-53,125%), цена 20 от последней точки 22 - это 17% её
            Assert.Equal(new[] { "82", "100", "17" }, enter.Skip(8).Take(3));
            Assert.Equal(new[] { "07", "25" }, enter.Skip(11).Take(2));//за 0 шли 7, 8, 8, 8
            // The order's candle is the one before the last, so its RSI and ATR columns must equal
            // that candle's values as formatted by ToString.
            BinanceKline kline = trade.Klines_[trade.Klines_.Count - 2];
            Assert.Equal(kline.RSI.ToString(), enter[13]);
            Assert.Equal(kline.ATR.ToString(), enter[19]);
            //красный по RSI 0-7: обе ноги 0-7 на истории (19,60 -> 79,14 и 20,31 -> 76,89) прошли в среднем +291,16%;
            //RSI свечи 47,60 от последней точки 65,67 - это -27,51%, т.е. -9% средней ноги; уровни строит RSI, столбец ATR - 0
            Assert.Equal(new[] { "07", "100", "-9" }, enter.Skip(14).Take(3));
            Assert.Equal(new[] { "07", "100", "0" }, enter.Skip(20).Take(3));
            //жёлтый по RSI 0-8: за 0 шли 7, 7, 8, 8, 8
            Assert.Equal(new[] { "08", "60" }, enter.Skip(17).Take(2));
            Assert.Equal(new[] { "08", "60" }, enter.Skip(23).Take(2));
            // Short profit is (20 - 18) × 2 = 4, which is 10% of the 40 entry total; no fee is
            // taken from it here.
            Assert.Equal(new[] { "18", "2", "36" }, exit.Skip(34).Take(3));
            Assert.Equal(new[] { "4", "10%" }, exit.Skip(39).Take(2));
        }

        [Fact]
        public void StopLossAboveTheRunningPriceFillsAtTheNextRefresh()
        {
            // Runs against the server: a buy of 1 at the last price, then a sell stop at 1.1 times
            // that price passed with the stop flag true, which the form's next refresh must fill.
            StartUp start = Make.LoadedStartUp();
            string journal = Path.GetTempFileName();
            File.Delete(journal);
            start.glob.pathSavePoint = journal;
            Form1 form = new Form1(start.glob, start.func);
            form.Show();
            Trade trade = start.glob.selTrade;
            Assert.True(Make.Wait(() => trade.Yellow != null && trade.Yellow.Count > 3));
            Make.Call(form, "ExecuteOrder", Order(OrderSide.Buy, trade.lastPrice, 1), false);
            BinanceOrder stop = Order(OrderSide.Sell, trade.lastPrice * 1.1m, 1);
            stop.StopPrice = stop.Price;//так его оформляет PostOrder
            Make.Call(form, "ExecuteOrder", stop, true);
            TradingPosition position = trade.ActivePosition;
            Assert.True(position.Open);

            Assert.True(Make.Wait(() => !position.Open));
            form.Close();
            Assert.True(position.StopLossComplete);
            // Bought at the entry price and sold at 1.1 times it, one unit earns a tenth of the
            // entry price, e.g. 10 for an entry at 100.
            Assert.Equal(trade.positions[0].orders[0].Price * 0.1m, position.Proffit);
            string[] lines = File.ReadAllLines(journal);
            File.Delete(journal);
            Assert.Equal(3, lines.Length);
            // Column 37 of the exit row records that the position was closed by the stop loss.
            Assert.Equal("По стоплосс", lines[2].Split(';')[37]);
        }
    }
}

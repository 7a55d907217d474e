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
        // главное окно с построенными уровнями и файлом журнала
        static Form1 FormWithLevels(out Trade trade, out string journal)
        {
            Functionality func = new Functionality();
            Settings glob = Form1Tests.OneTrade(func, Make.Zigzag(new decimal[] { 10, 20, 14, 26, 18, 30, 22, 27, 12, 24, 8, 19, 11, 32, 25 }, new DateTime(2026, 1, 5)));
            trade = glob.selTrade;
            trade.isLoadedKline = true;
            trade.TrainerMode = true;
            trade.FromDate = DateTime.MaxValue;
            trade.GetKlines();
            trade.TrainerMode = false;
            journal = Path.GetTempFileName();
            File.Delete(journal);
            glob.pathSavePoint = journal;
            return new Form1(glob, func);
        }

        static BinanceOrder Order(OrderSide side, decimal price, decimal quantity)
        {
            return new BinanceOrder { Symbol = "ETHBTC", Side = side, Price = price, OriginalQuantity = quantity, Time = new DateTime(2026, 1, 7) };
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
            Assert.Equal("0,05", price.Text);
            Assert.Equal("Buy ETH", post.Text);

            amount.Text = "2";
            Assert.Equal("0,1", total.Text);
            total.Text = "1";
            Assert.Equal("20", amount.Text);
            price.Text = "0.5";//точка тоже понимается
            Assert.Equal("10", total.Text);
            price.Text = "abc";
            Assert.False(Make.Get<Button>(post, "button2").Enabled);
            Assert.Equal(Color.DarkGoldenrod, price.BackColor);
            price.Text = "0,25";
            Assert.True(Make.Get<Button>(post, "button2").Enabled);
            post.Close();
        }

        [Fact]
        public void BuyThenSellClosesALongIntoTheJournal()
        {
            Trade trade;
            string journal;
            Form1 form = FormWithLevels(out trade, out journal);
            trade.Fee = 0.1m;
            Make.Call(form, "ExecuteOrder", Order(OrderSide.Buy, 100, 2), false);
            TradingPosition position = trade.ActivePosition;
            Assert.Equal("Long", position.Side);
            Assert.Equal(2, position.QuoteComplete);
            Assert.Equal(-200, position.BaseComplete);

            Make.Call(form, "ExecuteOrder", Order(OrderSide.Sell, 110, 2), false);
            Assert.Null(trade.ActivePosition);
            Assert.False(position.Open);
            Assert.Equal(20 - 0.2m - 0.22m, position.Proffit);
            Assert.Equal(9.79m, position.Profitability);

            string[] lines = File.ReadAllLines(journal);
            File.Delete(journal);
            Assert.Equal(3, lines.Length);
            Assert.Equal(new Journal().Header(), lines[0]);
            string[] enter = lines[1].Split(';');
            string[] exit = lines[2].Split(';');
            Assert.Equal(new[] { "ETHBTC", "1h", "Long" }, enter.Skip(1).Take(3));
            Assert.Equal("94", enter[11]);//последний жёлтый паттерн: после последней точки уровня
            Assert.Equal(new[] { "100", "100", "2", "200" }, enter.Skip(27).Take(4));
            Assert.Equal("", enter[34]);
            Assert.Equal(new[] { "110", "2", "220" }, exit.Skip(34).Take(3));
            Assert.Equal(new[] { "0,1%", "19,58", "9,79%" }, exit.Skip(38).Take(3));
        }

        [Fact]
        public void StopLossAboveTheRunningPriceFillsAtTheNextRefresh()
        {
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
            Assert.Equal(trade.positions[0].orders[0].Price * 0.1m, position.Proffit);
            string[] lines = File.ReadAllLines(journal);
            File.Delete(journal);
            Assert.Equal(3, lines.Length);
            Assert.Equal("По стоплосс", lines[2].Split(';')[37]);
        }
    }
}

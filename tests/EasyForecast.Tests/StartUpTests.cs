using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Binance.Net.Objects;
using Xunit;

namespace EasyForecast.Tests
{
    // эти тесты идут через стенд-сервер (http_proxy)
    public class StartUpTests
    {
        [Fact]
        public void StartUpSyncsTheServersMarketsIntoTheSavedTrades()
        {
            Functionality func = new Functionality();
            Settings saved = new Settings();
            Trade kept = new Trade(new MarketTrade("BTCUSDT@Binance"), func, saved.chart_settings);
            kept.TimeFrame = "4h";
            saved.trades = new List<Trade> { new Trade(new MarketTrade("OLDCOIN@Binance"), func, saved.chart_settings), kept };
            string path = Application.StartupPath + "\\app.settings";
            func.Save(path, saved);

            StartUp start = Make.LoadedStartUp();
            File.Delete(path);
            Assert.Equal(new[] { "BTCUSDT@Binance", "ETHUSDT@Binance", "ETHBTC@Binance", "XMRUSD@Bitfinex", "LTCBTC@Bitfinex" }, start.glob.trades.Select(t => t.Symbol.ToString()));
            Assert.Equal("4h", start.glob.trades[0].TimeFrame);//сохранённый актив остался тем же
            List<MarketTrade> prices = start.func.client.GetAllPrices("");
            for (int i = 0; i < prices.Count; i++)
                Assert.Equal(1, start.glob.trades[i].lastPrice / prices[i].lastPrice, 2);
        }

        [Fact]
        public void LoginIsOfferedAfterLoadingAndTheLicenceServerRefusesIt()
        {
            StartUp start = new StartUp(new Functionality());
            start.Show();
            TextBox login = Make.Get<TextBox>(start, "textBox5");
            TextBox password = Make.Get<TextBox>(start, "textBox1");
            Button button = Make.Get<Button>(start, "button11");
            Assert.True(Make.Wait(() => Make.Get<Panel>(start, "panel1").Enabled));

            login.Text = "trader";
            password.Text = "12345";
            Assert.False(button.Enabled);
            password.Text = "123456";
            Assert.True(button.Enabled);
            login.Text = "trade";
            Assert.False(button.Enabled);

            login.Text = "trader";
            password.Text = "secret";
            Make.Call(start, "button11_Click", button, EventArgs.Empty);
            Assert.True(Make.Get<Label>(start, "label2").Visible);
            Assert.Equal("Login/password incorrect", Make.Get<Label>(start, "label2").Text);
            Assert.Equal("", password.Text);
            Assert.NotEqual(DialogResult.OK, start.DialogResult);
            start.Close();
        }

        [Fact]
        public void AnotherServedVersionIsDownloadedByteForByte()
        {
            string dir = Environment.GetEnvironmentVariable("EF_UPDATES");
            Functionality func = new Functionality();
            byte[] exe = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "EasyForecast.exe"), exe);
            try
            {
                File.WriteAllText(Path.Combine(dir, "ver.txt"), func.version);
                Assert.False(func.checkVersion());
                File.WriteAllText(Path.Combine(dir, "ver.txt"), "0.0200");
                Assert.True(func.checkVersion());

                func.UpdateProgram();
                string path = Path.Combine(Application.StartupPath, "EasyForecast_new.exe");
                Assert.Equal(exe, File.ReadAllBytes(path));
                File.Delete(path);
            }
            finally
            {
                File.WriteAllText(Path.Combine(dir, "ver.txt"), func.version);
                File.Delete(Path.Combine(dir, "EasyForecast.exe"));
            }
        }

        [Fact]
        public void ApiReadsCandlesTickersMarketsTimeAndTheDay()
        {
            ElneMexAPI api = new ElneMexAPI();
            DateTime now = api.GetServerTime();
            Assert.True(Math.Abs((now - DateTime.Now).TotalMinutes) < 1);

            MarketTrade btc = new MarketTrade("BTCUSDT@Binance");
            DateTime from = now.Date.AddDays(-2);
            BinanceKline[] day = api.GetKlines(btc, "4h", from, from.AddDays(1));
            Assert.Equal(7, day.Length);
            for (int i = 0; i < day.Length; i++)
            {
                Assert.Equal(from.AddHours(4 * i), day[i].OpenTime);
                Assert.Equal(from.AddHours(4 * i + 4).AddSeconds(-1), day[i].CloseTime);
                Assert.True(day[i].High >= Math.Max(day[i].Open, day[i].Close) && day[i].Low <= Math.Min(day[i].Open, day[i].Close) && day[i].Volume > 0);
            }
            Assert.Equal(day[0].Close, day[1].Open);
            //четырёхчасовая свеча складывается из часовых
            BinanceKline[] hours = api.GetKlines(btc, "1h", from, from.AddHours(3));
            Assert.Equal(4, hours.Length);
            Assert.Equal(day[0].Open, hours[0].Open);
            Assert.Equal(day[0].Close, hours[3].Close);
            Assert.Equal(day[0].High, hours.Max(k => k.High));
            Assert.Equal(day[0].Low, hours.Min(k => k.Low));

            BinanceKline last = api.LastKline(btc, "1h");
            Assert.Equal(now.Date.AddHours(now.Hour), last.OpenTime);
            List<MarketTrade> tickers = api.GetAllPrices("");
            Assert.Equal(5, tickers.Count);
            Assert.Equal(1, tickers[0].lastPrice / last.Close, 2);//цена тикера - close текущей свечи
            Assert.Equal(new[] { "XMRUSD@Bitfinex", "LTCBTC@Bitfinex" }, api.GetAllPrices("Bitfinex").Select(t => t.ToString()));
            Assert.Equal(new[] { "Binance", "Bitfinex" }, api.GetMarkets());
            Assert.Equal(new[] { "BTCUSDT", "ETHUSDT", "ETHBTC" }, api.GetMarkets("Binance"));

            decimal[] price = api.Get24HPrice(btc);//open, close, high, low
            Assert.True(price[2] >= Math.Max(price[0], price[1]) && price[3] <= Math.Min(price[0], price[1]));
            Assert.Equal(1, price[1] / last.Close, 2);
        }
    }
}

/*
 * Checks the start-up path against the test server: saved trades merged with the server's market
 * list, and the login form offered once loading ends. It also covers the version check and
 * download of the executable, and the API's parsing of server records under different machine
 * cultures. Settings and update files are written where the program reads them and removed again
 * afterwards.
 */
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
            // The saved list holds a market the server does not offer and BTCUSDT on 4h; after
            // loading, the trades must match the server's five markets in its order, the unknown
            // one dropped and BTCUSDT keeping its timeframe.
            saved.trades = new List<Trade> { new Trade(new MarketTrade("OLDCOIN@Binance"), func, saved.chart_settings), kept };
            string path = Path.Combine(Application.StartupPath, "app.settings");//там его ищет StartUp и пишет Program
            func.Save(path, saved);

            StartUp start = Make.LoadedStartUp();
            // The settings file is deleted as soon as loading ends, so later tests start without
            // it.
            File.Delete(path);
            Assert.Equal(new[] { "BTCUSDT@Binance", "ETHUSDT@Binance", "ETHBTC@Binance", "XMRUSD@Bitfinex", "LTCBTC@Bitfinex" }, start.glob.trades.Select(t => t.Symbol.ToString()));
            Assert.Equal("4h", start.glob.trades[0].TimeFrame);//сохранённый актив остался тем же
            List<MarketTrade> prices = start.func.client.GetAllPrices("");
            // Prices can move between the two requests, so each trade's last price is compared to
            // the server's only as a ratio rounded to two decimals.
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
            // The login panel becomes enabled only after loading, so the test waits for it before
            // typing.
            Assert.True(Make.Wait(() => Make.Get<Panel>(start, "panel1").Enabled));

            login.Text = "trader";
            password.Text = "12345";
            // The button needs at least six characters in both fields: five in the password or the
            // login keep it disabled, six enable it.
            Assert.False(button.Enabled);
            password.Text = "123456";
            Assert.True(button.Enabled);
            login.Text = "trade";
            Assert.False(button.Enabled);

            login.Text = "trader";
            password.Text = "secret";
            // Credentials the licence server refuses show the error label, clear the password and
            // leave DialogResult other than OK.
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
            // EF_UPDATES names the directory whose files the server offers as the program update.
            string dir = Environment.GetEnvironmentVariable("EF_UPDATES");
            Functionality func = new Functionality();
            // 1024 bytes of a repeating pattern let the download be compared byte for byte.
            byte[] exe = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "EasyForecast.exe"), exe);
            try
            {
                File.WriteAllText(Path.Combine(dir, "ver.txt"), func.version);
                // checkVersion is false while the served version equals func.version and true for
                // a different one.
                Assert.False(func.checkVersion());
                File.WriteAllText(Path.Combine(dir, "ver.txt"), "0.0200");
                Assert.True(func.checkVersion());

                func.UpdateProgram();
                // The download lands beside the running executable under a separate name.
                string path = Path.Combine(Application.StartupPath, "EasyForecast_new.exe");
                Assert.Equal(exe, File.ReadAllBytes(path));
                File.Delete(path);
            }
            finally
            {
                // Restoring the current version and removing the test executable leaves later runs
                // with no update to find.
                File.WriteAllText(Path.Combine(dir, "ver.txt"), func.version);
                File.Delete(Path.Combine(dir, "EasyForecast.exe"));
            }
        }

        [Fact]
        public void ApiReadsTheServersRecordsInRussianFormats()
        {
            Functionality func = new Functionality();
            // The client's server time must lie within a minute of the local clock.
            Assert.True(Math.Abs((func.DateTimeServer - DateTime.Now).TotalMinutes) < 1);
            Assert.NotEqual(-1, func.d_time_ms);//первое чтение дождалось ответа сервера

            foreach (string name in new[] { "ru-RU", "en-US" })//формат сервера не зависит от культуры машины
                Make.InCulture(name, () =>
                {
                    ElneMexAPI api = new ElneMexAPI();
                    //запись свечи: open;close;high;low;время открытия;объём
                    BinanceKline k = api.ParseCandle("30000,5;30010,25;30020;29990,75;05.01.2026 04:00:00;123,5", api.getMinutesFromTimeFrame("4h"));
                    // ParseCandle reads comma decimals and a day-first time whatever the thread
                    // culture, and for 4h sets the close time four hours minus a second after the
                    // open.
                    Assert.Equal(new[] { 30000.5m, 30010.25m, 30020m, 29990.75m, 123.5m }, new[] { k.Open, k.Close, k.High, k.Low, k.Volume });
                    Assert.Equal(new DateTime(2026, 1, 5, 4, 0, 0), k.OpenTime);
                    Assert.Equal(new DateTime(2026, 1, 5, 7, 59, 59), k.CloseTime);

                    DateTime now = api.GetServerTime();
                    Assert.True(Math.Abs((now - DateTime.Now).TotalMinutes) < 1);
                    MarketTrade btc = new MarketTrade("BTCUSDT@Binance");
                    DateTime from = now.AddDays(-2), to = now.AddDays(-1);
                    BinanceKline[] day = api.GetKlines(btc, "4h", from, to);
                    Assert.NotEmpty(day);
                    // Every returned candle opens inside the requested one-day range and closes
                    // four hours minus a second after it opens.
                    Assert.All(day, c => Assert.True(c.OpenTime >= from && c.OpenTime <= to && c.CloseTime == c.OpenTime.AddHours(4).AddSeconds(-1)));
                    BinanceKline last = api.LastKline(btc, "1h");
                    // The last 1h candle is the running one: it has opened and closes no earlier
                    // than the server time.
                    Assert.True(last.OpenTime <= DateTime.Now && last.CloseTime >= now);
                    Assert.Equal(new[] { "BTCUSDT@Binance", "ETHUSDT@Binance", "ETHBTC@Binance", "XMRUSD@Bitfinex", "LTCBTC@Bitfinex" }, api.GetAllPrices("").Select(t => t.ToString()));
                    // An empty filter returns every market, and an exchange name keeps only that
                    // exchange's markets in the server's order.
                    Assert.Equal(new[] { "XMRUSD@Bitfinex", "LTCBTC@Bitfinex" }, api.GetAllPrices("Bitfinex").Select(t => t.ToString()));
                    Assert.Equal(new[] { "Binance", "Bitfinex" }, api.GetMarkets());
                    Assert.Equal(new[] { "BTCUSDT", "ETHUSDT", "ETHBTC" }, api.GetMarkets("Binance"));
                    // The 24-hour figures for BTCUSDT must hold exactly four positive values.
                    Assert.Equal(4, api.Get24HPrice(btc).Count(v => v > 0));
                });
        }
    }
}

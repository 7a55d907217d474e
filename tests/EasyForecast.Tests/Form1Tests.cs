/*
 * Exercises the main chart window and its Trade objects end to end. Some tests start from a
 * StartUp loaded against the server; others start from OneTrade, which gives a single ETHBTC trade
 * whose hourly candles come from the test. The form is driven through its private controls and
 * handlers via Make. The tests then check what the selected Trade derived: candles, yellow and red
 * levels, indicator levels, merged chart candles and moving-average splines. Server-backed tests
 * poll with Make.Wait, because candles and levels arrive later, while local tests call GetKlines
 * themselves and check the result at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Binance.Net.Objects;
using Xunit;

namespace EasyForecast.Tests
{
    public class Form1Tests
    {
        // настройки с одним активом и его часовыми свечами, без сервера
        public static Settings OneTrade(Functionality func, List<BinanceKline> klines)
        {
            // Puts the time offset at 0 so it is not left at -1, the value LoadedStartUp treats as
            // not yet answered by the server.
            func.d_time_ms = 0;
            Settings glob = new Settings();
            Trade trade = new Trade(new MarketTrade("ETHBTC@Binance"), func, glob.chart_settings);
            // The trade holds a reference to the caller's list, so any later insert into
            // Candles["1h"] changes that same list; that is why some tests pass or keep a ToList
            // copy.
            trade.Candles["1h"] = klines;
            trade.delta = TimeSpan.FromHours(1);
            // The loading window reaches one hour past both ends of the supplied candles, so every
            // candle lies inside it; ten hourly candles opening at 00:00 give a window from 23:00
            // the day before to 10:59:59.
            trade.startTime = klines[0].OpenTime.AddHours(-1);
            trade.endTime = klines[klines.Count - 1].CloseTime.AddHours(1);
            glob.trades = new List<Trade> { trade };
            glob.selectedTrade = "ETHBTC@Binance";
            return glob;
        }

        /// <summary>
        /// Runs against the server: the first loaded market is selected, and the window must build
        /// more than three yellow and more than one red level point from at least fifty candles,
        /// with some yellow point after the first three tied to a pattern number.
        /// </summary>
        [Fact]
        public void MainWindowLoadsTheSelectedMarketAndBuildsItsLevels()
        {
            StartUp start = Make.LoadedStartUp();
            start.glob.trades.ForEach(t => t.func = null);//так активы приходят из app.settings
            Form1 form = new Form1(start.glob, start.func);
            form.Show();
            Trade trade = start.glob.selTrade;
            Assert.Equal("BTCUSDT@Binance", trade.Symbol.ToString());
            // Levels are filled while the form loads, so the check polls for up to a minute
            // instead of reading them once.
            Assert.True(Make.Wait(() => trade.Yellow != null && trade.Yellow.Count > 3 && trade.Red.Count > 1));
            Assert.True(trade.Klines_.Count >= 50);
            Assert.Contains(trade.Yellow.Skip(3), p => p.num_pattern > -1);

            //другой актив и таймфрейм
            Make.Get<ListBox>(form, "listBox1").SelectedIndex = 2;
            Make.Get<ComboBox>(form, "comboBox1").SelectedItem = "4h";
            // Picking the third list entry and the 4h item replaces the selected trade, so it is
            // read from the settings again; a four-hour gap between the first two candles shows
            // the candles were reloaded for the new timeframe.
            trade = start.glob.selTrade;
            Assert.Equal("ETHBTC@Binance", trade.Symbol.ToString());
            Assert.Equal("4h", trade.TimeFrame);
            Assert.True(Make.Wait(() => trade.Yellow != null && trade.Yellow.Count > 3));
            Assert.Equal(TimeSpan.FromHours(4), trade.Klines_[1].OpenTime - trade.Klines_[0].OpenTime);
            form.Close();
        }

        /// <summary>
        /// A mouse-wheel delta of -120 is one notch of zooming out; three of them must make the
        /// window fetch candles opening before the earliest one it held, still spaced by the
        /// trade's delta.
        /// </summary>
        [Fact]
        public void ZoomingOutLoadsOlderCandles()
        {
            StartUp start = Make.LoadedStartUp();
            Form1 form = new Form1(start.glob, start.func);
            form.Show();
            Trade trade = start.glob.selTrade;
            Assert.True(Make.Wait(() => trade.Yellow != null && trade.Klines_.Count > 3));
            DateTime first = trade.Klines_[0].OpenTime;
            for (int i = 0; i < 3; i++)
                Make.Call(form, "pictureBox1_MouseWheel", null, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            // The null check keeps the poll from failing on a missing first candle, as a leading
            // null entry stands for older candles not yet loaded.
            Assert.True(Make.Wait(() => trade.Klines_[0] != null && trade.Klines_[0].OpenTime < first));
            Assert.Equal(trade.delta, trade.Klines_[1].OpenTime - trade.Klines_[0].OpenTime);
            form.Close();
        }

        [Fact]
        public void ChosenIndicatorBuildsTheIndicatorLevels()
        {
            Functionality func = new Functionality();
            // Fifteen turning points give 28 hourly candles; trainer mode with FromDate at
            // DateTime.MaxValue lets GetKlines use the whole local history.
            Settings glob = OneTrade(func, Make.Zigzag(new decimal[] { 10, 20, 14, 26, 18, 30, 22, 27, 12, 24, 8, 19, 11, 32, 25 }, new DateTime(2026, 1, 5)));
            Trade trade = glob.selTrade;
            trade.TrainerMode = true;//без загрузки с сервера
            trade.FromDate = DateTime.MaxValue;
            Form1 form = new Form1(glob, func);
            Make.Get<NumericUpDown>(form, "numericUpDown1").Value = 3;
            foreach (string name in new[] { "RSI", "ATR" })
            {
                Make.Get<ComboBox>(form, "comboBox2").SelectedItem = name;
                // After each indicator choice GetKlines runs again, and every indicator level
                // point must carry exactly the RSI or ATR value of the candle with the same time,
                // so these levels are built on indicator values rather than prices.
                trade.GetKlines();
                Assert.True(trade.ATRRSIYellow.Count > 3 && trade.ATRRSIRed.Count > 1);
                foreach (PatternPoint p in trade.ATRRSIYellow)
                {
                    BinanceKline k = trade.Klines_.First(c => c.Time == p.Time);
                    Assert.Equal((decimal)(name == "RSI" ? k.RSI : k.ATR), p.Value);
                }
            }
        }

        /// <summary>
        /// With 900 candles GetKlinesForChart must merge each run of three into one, giving exactly
        /// 300. The open and start time come from the first of the three, the close and close time
        /// from the third, and the high and low are their extremes.
        /// </summary>
        [Fact]
        public void ChartMergesMoreThan800CandlesThreeIntoOne()
        {
            List<BinanceKline> klines = new List<BinanceKline>();
            for (int i = 0; i < 900; i++)
            {
                // Open cycles through 100 to 106 and close through 100 to 104, then high and low
                // are widened by up to 3 and 2, so the three merged candles differ in every
                // compared field.
                BinanceKline k = Make.Kline(100 + i % 7, 100 + i * 3 % 5, new DateTime(2025, 1, 1).AddHours(i));
                k.High += i % 4;
                k.Low -= i % 3;
                klines.Add(k);
            }
            // The trade gets a copy, so the null inserted on the second pass does not shift the
            // expected list klines.
            Trade trade = OneTrade(new Functionality(), klines.ToList()).selTrade;

            for (int pass = 0; pass < 2; pass++)
            {
                // The second pass repeats every check with a leading null entry, which must be
                // skipped without changing the merged result.
                if (pass == 1)
                    trade.Candles["1h"].Insert(0, null);//старые свечи не загрузились
                List<BinanceKline> chart = trade.GetKlinesForChart();
                Assert.Equal(300, chart.Count);
                for (int i = 0; i < 300; i++)
                {
                    List<BinanceKline> three = klines.GetRange(3 * i, 3);
                    Assert.Equal(three[0].Open, chart[i].Open);
                    Assert.Equal(three[2].Close, chart[i].Close);
                    Assert.Equal(three.Max(k => k.High), chart[i].High);
                    Assert.Equal(three.Min(k => k.Low), chart[i].Low);
                    Assert.Equal(three[0].OpenTime, chart[i].Time);
                    Assert.Equal(three[2].CloseTime, chart[i].CloseTime);
                }
            }
        }

        [Fact]
        public void TrainerShowsTheHistoryUpToItsDateOnly()
        {
            Functionality func = new Functionality();
            List<BinanceKline> klines = Make.Zigzag(new decimal[] { 10, 20, 14, 26, 18, 30, 22, 27, 12, 24, 8, 19, 11, 32, 25 }, new DateTime(2026, 1, 5));
            Settings glob = OneTrade(func, klines);
            Form1 form = new Form1(glob, func);
            // The trainer date falls half an hour into candle 20, which has opened but not closed,
            // so only candles 0 to 19 stay visible.
            Make.Get<DateTimePicker>(form, "dateTimePicker1").Value = klines[20].OpenTime.AddMinutes(30);
            Make.Get<CheckBox>(form, "checkBox1").Checked = true;
            Trade trade = glob.selTrade;
            trade.GetKlines();

            Assert.Equal(20, trade.Klines_.Count);
            Assert.True(trade.GetKlinesForChart().All(k => k.CloseTime < trade.FromDate));
            // Candle 19 closes the segment ending at turn 8, so the yellow level holds exactly the
            // first eleven turns, every turn up to there being a yellow point.
            Assert.Equal(new decimal[] { 10, 20, 14, 26, 18, 30, 22, 27, 12, 24, 8 }, trade.Yellow.Select(p => p.Value));

            Make.Get<CheckBox>(form, "checkBox1").Checked = false;
            // Unchecking the trainer box restores all 28 candles without another GetKlines call.
            Assert.Equal(28, trade.Klines_.Count);
        }

        [Fact]
        public void CheckedMovingAverageHoldsTheAverageOfItsCandles()
        {
            Functionality func = new Functionality();
            List<BinanceKline> klines = Make.Zigzag(new decimal[] { 10, 20, 14, 26, 18, 30 }, new DateTime(2026, 1, 5));
            Settings glob = OneTrade(func, klines);
            Trade trade = glob.selTrade;
            trade.lastPrice = 29;
            // Six turns give ten candles; the copy keeps them without the leading null that the
            // trade's own list receives next.
            klines = klines.ToList();
            trade.Candles["1h"].Insert(0, null);//старые свечи не загрузились
            Form1 form = new Form1(glob, func);
            Make.Get<NumericUpDown>(form, "numericUpDown2").Value = 3;
            // Each button1_Click adds a spline of the type shown in comboBox3: first SMA over
            // three candles, as numericUpDown2 is 3, then EMA, then Moon; item 1, the EMA, is
            // unchecked before painting.
            Make.Call(form, "button1_Click", null, EventArgs.Empty);
            Make.Get<ComboBox>(form, "comboBox3").SelectedItem = "EMA";
            Make.Call(form, "button1_Click", null, EventArgs.Empty);
            Make.Get<CheckedListBox>(form, "checkedListBox1").SetItemChecked(1, false);
            Make.Get<ComboBox>(form, "comboBox3").SelectedItem = "Moon";
            Make.Call(form, "button1_Click", null, EventArgs.Empty);

            Make.InCulture("en-US", () =>//месяц в датах идёт первым
            {
                // The splines are checked only after a paint into an off-screen bitmap of the
                // chart's size.
                using (Bitmap bitmap = new Bitmap(1040, 470))
                using (Graphics g = Graphics.FromImage(bitmap))
                    Make.Call(form, "pictureBox1_Paint", null, new PaintEventArgs(g, new Rectangle(0, 0, 1040, 470)));
            });

            ChartSpline sma = glob.chartSplines[0];
            Assert.Equal("SMA", sma.name);
            Assert.True(sma.check);
            // Each SMA value averages candle midpoints (High + Low) / 2 over three candles, the
            // same as the sum of the six highs and lows divided by 6.
            Assert.Equal((klines[0].High + klines[0].Low + klines[1].High + klines[1].Low + klines[2].High + klines[2].Low) / 6, sma.Y[0], 6);
            //первое значение - у третьей свечи, последнее - у последней, с текущей ценой
            Assert.Equal(klines.Count - 2, sma.Y.Count);
            // Ten candles with period 3 give eight values, from the third candle to the tenth.
            Assert.Equal(klines[2].Time, sma.X[0]);
            Assert.Equal(klines[9].Time, sma.X[sma.X.Count - 1]);
            // In the last value the newest candle's midpoint is replaced by the current price 29,
            // so it is (mid7 + mid8 + 29) / 3, written as the four highs and lows over 6 plus 29 /
            // 3.
            Assert.Equal((klines[7].High + klines[7].Low + klines[8].High + klines[8].Low) / 6 + 29m / 3, sma.Y[sma.Y.Count - 1], 6);
            Assert.Null(trade.Candles["1h"][0]);//Fill получил копию
            Assert.False(glob.chartSplines[1].check);
            // An unchecked spline keeps no values.
            Assert.Empty(glob.chartSplines[1].Y);
            Assert.Equal(klines.Select(k => k.Time), glob.chartSplines[2].X);//фаза луны - у каждой свечи
        }
    }
}

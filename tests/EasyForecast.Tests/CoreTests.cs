using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Binance.Net.Objects;
using EFClasses;
using TicTacTec.TA.Library;
using Xunit;

namespace EasyForecast.Tests
{
    public class CoreTests
    {
        static readonly decimal[] Turns = { 10, 20, 14, 26, 18, 30, 22, 27, 12, 24, 8, 19, 11, 32, 25, 29, 15 };

        [Fact]
        public void LevelsAreBuiltAndNumberedFromTheCandles()
        {
            Functionality func = new Functionality();
            func.d_time_ms = 0;
            Trade trade = new Trade(new MarketTrade("BTCUSDT@Binance"), func, new SettingsChart());
            trade.Candles["1h"] = Make.Zigzag(Turns, new DateTime(2026, 1, 5));
            trade.TrainerMode = true;//без загрузки с сервера
            trade.FromDate = DateTime.MaxValue;
            trade.isLoadedKline = true;
            trade.GetKlines();

            Assert.Equal(Turns, trade.Yellow.Select(p => p.Value));
            Assert.Equal(new[] { -1, -1, -1, 9, 2, 9, 2, 6, 0, 7, 0, 7, 1, 9, 4, 6, 0 }, trade.Yellow.Select(p => p.num_pattern));
            Assert.Equal(new decimal[] { 10, 30, 8, 32, 15 }, trade.Red.Select(p => p.Value));
            Assert.Equal(new[] { -1, -1, -1, 8, 2 }, trade.Red.Select(p => p.num_pattern));
            Assert.Equal(new decimal[] { 10, 32 }, trade.Blue.Select(p => p.Value));
        }

        [Fact]
        public void IndicatorsLandOnTheirOwnCandleAndUseTheLastPrice()
        {
            Functionality func = new Functionality();
            Trade trade = new Trade(new MarketTrade("BTCUSDT@Binance"), func, new SettingsChart());
            double[] high = { 11, 12, 12, 11, 14, 13 }, low = { 9, 10, 9, 9, 10, 11 }, close = { 10, 11, 9, 10, 13, 99 };
            List<BinanceKline> klines = new List<BinanceKline>();
            for (int i = 0; i < 6; i++)
                klines.Add(new BinanceKline { High = (decimal)high[i], Low = (decimal)low[i], Close = (decimal)close[i], OpenTime = new DateTime(2026, 1, 5).AddHours(i) });
            trade.Candles["1h"] = klines;
            trade.lastPrice = 12;//текущая цена заменяет close последней свечи
            trade.RSIperiod = 3;
            trade.FillATRRSIMACD(trade.Klines_);

            //первое значение TA-Lib - у свечи outBegIdx, последнее - у последней свечи
            close[5] = 12;
            double[] atr = new double[6], rsi = new double[6];
            int begATR, begRSI, count;
            Core.Atr(0, 5, high, low, close, 3, out begATR, out count, atr);
            Core.Rsi(0, 5, close, 3, out begRSI, out count, rsi);
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(i < begATR ? 0 : atr[i - begATR], klines[i].ATR);
                Assert.Equal(i < begRSI ? 0 : rsi[i - begRSI], klines[i].RSI);
            }
            //CCI последней свечи по её окну из трёх свечей: типичные цены 10, 37/3, 12, среднее 103/9, отклонение 26/27
            Assert.Equal((12 - 103 / 9.0) / (0.015 * 26 / 27), klines[5].CCI, 9);
        }

        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            Functionality func = new Functionality();
            Settings glob = new Settings();
            Trade trade = new Trade(new MarketTrade("ETHBTC@Binance"), func, glob.chart_settings);
            trade.Candles["1h"] = Make.Zigzag(new decimal[] { 1, 2, 1 }, new DateTime(2026, 1, 5));
            trade.lastPrice = 5;
            trade.positions = new List<TradingPosition> { new TradingPosition(new BinanceOrder { Side = OrderSide.Sell }, 0.1m) };
            glob.trades = new List<Trade> { trade };
            glob.selectedTrade = "ETHBTC@Binance";
            glob.chartSplines.Add(new ChartSpline(true, "EMA", 12, Color.Orange, 2));
            glob.SelectedLanguage = LanguageCollect.ru;
            string path = Path.GetTempFileName();
            func.Save(path, glob);

            Settings loaded = func.Load(path);
            Trade t = loaded.selTrade;
            Assert.Equal("ETHBTC@Binance", t.Symbol.ToString());
            Assert.Equal(new decimal[] { 1.5m, 2, 1.5m, 1 }, t.Klines_.Select(k => k.Close));
            Assert.Equal(new DateTime(2026, 1, 5, 3, 0, 0), t.Klines_[3].Time);
            Assert.Single(t.positions);
            Assert.Equal("EMA", loaded.chartSplines[0].name);
            Assert.Equal(LanguageCollect.ru, loaded.SelectedLanguage);

            File.WriteAllText(path, "not settings");
            Assert.Null(func.Load(path).trades);//испорченный файл - новые настройки
            File.Delete(path);
        }

        [Fact]
        public void AgentFilesRoundTrip()
        {
            Functionality func = new Functionality();
            Agent agent = new Agent();
            agent.name = "cross";
            agent.Conditions.Add(new ConditionItem("Intersection", "SMA 2 x SMA 4") { Intersection_SHORT_PERIOD = 2, MaxCandleBack = 5 });
            string path = Path.GetTempFileName();
            func.SaveAgent(path, agent);

            Agent loaded = func.LoadAgent(path);
            Assert.Equal(agent.uniqueID, loaded.uniqueID);
            Assert.Equal("cross", loaded.name);
            Assert.Equal(5, loaded.Conditions[0].MaxCandleBack);
            File.Delete(path);
            Assert.Equal("", func.LoadAgent(path).name);//нет файла - новый агент
        }

        // SMA2 пересекает SMA4 снизу вверх за 4 свечи до конца
        static List<BinanceKline> Cross()
        {
            decimal[] closes = { 30, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 21, 23, 26, 30, 35 };
            return closes.Select((c, i) => Make.Kline(c, c, new DateTime(2026, 1, 5).AddHours(i))).ToList();
        }

        static ConditionItem Intersection(ConditionType type, int min, int max)
        {
            return new ConditionItem("Intersection", "") { type = type, Intersection_SHORT_NAME = "SMA", Intersection_SHORT_PERIOD = 2, Intersection_LONG_NAME = "SMA", Intersection_LONG_PERIOD = 4, MinCandleBack = min, MaxCandleBack = max };
        }

        [Fact]
        public void PermissionToEnterNeedsTheCrossingWithinTheCandlesBack()
        {
            Calculate calc = new Calculate();
            Assert.True(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Buy, 1, 5) }, ConditionType.Buy));
            Assert.False(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Buy, 1, 3) }, ConditionType.Buy));
            Assert.False(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Buy, 5, 10) }, ConditionType.Buy));
            //пересечения сверху вниз нет, а короткая позиция на покупку ждёт именно его
            Assert.False(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Sell, 1, 10) }, ConditionType.Sell));
            Assert.False(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Buy, 1, 10) }, ConditionType.Buy, false));
            //условия другого типа не учитываются; мало свечей - запрет
            Assert.True(calc.permissionToEnter(Cross(), new List<ConditionItem> { Intersection(ConditionType.Sell, 1, 10) }, ConditionType.Buy));
            Assert.False(calc.permissionToEnter(Cross().GetRange(0, 12), new List<ConditionItem> { Intersection(ConditionType.Buy, 1, 10) }, ConditionType.Buy));
        }
    }
}

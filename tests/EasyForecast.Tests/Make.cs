/*
 * Helpers shared by the test classes. Kline and Zigzag build hourly candle series with known
 * turning points, and Get and Call reach private fields and methods of forms by reflection.
 * InCulture and Wait switch the thread culture and poll for pending work, and LoadedStartUp gives
 * settings loaded from the server as the program receives them. The assembly attribute runs tests
 * one at a time, as they share the thread culture, files beside the executable and the test
 * server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Binance.Net.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyForecast.Tests
{
    // свечи и доступ к закрытым членам форм для тестов
    static class Make
    {
        public static BinanceKline Kline(decimal open, decimal close, DateTime time, int minutes = 60)
        {
            // High and low are the larger and smaller of open and close, and the close time is one
            // second before the next period, e.g. 13:59:59 for an hourly candle opening at 13:00.
            return new BinanceKline { Open = open, Close = close, High = Math.Max(open, close), Low = Math.Min(open, close), OpenTime = time, CloseTime = time.AddMinutes(minutes).AddSeconds(-1) };
        }

        // по две свечи на каждый отрезок между точками разворота
        public static List<BinanceKline> Zigzag(decimal[] turns, DateTime start)
        {
            List<BinanceKline> klines = new List<BinanceKline>();
            for (int i = 0; i + 1 < turns.Length; i++)
                for (int j = 0; j < 2; j++)
                    klines.Add(Kline(turns[i] + (turns[i + 1] - turns[i]) * j / 2, turns[i] + (turns[i + 1] - turns[i]) * (j + 1) / 2, start.AddHours(klines.Count)));
            return klines;
        }

        public static T Get<T>(object form, string name)
        {
            // Only non-public instance members are searched, so a public or misspelt name makes
            // GetField return null and the call throws.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        // действие под другой культурой потока; прежняя возвращается и после ошибки
        public static void InCulture(string name, Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // ждём, пока фоновый поток формы не выполнит условие
        public static bool Wait(Func<bool> done, int seconds = 60)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until)
            {
                // DoEvents pumps this thread's message queue between checks, so form events and
                // painting queued here can run during the wait.
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            // Returns the final check, so a timeout reaches the caller's Assert.True as false.
            return done();
        }

        // настройки после загрузки StartUp, как их получает Program.Main
        public static StartUp LoadedStartUp()
        {
            StartUp start = new StartUp(new Functionality());
            // The private tick handler is invoked once with a null argument to start loading; the
            // wait ends when d_time_ms leaves -1.
            Call(start, "tick", new object[] { null });
            Assert.True(Wait(() => start.func.d_time_ms != -1));
            return start;
        }
    }
}

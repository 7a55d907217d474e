using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Binance.Net.Objects;
using Xunit;

namespace EasyForecast.Tests
{
    public class ForecastTests
    {
        // дневные свечи и уровни с известной историей паттернов; точки i - в день i от понедельника 05.01.2026
        static Form1 FormWithHistory(out Trade trade)
        {
            Functionality func = new Functionality();
            DateTime monday = new DateTime(2026, 1, 5);
            List<BinanceKline> klines = Enumerable.Range(0, 20).Select(i => Make.Kline(100, 101, monday.AddDays(i), 1440)).ToList();
            Settings glob = Form1Tests.OneTrade(func, klines);
            trade = glob.selTrade;
            int[] yellow = { -1, -1, -1, 3, 5, 7, 3, 5, 7, 3, 5, 1, 4, 3, 5 };
            decimal[] values = { 90, 100, 95, 105, 110, 50, 60, 200, 190, 230, 240, 235, 238, 236, 239 };
            trade.Yellow = yellow.Select((n, i) => new PatternPoint(values[i], monday.AddDays(i), i % 2 == 1, i, n)).ToList();
            //старший уровень: точки жёлтого 0, 1, 4, 5, 6, 7, 10, 11, 12, 13; последний паттерн 2-4
            int[] red = { -1, 2, 4, 2, 4, 2, 4, 9, 2, 4 };
            int[] index = { 0, 1, 4, 5, 6, 7, 10, 11, 12, 13 };
            trade.Red = red.Select((n, i) => new PatternPoint(values[index[i]], monday.AddDays(index[i]), i % 2 == 1, index[i], n)).ToList();
            Form1 form = new Form1(glob, func);
            Make.Call(form, "FillTables", trade);
            return form;
        }

        [Fact]
        public void ForecastRowsCountWhatFollowedTheLastTwoPatterns()
        {
            Trade trade;
            Form1 form = FormWithHistory(out trade);
            List<ForecastSnippet> rows = (List<ForecastSnippet>)Make.Get<DataGridView>(form, "dataGridView1").DataSource;

            //после 3-5 дважды шёл 7 (точки 5 и 8: суббота и вторник) и один раз 1 (точка 11: пятница)
            List<ForecastSnippet> yellow = rows.Where(r => r.color == Color.Yellow).ToList();
            Assert.Equal(new[] { 7, 1 }, yellow.Select(r => r.pattern));
            Assert.Equal(new[] { 66, 33 }, yellow.Select(r => r.forecast_percent));
            Assert.Equal(new[] { 2, 1 }, yellow.Select(r => r.cases));
            Assert.Equal(new[] { 3, 3 }, yellow.Select(r => r.count));
            Assert.Equal(new[] { 50, 50, 0 }, new[] { yellow[0].Сб, yellow[0].Вт, yellow[0].Пн });
            Assert.Equal(100, yellow[1].Пт);
            //красный уровень: после 2-4 шли 2 и 9
            Assert.Equal(new[] { 50, 50 }, rows.Where(r => r.color == Color.Red).Select(r => r.forecast_percent));
            //без образца берутся два последних паттерна уровня
            Functionality func = new Functionality();
            Assert.Equal(func.GetVarinats(trade.Yellow, 3, "35"), func.GetVarinats(trade.Yellow, 3));

            //свеча на завтра: за красной в среду шла зелёная (свеча 2 за свечой 1), зелёная за ней (свеча 3) не в счёт
            List<BinanceKline> days = Enumerable.Range(0, 14).Select(i => Make.Kline(100 + i % 2, 101 - i % 2, new DateTime(2026, 1, 5).AddDays(i), 1440)).ToList();
            Assert.Equal(Tuple.Create(true, 1, 100d), func.NextCandle(days, DayOfWeek.Wednesday, 1));
        }

        [Fact]
        public void LegsAreGroupedByTheirNumberWithMeanLengthAndDuration()
        {
            Trade trade;
            Form1 form = FormWithHistory(out trade);
            DataGridView grid = Make.Get<DataGridView>(form, "dataGridView2");

            //ноги 2-4 красного: точки 1-4 (3 ноги, +10%, 3 дня), 5-6 (1 нога, +20%, 1 день), 7-10 (3 ноги, +20%, 3 дня)
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal(new object[] { 1, 1, 33, 20d, TimeSpan.FromDays(1) }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(new object[] { 3, 2, 66, 15d, TimeSpan.FromDays(3) }, grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));

            Functionality func = new Functionality();
            //паттерн из трёх цифр: 2-4-2 дважды, последняя нога - его 4-2; окно у конца уровня не выходит за него
            Assert.Equal(new[] { 4, 6 }, func.GetAllFood(trade.Klines_, "2-4-2", trade.Red, trade.Yellow, true, false).Select(l => l.Time.Day - 5));
            //без младшего уровня число ног неизвестно (0) - такие ноги не группируются
            Assert.Empty(func.GetSortedLegs(func.GetAllFood(trade.Klines_, func.GetLastPattern(trade.Red), trade.Red, null, false, false)));
        }

        [Fact]
        public void LanguageComesFromTheShippedLangXmlAndChoosingOneRestarts()
        {
            //Language читает data/lang.xml рядом с программой, а программа здесь - хост тестов
            string dir = Path.Combine(Application.StartupPath, "data");
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine("data", "lang.xml"), Path.Combine(dir, "lang.xml"), true);
            StartUp start = Make.LoadedStartUp();
            start.glob.SelectedLanguage = LanguageCollect.ru;
            Form1 form = new Form1(start.glob, start.func);
            form.Show();
            Directory.Delete(dir, true);
            start.glob.language.TranslateWind(start.glob.SelectedLanguage);//второй перевод - только элементы открытых форм
            List<Control> parsed = (List<Control>)typeof(Language).GetField("RetCtrls", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(parsed.Count, parsed.Distinct().Count());
            Assert.Equal("Рынки", Make.Get<Label>(form, "label1").Text);
            Assert.Equal("Добавить", Make.Get<Button>(form, "button1").Text);
            Assert.Equal("Тренажёр", Make.Get<CheckBox>(form, "checkBox1").Text);
            Assert.Equal("Рынки", start.glob.language.Translate(LanguageCollect.ru, "Рынки"));

            Make.Get<ComboBox>(form, "comboBox4").SelectedItem = "Deutsch; de";
            Assert.Equal(LanguageCollect.de, start.glob.SelectedLanguage);
            Assert.True(start.glob.reboot);
            Assert.False(form.Visible);
        }
    }
}

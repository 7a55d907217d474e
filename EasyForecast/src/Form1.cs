/*
 * Main trading window. A background thread polls all prices once a second into the shared
 * Settings, checks the stop-loss of every active position and loads candles for the selected
 * trade. A 500 ms UI timer rebuilds the forecast and legs tables whenever the selected trade's
 * Yellow level list changes, and repaints the market list and both charts. The market list sets
 * glob.selectedTrade, and the other controls write timeframe, indicator and trainer settings into
 * glob.selTrade, raising isLoadedKline each time. X and Y map time and value to pixels for
 * candles, levels, averages and the indicator panel. Right-click captures a price for orders,
 * ExecuteOrder builds journal items, and WriteJournal appends them as CSV lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Binance.Net.Objects;

namespace EasyForecast
{
    /// <summary>
    /// Holds no trade data of its own; everything it draws or edits is read through glob.selTrade
    /// each time, so switching markets only changes glob.selectedTrade.
    /// </summary>
    public class Form1 : Form
    {
        #region параметры

        public Settings glob = null;//глобальные настройки
        public Functionality func = null;//функционал
        /// <summary>
        /// Started in Form1_Load and marked as a background thread, so it does not keep the process
        /// alive after the window closes.
        /// </summary>
        Thread thread = null;
        /// <summary>
        /// Set in FormClosing and checked once per loop pass, so the thread may finish one more
        /// poll and sleep after closing starts.
        /// </summary>
        bool closing = false;
        /// <summary>
        /// While true, every change handler returns at once, so values that code puts into controls
        /// are not copied back into the trade.
        /// </summary>
        bool fill = false;//элементы заполняются программой
        /// <summary>
        /// Compared by reference with trade.Yellow in timer1_Tick; setting it to null forces the
        /// tables to be rebuilt on the next tick.
        /// </summary>
        List<PatternPoint> shownLevel = null;//уровень, по которому построены таблицы
        /// <summary>
        /// -1 means no left-button drag is in progress; otherwise it holds the mouse X where the
        /// drag began.
        /// </summary>
        int dragX = -1;
        /// <summary>
        /// The window captured at drag start, so each mouse move shifts from this fixed origin
        /// instead of adding up small shifts.
        /// </summary>
        DateTime dragStart, dragEnd;
        /// <summary>
        /// Price under the cursor at the last non-left click; it becomes the starting price of the
        /// order dialog.
        /// </summary>
        double menuPrice = 0;
        /// <summary>
        /// New averages take colours in turn by the number of splines already added; for example
        /// the sixth spline (count 5) wraps back to Orange.
        /// </summary>
        Color[] splineColors = { Color.Orange, Color.Cyan, Color.Magenta, Color.Lime, Color.White };
        #endregion
        /// <summary>
        /// InitializeComponent must run first, so the controls exist before settings or handlers
        /// touch them.
        /// </summary>
        public Form1(Settings glob, Functionality func)
        {
            InitializeComponent();
            this.glob = glob;
            this.func = func;
            for (int i = 0; i < glob.trades.Count; i++)//у загруженных из настроек нет функционала
                glob.trades[i].func = func;
        }
        #region первая загрузка

        /// <summary>
        /// Lists are filled while fill is set so their handlers do nothing. The saved market is
        /// then selected after fill is cleared, which runs listBox1_SelectedIndexChanged normally.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Text += " " + func.version;
            fill = true;
            for (int i = 0; i < glob.trades.Count; i++)
                listBox1.Items.Add(glob.trades[i].Symbol.ToString());
            comboBox4.Items.AddRange(glob.language.allLang.ToArray());
            for (int i = 0; i < glob.chartSplines.Count; i++)
                checkedListBox1.Items.Add(glob.chartSplines[i].name + " " + glob.chartSplines[i].period, glob.chartSplines[i].check);
            fill = false;
            int index = glob.selectedTrade == null ? -1 : listBox1.Items.IndexOf(glob.selectedTrade);
            // IndexOf gives -1 when no market is saved or the saved one is no longer listed, and
            // the first market is chosen instead.
            listBox1.SelectedIndex = index > -1 ? index : 0;
            glob.language.Load();
            glob.language.TranslateWind(glob.SelectedLanguage);
            // The thread starts last, after a trade is selected, because its first pass reads
            // glob.selTrade.
            thread = new Thread(tick);
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion
        #region фоновая загрузка цен и свечей
        /// <summary>
        /// Each pass updates all prices, then checks the stop-loss of every trade's active position
        /// against that trade's new last price, then loads candles for the selected trade. It then
        /// sleeps one second.
        /// </summary>
        private void tick()
        {
            while (!closing)
            {
                // Captured once per pass, so a selection change in the middle of a pass does not
                // mix two trades.
                Trade trade = glob.selTrade;
                try
                {
                    glob.UpdatePrices(func.client.GetAllPrices(""));
                    for (int i = 0; i < glob.trades.Count; i++)//стоп-лоссы по новым ценам
                    {
                        TradingPosition position = glob.trades[i].ActivePosition;
                        // When CheckStopLoss reports a hit, the journal line is written with the
                        // position's StopLoss order as the closing order.
                        if (position != null && position.CheckStopLoss(glob.trades[i].lastPrice))
                            try
                            {
                                WriteJournal(position, position.StopLoss);
                            }
                            catch (Exception ex)//позиция уже закрыта стоп-лоссом, а строки в журнале нет
                            {
                                // A message box must be shown on the UI thread, so it is posted
                                // through BeginInvoke instead of being shown from this thread.
                                BeginInvoke(new Action(() => MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                            }
                    }
                    // Candles are requested only while isLoadKlines is false.
                    if (!trade.isLoadKlines)
                        trade.GetKlines();
                }
                catch
                {
                    // Any failure in the price poll, the stop-loss pass or candle loading clears
                    // the flag, so the next pass requests candles again.
                    trade.isLoadKlines = false;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// A WinForms timer tick, so it runs on the UI thread and may touch controls directly.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Trade trade = glob.selTrade;
            if (trade.Yellow != shownLevel)//уровни построены заново
            {
                shownLevel = trade.Yellow;
                // If the build fails, FillTables resets shownLevel to null, so the next tick
                // retries as long as Yellow is not null.
                FillTables(trade);
            }
            // Invalidate only queues repaints: the list redraws names and prices, and the pictures
            // redraw the chart and the indicator.
            listBox1.Invalidate();
            pictureBox1.Invalidate();
            pictureBox2.Invalidate();
        }
        #endregion
        #region прогноз и ноги
        /// <summary>
        /// Builds the forecast grid from each of Yellow, Red and Blue that has at least two points.
        /// It then lists the legs of the Red level measured against Yellow.
        /// </summary>
        private void FillTables(Trade trade)
        {
            try
            {
                List<ForecastSnippet> snippets = new List<ForecastSnippet>();
                // Levels and colours are paired by index: Yellow with h1, Red with h2 and Blue
                // with h3.
                List<PatternPoint>[] levels = { trade.Yellow, trade.Red, trade.Blue };
                Color[] colors = { glob.chart_settings.h1_line_color, glob.chart_settings.h2_line_color, glob.chart_settings.h3_line_color };
                for (int i = 0; i < levels.Length; i++)
                    if (levels[i] != null && levels[i].Count > 1)
                        snippets.AddRange(func.GetForecastSnippets(trade.Klines_, levels[i], func.GetLastPatterns(levels[i], 2), colors[i]));
                // Binding a new list replaces all rows; the text colour of each row is set later,
                // in CellFormatting.
                dataGridView1.DataSource = snippets;

                // Legs rows are added by hand, so the old ones are cleared first. The five values
                // match the five columns created in InitializeComponent.
                dataGridView2.Rows.Clear();
                if (trade.Red != null)
                    foreach (LegsUnion union in func.GetSortedLegs(func.GetAllFood(trade.Klines_, func.GetLastPattern(trade.Red), trade.Red, trade.Yellow, false, false)))
                        dataGridView2.Rows.Add(union.num_legs, union.num_cases, union.percent, Math.Round(union.Lenght, 2), union.Duration);
            }
            catch
            {
                shownLevel = null;//не построились - повторим на следующем тике
            }
        }

        /// <summary>
        /// Paints each forecast row's text in its snippet's level colour. It expects every bound
        /// row to be a ForecastSnippet.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            e.CellStyle.ForeColor = ((ForecastSnippet)dataGridView1.Rows[e.RowIndex].DataBoundItem).color;
        }
        #endregion
        #region выбор актива, таймфрейма, индикатора, тренажера
        /// <summary>
        /// Stores the chosen market name, then copies that trade's settings into the controls under
        /// fill, so their handlers do not write the values straight back.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fill || listBox1.SelectedIndex < 0)
                return;
            glob.selectedTrade = listBox1.SelectedItem.ToString();
            Trade trade = glob.selTrade;
            fill = true;
            comboBox1.SelectedItem = trade.TimeFrame;
            // Flags are tested in the order RSI, ATR, CCI, ADX, MACD, Santiment and map to combo
            // indices 1 to 6, with 0 for none. For example, a trade with only ATR set selects
            // index 2.
            comboBox2.SelectedIndex = trade.RSI ? 1 : trade.ATR ? 2 : trade.CCI ? 3 : trade.ADX ? 4 : trade.MACD ? 5 : trade.Santiment ? 6 : 0;
            // A period of 1 or less is not applied, and the control keeps its current value.
            if (trade.RSIperiod > 1)
                numericUpDown1.Value = trade.RSIperiod;
            checkBox1.Checked = trade.TrainerMode;
            // Setting a date at or below the picker's MinDate would throw, so such dates leave the
            // picker unchanged.
            if (trade.FromDate > dateTimePicker1.MinDate)
                dateTimePicker1.Value = trade.FromDate;
            fill = false;
            trade.isLoadedKline = true;
        }

        /// <summary>
        /// Owner-draws each market as its name followed by its last price; 0 is shown when no trade
        /// matches the name.
        /// </summary>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // -1 arrives when the list has no items, and there is nothing to draw.
            if (e.Index < 0)
                return;
            e.DrawBackground();
            Trade trade = glob.GetTrade(new MarketTrade(listBox1.Items[e.Index].ToString()));
            e.Graphics.DrawString(listBox1.Items[e.Index] + "  " + (trade == null ? 0 : trade.lastPrice), e.Font, Brushes.Silver, e.Bounds.Location);
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fill)
                return;
            glob.selTrade.TimeFrame = comboBox1.Text;
            glob.selTrade.isLoadedKline = true;
        }

        /// <summary>
        /// Sets exactly one indicator flag, the one matching the combo text, and "none" clears them
        /// all. numericUpDown1.ValueChanged is also wired here, so a period change stores the
        /// period together with the current indicator.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fill)
                return;
            Trade trade = glob.selTrade;
            trade.RSI = comboBox2.Text == "RSI";
            trade.ATR = comboBox2.Text == "ATR";
            trade.CCI = comboBox2.Text == "CCI";
            trade.ADX = comboBox2.Text == "ADX";
            trade.MACD = comboBox2.Text == "MACD";
            trade.Santiment = comboBox2.Text == "Santiment";
            trade.RSIperiod = (int)numericUpDown1.Value;
            trade.isLoadedKline = true;
        }

        /// <summary>
        /// The date picker's ValueChanged is also wired here, so toggling the trainer or changing
        /// the date always stores both values together.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (fill)
                return;
            glob.selTrade.TrainerMode = checkBox1.Checked;
            glob.selTrade.FromDate = dateTimePicker1.Value;
            glob.selTrade.isLoadedKline = true;
        }

        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fill)
                return;
            string lang = comboBox4.Text;
            // The text after "; " is parsed as the language. If "; " is missing, IndexOf gives -1
            // and Substring(1) drops only the first character.
            glob.SelectedLanguage = glob.language.Parse(lang.Substring(lang.IndexOf("; ") + 2));
            // The window is closed rather than retranslated in place, and reboot records that a
            // new language was chosen.
            glob.reboot = true;
            Close();
        }
        #endregion
        #region скользящие средние
        private void button1_Click(object sender, EventArgs e)
        {
            // The spline is added checked, with the type and period chosen in the controls, width
            // 2 and the next colour in turn.
            ChartSpline spline = new ChartSpline(true, comboBox3.Text, (int)numericUpDown2.Value, splineColors[glob.chartSplines.Count % splineColors.Length], 2);
            glob.chartSplines.Add(spline);
            checkedListBox1.Items.Add(spline.name + " " + spline.period, true);
        }

        /// <summary>
        /// ItemCheck fires before the state changes, so the new state comes from e.NewValue. The
        /// list items and chartSplines stay in the same order, so e.Index addresses both.
        /// </summary>
        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!fill)
                glob.chartSplines[e.Index].check = e.NewValue == CheckState.Checked;
        }
        #endregion
        #region график
        /// <summary>
        /// Maps time linearly from the trade's startTime..endTime onto 0..width. For example, a
        /// time 2.5 h into a 10 h window on a 1040 px width gives 260. Times outside the window
        /// fall below 0 or beyond the width.
        /// </summary>
        float X(DateTime time, Trade trade, int width)
        {
            return (float)((time - trade.startTime).TotalSeconds / (trade.endTime - trade.startTime).TotalSeconds * width);
        }

        /// <summary>
        /// Puts max at y=10 and min at height-10, leaving a 10 px margin. For example, min 100, max
        /// 200 and height 470 give value 150 at 10 + 0.5*450 = 235.
        /// </summary>
        float Y(double value, double min, double max, int height)
        {
            return (float)(10 + (max - value) / (max - min) * (height - 20));
        }

        /// <summary>
        /// Draws candles, then the four levels, then the checked moving averages, all on the
        /// trade's minValue..maxValue scale.
        /// </summary>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Trade trade = glob.selTrade;
                List<BinanceKline> klines = trade.GetKlinesForChart();
                double min = (double)trade.minValue;
                double max = (double)trade.maxValue;
                int w = pictureBox1.Width;
                int h = pictureBox1.Height;
                // Nothing is drawn without candles or with a flat or inverted range, which would
                // make Y divide by zero or flip.
                if (klines.Count == 0 || max <= min)
                    return;
                //свечи
                for (int i = 0; i < klines.Count; i++)
                {
                    BinanceKline k = klines[i];
                    float x1 = X(k.OpenTime, trade, w);
                    float x2 = X(k.CloseTime, trade, w);
                    Color color = k.Green ? Color.SeaGreen : Color.IndianRed;
                    using (Pen pen = new Pen(color))
                        e.Graphics.DrawLine(pen, (x1 + x2) / 2, Y((double)k.High, min, max, h), (x1 + x2) / 2, Y((double)k.Low, min, max, h));
                    float top = Y((double)Math.Max(k.Open, k.Close), min, max, h);
                    using (Brush brush = new SolidBrush(color))
                        e.Graphics.FillRectangle(brush, x1 + (x2 - x1) * 0.1f, top, Math.Max(1, (x2 - x1) * 0.8f), Math.Max(1, Y((double)Math.Min(k.Open, k.Close), min, max, h) - top));
                }
                //уровни
                SettingsChart cs = glob.chart_settings;
                DrawLevel(e.Graphics, trade, trade.Yellow, cs.h1_line_color, cs.h1_width, cs.h1_draw_lines, cs.h1_title, cs.h1_font_size, min, max, w, h);
                DrawLevel(e.Graphics, trade, trade.Red, cs.h2_line_color, cs.h2_width, cs.h2_draw_lines, cs.h2_title, cs.h2_font_size, min, max, w, h);
                DrawLevel(e.Graphics, trade, trade.Blue, cs.h3_line_color, cs.h3_width, cs.h3_draw_lines, cs.h3_title, cs.h3_font_size, min, max, w, h);
                DrawLevel(e.Graphics, trade, trade.Pink, cs.h4_line_color, cs.h4_width, cs.h4_draw_lines, cs.h4_title, cs.h4_font_size, min, max, w, h);
                //скользящие средние
                for (int s = 0; s < glob.chartSplines.Count; s++)
                    if (glob.chartSplines[s].check)
                    {
                        ChartSpline spline = glob.chartSplines[s];
                        // Each repaint refills the spline from a copy of the candle list and the
                        // current last price.
                        spline.Fill(new List<BinanceKline>(trade.Klines_), trade.lastPrice);
                        List<PointF> points = new List<PointF>();
                        for (int i = 0; i < spline.Y.Count; i++)
                            if (spline.X[i] >= trade.startTime && spline.X[i] <= trade.endTime)
                            {
                                // Only points whose time lies inside the window are used. Moon
                                // values are scaled on the fixed -1..1 range, and values of -100
                                // are skipped.
                                if (spline.name != "Moon")
                                    points.Add(new PointF(X(spline.X[i], trade, w), Y((double)spline.Y[i], min, max, h)));
                                else if (spline.Y[i] != -100)//фаза луны от -1 до 1 на всю высоту
                                    points.Add(new PointF(X(spline.X[i], trade, w), Y((double)spline.Y[i], -1, 1, h)));
                            }
                        // DrawLines needs at least two points.
                        if (points.Count > 1)
                            using (Pen pen = new Pen(spline.color, spline.width))
                                e.Graphics.DrawLines(pen, points.ToArray());
                    }
            }
            catch { }
        }

        /// <summary>
        /// Takes the level points inside the visible window widened by one window length on each
        /// side, so lines coming from off-screen keep their slope. For example, a 10:00-12:00
        /// window uses points after 08:00 and before 14:00.
        /// </summary>
        private void DrawLevel(Graphics g, Trade trade, List<PatternPoint> level, Color color, int width, bool lines, bool title, int fontSize, double min, double max, int w, int h)
        {
            if (level == null)
                return;
            TimeSpan span = trade.endTime - trade.startTime;
            List<PointF> points = new List<PointF>();
            using (Font font = new Font("Segoe UI Light", fontSize))
            using (Brush brush = new SolidBrush(color))
                for (int i = 0; i < level.Count; i++)
                    if (level[i].Time > trade.startTime - span && level[i].Time < trade.endTime + span)
                    {
                        PointF p = new PointF(X(level[i].Time, trade, w), Y((double)level[i].Value, min, max, h));
                        points.Add(p);
                        // A number is drawn only for points with num_pattern above -1. At Max
                        // points it is raised by twice the font size so it sits above the peak.
                        if (title && level[i].num_pattern > -1)
                            g.DrawString(level[i].num_pattern.ToString(), font, brush, p.X, level[i].Max ? p.Y - fontSize * 2 : p.Y);
                    }
            // The connecting line is drawn only when enabled and at least two points are visible.
            if (lines && points.Count > 1)
                using (Pen pen = new Pen(color, width))
                    g.DrawLines(pen, points.ToArray());
        }

        //панель индикатора под графиком
        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Trade trade = glob.selTrade;
                string name = comboBox2.Text;
                // Any combo text other than the five named indicators, "none" included, falls
                // through to the Santiment range; the index check below stops "none" before any
                // drawing.
                double min = name == "RSI" ? trade.minValueRSI : name == "ATR" ? trade.minValueATR : name == "CCI" ? trade.minValueCCI : name == "ADX" ? trade.minValueADX : name == "MACD" ? trade.minValueMACD : trade.minValueSantiment;
                double max = name == "RSI" ? trade.maxValueRSI : name == "ATR" ? trade.maxValueATR : name == "CCI" ? trade.maxValueCCI : name == "ADX" ? trade.maxValueADX : name == "MACD" ? trade.maxValueMACD : trade.maxValueSantiment;
                int w = pictureBox2.Width;
                int h = pictureBox2.Height;
                // Index 0 is "none"; an empty or inverted range would break the scaling in Y.
                if (comboBox2.SelectedIndex < 1 || max <= min)
                    return;
                List<BinanceKline> klines = trade.Klines_;
                List<PointF> points = new List<PointF>();
                // Uses only non-null candles lying strictly inside the window.
                for (int i = 0; i < klines.Count; i++)
                    if (klines[i] != null && klines[i].CloseTime < trade.endTime && klines[i].OpenTime > trade.startTime)
                    {
                        BinanceKline k = klines[i];
                        float x = X(k.OpenTime, trade, w);
                        // Bar width is the candle width minus a 1 px gap, and never less than 1
                        // px.
                        float bar = Math.Max(1, X(k.CloseTime, trade, w) - x - 1);
                        if (name == "Santiment")
                        {
                            // Santiment draws two bars per candle: buy from its value to the zero
                            // line, and sell from the zero line to its value.
                            float zero = Y(0, min, max, h);
                            e.Graphics.FillRectangle(Brushes.SeaGreen, x, Y(k.SantimentBuy, min, max, h), bar, zero - Y(k.SantimentBuy, min, max, h));
                            e.Graphics.FillRectangle(Brushes.IndianRed, x, zero, bar, Y(k.SantimentSell, min, max, h) - zero);
                        }
                        else
                            points.Add(new PointF(x, Y(name == "RSI" ? k.RSI : name == "ATR" ? k.ATR : name == "CCI" ? k.CCI : name == "ADX" ? k.ADX : k.outMACD, min, max, h)));
                    }
                if (points.Count > 1)
                    e.Graphics.DrawLines(Pens.Silver, points.ToArray());
                if (name == "Santiment")
                    return;
                // Indicator levels are drawn with line widths 1 to 4 by index and without numbers,
                // on the indicator's own scale.
                List<PatternPoint>[] levels = { trade.ATRRSIYellow, trade.ATRRSIRed, trade.ATRRSIBlue, trade.ATRRSIPink };
                Color[] colors = { glob.chart_settings.h1_line_color, glob.chart_settings.h2_line_color, glob.chart_settings.h3_line_color, glob.chart_settings.h4_line_color };
                for (int l = 0; l < levels.Length; l++)
                    DrawLevel(e.Graphics, trade, levels[l], colors[l], l + 1, true, false, 8, min, max, w, h);
            }
            catch { }
        }
        #endregion
        #region перемещение и масштаб графика
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragX = e.X;
                dragStart = glob.selTrade.startTime;
                dragEnd = glob.selTrade.endTime;
            }
            else//цена под мышью для ордера
            {
                Trade trade = glob.selTrade;
                double max = (double)trade.maxValue;
                // Inverts Y. For example, height 470, min 100, max 200 and a click at y=235 give
                // 200 - 225*100/450 = 150.
                menuPrice = max - (e.Y - 10) * (max - (double)trade.minValue) / (pictureBox1.Height - 20);
            }
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragX < 0)
                return;
            // Dragging moves the window against the mouse. For example, dragging 104 px left on a
            // 1040 px chart over a 10 h window moves it 1 h later.
            TimeSpan shift = TimeSpan.FromSeconds((dragEnd - dragStart).TotalSeconds * (dragX - e.X) / pictureBox1.Width);
            glob.selTrade.startTime = dragStart + shift;
            glob.selTrade.endTime = dragEnd + shift;
        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            dragX = -1;
        }

        /// <summary>
        /// Zooms with endTime fixed: wheel up shrinks the span to 80%, and wheel down grows it by
        /// 25%. For example, 10 h becomes 8 h or 12.5 h.
        /// </summary>
        private void pictureBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            Trade trade = glob.selTrade;
            double span = (trade.endTime - trade.startTime).TotalSeconds * (e.Delta > 0 ? 0.8 : 1.25);
            trade.startTime = trade.endTime.AddSeconds(-span);
        }

        private void pictureBox1_MouseEnter(object sender, EventArgs e)
        {
            // Wheel events go to the focused control, so the chart takes focus on hover.
            pictureBox1.Focus();
        }
        #endregion
        #region ордера и журнал
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // The stop-loss item only makes sense with an open position, and
            // toolStripMenuItem3_Click relies on this to read ActivePosition.
            toolStripMenuItem3.Visible = glob.selTrade.ActivePosition != null;
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            PlaceOrder(OrderSide.Buy, false);
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            PlaceOrder(OrderSide.Sell, false);
        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            // The stop-loss side is opposite to the position: Long is closed by Sell, and any
            // other side by Buy.
            PlaceOrder(glob.selTrade.ActivePosition.Side == "Long" ? OrderSide.Sell : OrderSide.Buy, true);
        }

        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV|*.csv";
                // Cancelling the dialog keeps the previous journal path.
                if (dialog.ShowDialog() == DialogResult.OK)
                    glob.pathSavePoint = dialog.FileName;
            }
        }

        /// <summary>
        /// The dialog opens at the last right-clicked price, and the order runs only if the dialog
        /// returns OK.
        /// </summary>
        private void PlaceOrder(OrderSide side, bool stoploss)
        {
            using (PostOrder post = new PostOrder(glob, func, menuPrice, side, stoploss))
                if (post.ShowDialog(this) == DialogResult.OK)
                    ExecuteOrder(post.order, stoploss);
        }

        //ордер с графика: биржа не подключена, ордер исполняется по своей цене
        private void ExecuteOrder(BinanceOrder order, bool stoploss)
        {
            if (order.OriginalQuantity == 0)//биржа не исполняет ордер нулевого объёма
                return;
            Trade trade = glob.selTrade;
            // A fresh ID is assigned before use; the opening order's ID also becomes the journal
            // item's id.
            order.OrderId = func.GetUniqueID_();
            TradingPosition position = trade.ActivePosition;
            // A stop-loss order only replaces the position's StopLoss; it is neither filled nor
            // journaled here, and tick journals it when CheckStopLoss fires.
            if (stoploss)
            {
                position.StopLoss = order;
                return;
            }
            // With no active position, a new one is opened and given a journal item. The item
            // holds the pattern context, the indicator values at the order time and the forecast
            // and leg percentages.
            if (position == null)//открываем позицию
            {
                position = new TradingPosition(order, trade.Fee);
                JournalItem item = trade.GetPoint(order.Time, func.GetLastPattern(trade.Yellow), func.GetLastPattern(trade.Red), func.GetLastPattern(trade.Blue));
                item.id = order.OrderId;
                item.Side = position.Side;
                item.dateEnter = position.Date;
                item.moonDay = func.MoonDay(position.Date);
                int k = trade.indexKlinesFromDate(trade.Klines_, order.Time);
                // When no candle matches the order time (index below 0), the last candle's values
                // are used.
                BinanceKline kline = k < 0 ? trade.lastKline : trade.Klines_[k];
                item.RSIValue = kline.RSI;
                item.ATRValue = kline.ATR;
                item.BlueForecast_percent = ForecastPercent(trade, trade.Blue, order.Time);
                item.BlueLegWay_percent = LegWayPercent(trade, trade.Blue, trade.Red, order.Price);
                item.RedForecast_percent = ForecastPercent(trade, trade.Red, order.Time);
                item.RedLegWay_percent = LegWayPercent(trade, trade.Red, trade.Yellow, order.Price);
                item.YellowForecast_percent = ForecastPercent(trade, trade.Yellow, order.Time);
                // RSI and ATR fields take the same value because both come from the shared ATRRSI
                // levels.
                item.RSIRedForecast_percent = item.ATRRedForecast_percent = ForecastPercent(trade, trade.ATRRSIRed, order.Time);
                item.RSIRedLegWay_percent = trade.RSI ? LegWayPercent(trade, trade.ATRRSIRed, trade.ATRRSIYellow, (decimal)kline.RSI) : 0;//уровни индикатора - в его значениях
                item.ATRRedLegWay_percent = trade.ATR ? LegWayPercent(trade, trade.ATRRSIRed, trade.ATRRSIYellow, (decimal)kline.ATR) : 0;
                item.RSIYellowForecast_percent = item.ATRYellowForecast_percent = ForecastPercent(trade, trade.ATRRSIYellow, order.Time);
                position.journal.items.Add(item);
                if (trade.positions == null)
                    trade.positions = new List<TradingPosition>();
                trade.positions.Add(position);
            }
            // Every order other than a stop-loss, whether it opens a position or not, is filled
            // into the position and journaled.
            position.Fill(order);
            WriteJournal(position, order);
        }

        //как часто по истории уровня за первой цифрой паттерна на время ордера шла вторая, %
        private int ForecastPercent(Trade trade, List<PatternPoint> level, DateTime time)
        {
            // Finds the level point at the order time; with none found the result is 0.
            int i = trade.indexPatternPointFromDate(level, time);
            if (i < 0)
                return 0;
            // Returns the percentage (Item4) of the variant whose first item equals the next
            // point's pattern number, or 0 when no variant matches.
            foreach (Tuple<int, int, int, double> variant in func.GetVarinats(level, 2, level[i].num_pattern.ToString()))
                if (variant.Item1 == level[i + 1].num_pattern)
                    return (int)variant.Item4;
            return 0;
        }

        //путь цены (или значения индикатора) от последней точки уровня в процентах от средней ноги уровня
        private int LegWayPercent(Trade trade, List<PatternPoint> level, List<PatternPoint> small, decimal price)
        {
            // Averages the Lenght of all legs found for the level's last pattern; with no legs the
            // result is 0.
            List<LegsUnion> legs = func.GetAllFood(trade.Klines_, func.GetLastPattern(level), level, small, false, false);
            double lenght = legs.Count > 0 ? legs.Average(l => l.Lenght) : 0;
            // Percentage move from the level's last value, scaled by the average leg. For example,
            // a price of 105 against 100 is a 5% move, and with an average leg of 10 it gives
            // 5*100/10 = 50.
            return lenght == 0 ? 0 : (int)((100 * (double)price / (double)level[level.Count - 1].Value - 100) * 100 / lenght);
        }

        /// <summary>
        /// Writes nothing when no journal path is set. The header is written only when the file
        /// does not exist yet.
        /// </summary>
        private void WriteJournal(TradingPosition position, BinanceOrder order)
        {
            if (string.IsNullOrEmpty(glob.pathSavePoint))
                return;
            if (!File.Exists(glob.pathSavePoint))
                File.AppendAllText(glob.pathSavePoint, new Journal().Header() + Environment.NewLine);
            // The line is looked up by the position's first order ID, which matches the journal
            // item id set when the position was opened.
            File.AppendAllText(glob.pathSavePoint, position.journal.GetItem(position.orders[0].OrderId).ToString(position, order) + Environment.NewLine);
        }
        #endregion
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only raises the flag; the tick thread ends on its next loop check.
            closing = true;
        }

        #region элементы формы
        private ListBox listBox1;
        private ComboBox comboBox1;
        private ComboBox comboBox2;
        private ComboBox comboBox3;
        private ComboBox comboBox4;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private Button button1;
        private CheckedListBox checkedListBox1;
        private CheckBox checkBox1;
        private DateTimePicker dateTimePicker1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem4;
        /// <summary>
        /// The WinForms timer ticks on the UI thread, unlike the background price thread.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private IContainer components = null;

        /// <summary>
        /// components owns the context menu and the timer, so disposing it also stops the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control at a fixed position and wires the handlers. numericUpDown1 shares
        /// its handler with the indicator combo, and dateTimePicker1 with the trainer checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            listBox1 = new ListBox();
            comboBox1 = new ComboBox();
            comboBox2 = new ComboBox();
            comboBox3 = new ComboBox();
            comboBox4 = new ComboBox();
            numericUpDown1 = new NumericUpDown();
            numericUpDown2 = new NumericUpDown();
            button1 = new Button();
            checkedListBox1 = new CheckedListBox();
            checkBox1 = new CheckBox();
            dateTimePicker1 = new DateTimePicker();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            label6 = new Label();
            pictureBox1 = new PictureBox();
            pictureBox2 = new PictureBox();
            dataGridView1 = new DataGridView();
            dataGridView2 = new DataGridView();
            contextMenuStrip1 = new ContextMenuStrip(components);
            toolStripMenuItem1 = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripMenuItem();
            timer1 = new System.Windows.Forms.Timer(components);
            SuspendLayout();
            //активы
            label1.Location = new Point(10, 8);
            label1.Size = new Size(210, 20);
            label1.Text = "Markets";
            listBox1.BackColor = Color.Black;
            listBox1.ForeColor = Color.Silver;
            listBox1.DrawMode = DrawMode.OwnerDrawFixed;
            listBox1.Location = new Point(10, 30);
            listBox1.Size = new Size(210, 200);
            listBox1.DrawItem += listBox1_DrawItem;
            listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;
            //таймфрейм
            label2.Location = new Point(10, 240);
            label2.Size = new Size(90, 20);
            label2.Text = "Timeframe";
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.Items.AddRange(new object[] { "5m", "15m", "30m", "1h", "4h", "1d" });
            comboBox1.Location = new Point(110, 238);
            comboBox1.Size = new Size(110, 25);
            comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
            //индикатор
            label3.Location = new Point(10, 272);
            label3.Size = new Size(90, 20);
            label3.Text = "Indicator";
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.Items.AddRange(new object[] { "none", "RSI", "ATR", "CCI", "ADX", "MACD", "Santiment" });
            comboBox2.Location = new Point(110, 270);
            comboBox2.Size = new Size(110, 25);
            comboBox2.SelectedIndexChanged += comboBox2_SelectedIndexChanged;
            label4.Location = new Point(10, 304);
            label4.Size = new Size(90, 20);
            label4.Text = "Period";
            numericUpDown1.Location = new Point(110, 302);
            numericUpDown1.Minimum = 1;
            numericUpDown1.Value = 14;
            numericUpDown1.Size = new Size(110, 25);
            numericUpDown1.ValueChanged += comboBox2_SelectedIndexChanged;
            //скользящие средние
            label5.Location = new Point(10, 340);
            label5.Size = new Size(210, 20);
            label5.Text = "Moving averages";
            comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox3.Items.AddRange(new object[] { "SMA", "EMA", "DEMA", "TEMA", "WMA", "Moon" });
            comboBox3.SelectedIndex = 0;
            comboBox3.Location = new Point(10, 362);
            comboBox3.Size = new Size(80, 25);
            numericUpDown2.Location = new Point(95, 362);
            numericUpDown2.Minimum = 2;
            numericUpDown2.Value = 20;
            numericUpDown2.Size = new Size(50, 25);
            button1.FlatStyle = FlatStyle.Flat;
            button1.Location = new Point(150, 360);
            button1.Size = new Size(70, 27);
            button1.Text = "Add";
            button1.Click += button1_Click;
            checkedListBox1.BackColor = Color.Black;
            checkedListBox1.CheckOnClick = true;
            checkedListBox1.ForeColor = Color.Silver;
            checkedListBox1.Location = new Point(10, 392);
            checkedListBox1.Size = new Size(210, 100);
            checkedListBox1.ItemCheck += checkedListBox1_ItemCheck;
            //тренажер
            checkBox1.AutoSize = true;
            checkBox1.Location = new Point(10, 502);
            checkBox1.Size = new Size(80, 24);
            checkBox1.Text = "Trainer";
            checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            dateTimePicker1.Format = DateTimePickerFormat.Custom;
            dateTimePicker1.CustomFormat = "dd.MM.yyyy HH:mm";
            dateTimePicker1.Location = new Point(100, 502);
            dateTimePicker1.Size = new Size(120, 25);
            dateTimePicker1.ValueChanged += checkBox1_CheckedChanged;
            //язык
            label6.Location = new Point(10, 540);
            label6.Size = new Size(210, 20);
            label6.Text = "Language";
            comboBox4.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox4.Location = new Point(10, 562);
            comboBox4.Size = new Size(210, 25);
            comboBox4.SelectedIndexChanged += comboBox4_SelectedIndexChanged;
            //график
            pictureBox1.BackColor = Color.FromArgb(20, 20, 20);
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.ContextMenuStrip = contextMenuStrip1;
            pictureBox1.Location = new Point(230, 8);
            pictureBox1.Size = new Size(1040, 470);
            pictureBox1.Paint += pictureBox1_Paint;
            pictureBox1.MouseDown += pictureBox1_MouseDown;
            pictureBox1.MouseMove += pictureBox1_MouseMove;
            pictureBox1.MouseUp += pictureBox1_MouseUp;
            pictureBox1.MouseWheel += pictureBox1_MouseWheel;
            pictureBox1.MouseEnter += pictureBox1_MouseEnter;
            //индикатор
            pictureBox2.BackColor = Color.FromArgb(20, 20, 20);
            pictureBox2.BorderStyle = BorderStyle.FixedSingle;
            pictureBox2.Location = new Point(230, 482);
            pictureBox2.Size = new Size(1040, 130);
            pictureBox2.Paint += pictureBox2_Paint;
            //меню ордеров
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { toolStripMenuItem1, toolStripMenuItem2, toolStripMenuItem3, toolStripMenuItem4 });
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            toolStripMenuItem1.Text = "Buy";
            toolStripMenuItem1.Click += toolStripMenuItem1_Click;
            toolStripMenuItem2.Text = "Sell";
            toolStripMenuItem2.Click += toolStripMenuItem2_Click;
            toolStripMenuItem3.Text = "Stop-loss";
            toolStripMenuItem3.Click += toolStripMenuItem3_Click;
            toolStripMenuItem4.Text = "Journal file...";
            toolStripMenuItem4.Click += toolStripMenuItem4_Click;
            //прогноз
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.BackgroundColor = Color.Black;
            dataGridView1.DefaultCellStyle.BackColor = Color.Black;
            dataGridView1.Location = new Point(230, 618);
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Size = new Size(640, 230);
            dataGridView1.CellFormatting += dataGridView1_CellFormatting;
            //ноги
            dataGridView2.AllowUserToAddRows = false;
            dataGridView2.BackgroundColor = Color.Black;
            dataGridView2.DefaultCellStyle.BackColor = Color.Black;
            dataGridView2.DefaultCellStyle.ForeColor = Color.Silver;
            dataGridView2.Columns.Add("num_legs", "num_legs");
            dataGridView2.Columns.Add("num_cases", "num_cases");
            dataGridView2.Columns.Add("percent", "percent");
            dataGridView2.Columns.Add("Lenght", "Lenght");
            dataGridView2.Columns.Add("Duration", "Duration");
            dataGridView2.Location = new Point(880, 618);
            dataGridView2.ReadOnly = true;
            dataGridView2.RowHeadersVisible = false;
            dataGridView2.Size = new Size(390, 230);
            //таймер
            timer1.Enabled = true;
            timer1.Interval = 500;
            timer1.Tick += timer1_Tick;
            //форма
            BackColor = Color.Black;
            ClientSize = new Size(1280, 856);
            Controls.Add(label1);
            Controls.Add(listBox1);
            Controls.Add(label2);
            Controls.Add(comboBox1);
            Controls.Add(label3);
            Controls.Add(comboBox2);
            Controls.Add(label4);
            Controls.Add(numericUpDown1);
            Controls.Add(label5);
            Controls.Add(comboBox3);
            Controls.Add(numericUpDown2);
            Controls.Add(button1);
            Controls.Add(checkedListBox1);
            Controls.Add(checkBox1);
            Controls.Add(dateTimePicker1);
            Controls.Add(label6);
            Controls.Add(comboBox4);
            Controls.Add(pictureBox1);
            Controls.Add(pictureBox2);
            Controls.Add(dataGridView1);
            Controls.Add(dataGridView2);
            Font = new Font("Segoe UI Light", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
            ForeColor = Color.Silver;
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EasyForecast";
            Load += Form1_Load;
            FormClosing += Form1_FormClosing;
            ResumeLayout(false);
        }
        #endregion
    }
}

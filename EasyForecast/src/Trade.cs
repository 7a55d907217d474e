/*
 * Keeps the candle history, live price, indicator values and layered pattern points for one market
 * symbol, and turns them into chart and journal data. GetKlines is the refresh step: it patches
 * the newest candle with lastPrice, pulls missing candles through func.client into the
 * per-timeframe list held in Candles, and runs FillATRRSIMACD to write ATR, RSI, CCI, ADX, MACD
 * and buy/sell volume values onto each candle. It then rebuilds the Yellow, Red, Blue and Pink
 * pattern levels and their ATRRSI counterparts. The startTime/endTime window shared by these
 * members decides what GetKlinesForChart returns and what the min/max properties scan. GetPoint
 * and the index helpers read the pattern lists, so they depend on an earlier GetKlines run that
 * rebuilt them.
 */
using System;
using EFClasses;
using System.Collections.Generic;
using Binance.Net;
using Binance.Net.Objects;

namespace EasyForecast
{
    /// <summary>
    /// Serialized as a whole. Members marked NonSerialized (func, lastPrice, the loading flags,
    /// delta and the pattern lists) come back as defaults after deserialization. So func must be
    /// assigned again before GetKlines does anything, and the pattern lists stay null until a
    /// refresh rebuilds them.
    /// </summary>
    [Serializable]
    public  class Trade
    { 
        public bool isFavorite=false;
        /// <summary>
        /// Passed to func.client.GetKlines on every candle request and turned into text for
        /// JournalItem.Symbol.
        /// </summary>
        public MarketTrade Symbol;
        /// <summary>
        /// Live price for the newest candle. GetKlines writes it into that candle's Close, High and
        /// Low, and FillATRRSIMACD uses it as the last close outside trainer mode. Zero means
        /// unknown, in which case GetKlines takes the newest candle's Open.
        /// </summary>
        [NonSerialized]
        public decimal lastPrice;
        /// <summary>
        /// Searched by ActivePosition; the constructor does not create it, so it may stay null.
        /// </summary>
        public List<TradingPosition> positions;
        /// <summary>
        /// Source of server time, the candle client and the pattern builders; GetKlines does
        /// nothing while it is null.
        /// </summary>
        [NonSerialized]
        public Functionality func;
        /// <summary>
        /// Each indicator flag here selects which per-candle values GetKlines feeds into the ATRRSI
        /// pattern chain. When several flags are set, their values are interleaved in one list.
        /// </summary>
        public bool RSI = false;
        /// <summary>
        /// Single period shared by ATR, RSI, CCI and ADX; FillATRRSIMACD raises values below 1 to
        /// 1.
        /// </summary>
        public int RSIperiod = 0;
        public bool MACD = false;
        /// <summary>
        /// If any of the three MACD periods is zero, FillATRRSIMACD replaces all three with its
        /// defaults.
        /// </summary>
        public int MACDFastPeriod = 0;
        public int MACDSlowPeriod = 0;
        public int MACDSignalPeriod = 0;
        public bool ATR = false;
        public bool CCI = false;
        public bool ADX = false;
        public bool OurATR = false;
        /// <summary>
        /// Turns on loading of 5-minute candles and the per-candle buy/sell volume sums in
        /// FillATRRSIMACD.
        /// </summary>
        public bool Santiment = false;

        /// <summary>
        /// 5-minute candles merged by FillSantiment. It stays null until FillATRRSIMACD first needs
        /// it.
        /// </summary>
        public List<BinanceKline> fiveMinKlinesForSantiment;

        /// <summary>
        /// When set, Klines_ hides candles after FromDate, GetKlines fetches nothing, and the
        /// newest close is not replaced by lastPrice.
        /// </summary>
        public bool TrainerMode = false;
        public DateTime FromDate;
        public DateTime defaultDateGo;
        /// <summary>
        /// GetKlines reads its h1..h4 and ATRH flags without a null check whenever it rebuilds
        /// patterns, so it must be set by then.
        /// </summary>
        public SettingsChart chart_settings = null;
        public List<Agent> agents;
        /// <summary>
        /// Raised for the length of a GetKlines call and cleared at its end.
        /// </summary>
        [NonSerialized]
        public bool isLoadKlines = false;
        /// <summary>
        /// Marks that the candle list changed during GetKlines, which is what triggers indicator
        /// and pattern recomputation. It is reset at the end of every call that gets past the func
        /// checks.
        /// </summary>
        [NonSerialized]
        public bool isLoadedKline = false;
        public int lastCandles = 0;
        public SimulatorLab lab;
        public int periodLevels;
        public List<Level> levels;
        /// <summary>
        /// Interval text such as "1h", "15m" or "1d". It is the key into Candles, the interval sent
        /// to the client and the source of minTF. Klines_ and AllKlines_ reset a null or empty
        /// value to "1h".
        /// </summary>
        public String TimeFrame;
        /// <summary>
        /// Visible chart window. GetKlines slides it forward as new candles are appended, and
        /// GetKlinesForChart recenters it when it drifts near or past the newest candle. The
        /// min/max properties only look at candles lying strictly inside it.
        /// </summary>
        public DateTime startTime;
        public DateTime endTime;
        /// <summary>
        /// Newest element of Klines_, with the trainer cut applied, or null when that list is
        /// empty.
        /// </summary>
        public BinanceKline lastKline
        {
            get
            {
                try
                {
                    if (Klines_.Count > 0)
                        return Klines_[Klines_.Count - 1];
                    else
                        return null;
                }
                catch
                {
                    if (Klines_.Count > 0)
                        return Klines_[Klines_.Count - 1];
                    else
                        return null;
                }
            }
        }
        /// <summary>
        /// One candle list per timeframe text, created on first access by Klines_ or AllKlines_.
        /// Lists are kept in ascending time order and may begin with a null entry marking that no
        /// earlier history exists.
        /// </summary>
        public Dictionary<String,List<BinanceKline>> Candles= new Dictionary<string,  List<BinanceKline>>();
        public decimal BalanceBase;
        public decimal Fee;
        /// <summary>
        /// Returns the last open position in list order, so when several are open the latest one
        /// wins. Returns null when none are open or positions is null.
        /// </summary>
        public TradingPosition ActivePosition
        {
            get
            {
                TradingPosition ret = null;
                if (positions != null)
                    for (int i = 0; i < positions.Count; i++)
                        if (positions[i].Open)
                            ret = positions[i];
                return ret;
            }
        }

        public DefaultPostOrder defaultPostOrder_Sell;
        public DefaultPostOrder defaultPostOrder_Buy;


        //for Chart
        [NonSerialized]
        public TimeSpan delta;
        /// <summary>
        /// Chart pattern levels rebuilt by GetKlines: Yellow comes from the candles, and Red, Blue
        /// and Pink are each built from the level before it.
        /// </summary>
        [NonSerialized]
        public List<PatternPoint> Yellow;
        [NonSerialized]
        public List<PatternPoint> Red;
        [NonSerialized]
        public List<PatternPoint> Blue;
        [NonSerialized]
        public List<PatternPoint> Pink;

        /// <summary>
        /// The same four-level chain, but started from the indicator values selected by the
        /// OurATR/ATR/RSI/MACD/CCI/ADX flags.
        /// </summary>
        [NonSerialized]
        public List<PatternPoint> ATRRSIYellow;
        [NonSerialized]
        public List<PatternPoint> ATRRSIRed;
        [NonSerialized]
        public List<PatternPoint> ATRRSIBlue;
        [NonSerialized]
        public List<PatternPoint> ATRRSIPink;

        /// <summary>
        /// Only the symbol, func, chart settings and a "1h" timeframe are set here. positions,
        /// agents, levels and the chart window stay at their defaults until other code fills them.
        /// </summary>
        public Trade(MarketTrade symbol, Functionality func, SettingsChart chartsetting)
        {
            this.Symbol = symbol;
            lastPrice = 0;
            this.func = func;
            TimeFrame = "1h";
            chart_settings = chartsetting;
        }
        /// <summary>
        /// Converts TimeFrame to minutes from its final letter: "15m" gives 15, "4h" gives 240 and
        /// "1d" gives 1440. Any other final letter, including upper-case ones, falls back to 5, and
        /// a non-numeric prefix makes int.Parse throw.
        /// </summary>
        public int minTF
        {
            get
            {
                int ret = 5;

                string type = TimeFrame[TimeFrame.Length - 1].ToString();
                // Replace removes every copy of the suffix letter and leaves the number, so "4h"
                // becomes "4".
                int value = int.Parse(TimeFrame.Replace(type, ""));
                if (type=="m")
                    ret = value;
                if (type == "h")
                    ret = value*60;
                if (type == "d")
                    ret = value * 1440;
                return ret;
            }
        }

        /// <summary>
        /// Returns the candles to draw for the startTime..endTime window. It may move the window
        /// itself and skips the leading null. When RSI is off, it merges candles in threes until at
        /// most 800 remain.
        /// </summary>
        public List<BinanceKline> GetKlinesForChart()
        {
            List<BinanceKline> ret = new List<BinanceKline>();


            List<BinanceKline> Klines = Klines_;

            int startIndex = -1;
            int endIndex = -1;
            if (Klines.Count > 0)
            {
                // When the window starts less than three candles before the newest one (or after
                // it), it is recentered to span ten candles either side of the newest. With 1h
                // candles and the newest at 12:00, the window becomes 02:00 to 22:00.
                if (startTime > lastKline.Time.AddMinutes(-delta.TotalMinutes * 3))
                {
                    startTime = lastKline.Time.AddMinutes(-delta.TotalMinutes * 10);
                    endTime = lastKline.Time.AddMinutes(delta.TotalMinutes * 10);
                }
                // Scanning from the end, endIndex is the newest candle that closes before endTime.
                for (int i = (Klines.Count - 1); i >= 0; i--)
                    if (Klines[i] != null)
                        if (Klines[i].CloseTime < endTime)
                        {
                            endIndex = i;
                            break;
                        }

                // startIndex is the newest candle that opens before startTime, so the result
                // begins one candle ahead of the window. If no candle does, drawing starts at
                // index 0, or at 1 when index 0 holds the leading null.
                for (int i = (Klines.Count - 1); i >= 0; i--)
                    if (Klines[i] != null)
                        if (Klines[i].OpenTime < startTime)
                        {
                            startIndex = i;
                            break;
                        }
                if (startIndex == -1)
                {
                    if (Klines[0] == null)
                        startIndex = 1;
                    else
                        startIndex = 0;
                }
                // Fewer than five candles in range widens the window by one candle to the left.
                // This only affects the next call, because the indexes here are already fixed.
                if ((endIndex - startIndex < 5) && startTime != DateTime.MinValue)
                { 
                    startTime = startTime.AddMinutes(-delta.TotalMinutes);
                }

                // If no candle closes before endTime, endIndex stays -1 and the result is empty.
                if (startIndex > -1 && endIndex > -1)
                    for (int i = startIndex; i <= endIndex; i++)
                    { 
                        ret.Add(Klines[i]);
                    }

                // Thinning loop. Candles are copied first so merging never alters the stored ones,
                // and null entries are dropped from the copy.
                if(!RSI)
                    while (ret.Count > 800)
                    {
                        List<BinanceKline> newKlines = new List<BinanceKline>();
                        for (int j = 0; j < ret.Count; j++)
                        {
                            if (ret[j] != null)
                            {
                                BinanceKline b = new BinanceKline();
                                b.Close = ret[j].Close;
                                b.CloseTime = ret[j].CloseTime;
                                b.High = ret[j].High;
                                b.Low = ret[j].Low;
                                b.Open = ret[j].Open;
                                b.OpenTime = ret[j].OpenTime;
                                newKlines.Add(b);
                            }
                        }
                        // Skips a leading remainder so the rest splits into whole triples. For 802
                        // candles, startBothTick becomes 1, because 801 / 3 is whole while 802 / 3
                        // is not; the skipped oldest candles stay unmerged.
                        int startBothTick = 0;
                        while (((newKlines.Count - startBothTick) / 3d) != ((newKlines.Count - startBothTick) / 3))
                        {
                            startBothTick++;
                        }
                        // Each triple collapses into its middle candle, which takes the triple's
                        // highest High, lowest Low, first Open and last Close. The outer two are
                        // nulled and removed below. 802 candles become 1 + 267 = 268, while 2500
                        // become 834 and then 278 on a second pass.
                        for (int i = startBothTick; i < newKlines.Count; i += 3)
                        {
                            decimal high = decimal.MinValue;
                            decimal low = decimal.MaxValue;
                            for (int j = 0; j < 3; j++)
                            {
                                if (high < newKlines[i + j].High)
                                    high = newKlines[i + j].High;
                                if (low > newKlines[i + j].Low)
                                    low = newKlines[i + j].Low;
                            }
                            newKlines[i + 1].High = high;
                            newKlines[i + 1].Low = low;
                            newKlines[i + 1].Open = newKlines[i].Open;
                            newKlines[i + 1].Close = newKlines[i + 2].Close;
                            newKlines[i + 1].OpenTime = ret[i].OpenTime;
                            newKlines[i + 1].CloseTime = ret[i + 2].CloseTime;
                            newKlines[i] = null;
                            newKlines[i + 2] = null;
                        }
                        // The index steps back after each removal so the element shifted into that
                        // slot is checked too.
                        for (int i = 0; i < newKlines.Count; i++)
                            if (newKlines[i] == null)
                            {
                                newKlines.RemoveAt(i);
                                i--;
                            }
                        ret = newKlines;
                    }

            }
            return ret;
        }

        /// <summary>
        /// Refreshes candles, indicators and patterns. Outside trainer mode it updates the newest
        /// candle, fetches newer and older candles as needed and moves the window. If anything
        /// changed, it recomputes indicators and rebuilds every pattern list. Nothing happens while
        /// func is null or func.d_time_ms is -1.
        /// </summary>
        public void GetKlines()
        {
            if(func!=null)
                if (func.d_time_ms != -1)
                {
                    var Klines = Klines_;
                    
                    isLoadKlines = true;
                    if (!TrainerMode)
                    {
                        // One candle length in minutes, taken from minTF; every window offset
                        // below is a multiple of it.
                        this.delta = new TimeSpan(0, 0, minTF, 0);

                        if (Klines.Count > 0)
                        {
                            if (lastPrice == 0)
                                lastPrice = lastKline.Open;
                            // The newest candle is treated as still open: its Close follows
                            // lastPrice, and its High/Low widen to include it. Only the widening
                            // counts as a change.
                            Klines[Klines.Count - 1].Close = lastPrice;
                            if (lastPrice > Klines[Klines.Count - 1].High)
                            {
                                Klines[Klines.Count - 1].High = lastPrice;
                                isLoadedKline = true;
                            }
                            if (lastPrice < Klines[Klines.Count - 1].Low)
                            {
                                Klines[Klines.Count - 1].Low = lastPrice;
                                isLoadedKline = true;
                            }
                            // Adding delta to both sides cancels out, so the fetch runs once
                            // server time reaches the newest candle's CloseTime. The request spans
                            // from ten candles before that close to ten after server time, so
                            // overlapping candles get refreshed too.
                            if ((func.DateTimeServer - Klines[Klines.Count - 1].CloseTime + delta) >= delta)
                            {
                                var server_klines = func.client.GetKlines(Symbol, TimeFrame, Klines[Klines.Count - 1].CloseTime.AddMinutes(-delta.TotalMinutes * 10), func.DateTimeServer.AddMinutes(delta.TotalMinutes * 10));
                                
                                for (int i = 0; i < server_klines.Length; i++)
                                {
                                    bool Update = false;
                                    // Candles are matched by CloseTime: a match replaces the
                                    // stored candle, and anything unmatched is appended.
                                    for (int j = 0; j < Klines.Count; j++)
                                        if (Klines[j] != null)
                                            if (Klines[j].CloseTime == server_klines[i].CloseTime)
                                            {
                                                Klines[j] = server_klines[i];
                                                Update = true;
                                            }
                                    if (!Update)
                                    {
                                        Klines.Add(server_klines[i]);
                                        // Each appended candle moves the window forward by one
                                        // candle, as long as the previous newest candle closed
                                        // before endTime.
                                        if (Klines.Count > 1)
                                            if (Klines[Klines.Count - 2].CloseTime < endTime)
                                            {
                                                startTime = startTime.AddSeconds(delta.TotalSeconds);
                                                endTime = endTime.AddSeconds(delta.TotalSeconds);
                                            }
                                    }
                                }
                                isLoadedKline = true;
                            }

                            // Drops any candle older than its predecessor to restore ascending
                            // order after appends. The index steps back so the new neighbour is
                            // compared again.
                            for (int i = 0; i < Klines.Count - 1; i++)
                                if (Klines[i] != null)
                                    if (Klines[i].Time > Klines[i + 1].Time)
                                    {
                                        Klines.RemoveAt(i + 1);
                                        i--;
                                    }
                            // Reads the second-to-last entry, so it needs at least two entries.
                            if (Klines[Klines.Count - 1].Time < Klines[Klines.Count - 2].Time)
                                Klines.RemoveAt(Klines.Count - 1);
                            // Backfill runs when the window reaches more than one candle before
                            // the oldest stored candle. A null at index 0 blocks it, which is how
                            // the start of history is remembered.
                            if (Klines[0] != null)
                                if (Klines[0].OpenTime - delta > startTime)
                                {
                                    var klines = func.client.GetKlines(Symbol, TimeFrame, Klines[0].OpenTime.AddMinutes(-delta.TotalMinutes * 10), Klines[0].OpenTime.AddMinutes(delta.TotalMinutes * 10));
                                    bool newKline = false;
                                    if (klines != null)
                                    {
                                        // Walks the fetched candles from newest to oldest, so
                                        // inserting each unmatched one at index 0 keeps the list
                                        // ascending.
                                        for (int i = klines.Length - 1; i >= 0; i--)
                                        {
                                            bool Update = false;
                                            for (int j = 0; j < Klines.Count; j++)
                                                if (Klines[j] != null)
                                                    if (Klines[j].CloseTime == klines[i].CloseTime)
                                                    {
                                                        Klines[j] = klines[i];
                                                        Update = true;
                                                    }
                                            if (!Update)
                                            {
                                                Klines.Insert(0, klines[i]);
                                                newKline = true;
                                            }
                                        }
                                    }
                                    // If nothing earlier came back, a null is put at index 0 so
                                    // later calls stop asking for older history. The chart,
                                    // indicator and time-range code all step past it.
                                    if (!newKline)
                                        Klines.Insert(0, null);
                                    isLoadedKline = true;
                                }
                        }
                        else
                        {
                            // First load: fetches from 50 candles before to 10 after server time.
                            // It then shifts the window right by a third of that 60-candle span,
                            // leaving it from 30 candles before to 30 after server time.
                            endTime = func.DateTimeServer.AddMinutes(delta.TotalMinutes * 10);
                            startTime = func.DateTimeServer.AddMinutes(-delta.TotalMinutes * 50);
                            var kliness = func.client.GetKlines(Symbol, TimeFrame, startTime, endTime);
                            for (int i = 0; i < kliness.Length; i++)
                                Klines.Add(kliness[i]);
                            var A = (endTime - startTime).TotalSeconds;
                            startTime = startTime.AddSeconds(A / 3);
                            endTime = endTime.AddSeconds(A / 3);
                            isLoadedKline = true;
                        }
                    }
                    // In trainer mode none of the branches above run, so recomputation happens
                    // only if isLoadedKline was already set before the call.
                    if (isLoadedKline)
                    {
                        List<PatternPoint> forPatterns = new List<PatternPoint>();
                        // Writes indicator values onto the candles before they are read below.
                        Klines = FillATRRSIMACD(Klines);
                        if ((ATR || RSI || OurATR || MACD ||CCI || ADX) || Santiment)
                        {
                            // Each candle adds one point per set flag, in the order OurATR, ATR,
                            // RSI, MACD, CCI, ADX. Every point carries the candle's time, colour
                            // and index.
                            for (int i = 0; i < Klines.Count; i++)
                                if (Klines[i] != null)
                                {
                                    if(OurATR)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].OurATR, Klines[i].Time, Klines[i].Green, i, -1));
                                    if (ATR)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].ATR, Klines[i].Time, Klines[i].Green,i,-1));
                                    if (RSI)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].RSI, Klines[i].Time, Klines[i].Green, i, -1));
                                    if (MACD)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].outMACD, Klines[i].Time, Klines[i].Green, i, -1));
                                    if (CCI)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].CCI, Klines[i].Time, Klines[i].Green, i, -1));
                                    if (ADX)
                                        forPatterns.Add(new PatternPoint((decimal)Klines[i].ADX, Klines[i].Time, Klines[i].Green, i, -1));
                                }
                        }
                            

                        // All eight lists are replaced even when h1_calculate is off, so after a
                        // recomputation they are empty rather than stale.
                        Yellow = new List<PatternPoint>();
                        Red = new List<PatternPoint>();
                        Blue = new List<PatternPoint>();
                        Pink = new List<PatternPoint>();

                        ATRRSIYellow = new List<PatternPoint>();
                        ATRRSIRed = new List<PatternPoint>();
                        ATRRSIBlue = new List<PatternPoint>();
                        ATRRSIPink = new List<PatternPoint>();

                        // Each level needs the one before: h2 runs only inside h1, h3 inside h2
                        // and h4 inside h3. An ATRRSI level is built from the ATRRSI level below,
                        // which is empty when that level's ATRH flag was off.
                        if (chart_settings.h1_calculate)
                        {
                            if (chart_settings.ATRH1)
                            {
                                ATRRSIYellow = func.BuildPatterns(forPatterns, true, true);
                            }

                            List<PatternPoint> massiveItems = func.GetMassiveItems(Klines);
                            Yellow = func.BuildPatterns(massiveItems,false, true);
                            // From the fourth point on, each point gets num_pattern from its own
                            // Value and the three before it; the first three keep whatever
                            // BuildPatterns gave them.
                            for (int i = 3; i < Yellow.Count; i++)
                                Yellow[i].num_pattern = func.GetNumberPatern(new decimal[] { Yellow[i - 3].Value,
                Yellow[i - 2].Value,Yellow[i - 1].Value,Yellow[i].Value });

                            if (chart_settings.h2_calculate)
                            {

                                if (chart_settings.ATRH2)
                                {
                                    ATRRSIRed = func.BuildPatternsSenior(ATRRSIYellow, true);
                                }

                                Red = func.BuildPatternsSenior(Yellow, true);
                                for (int i = 3; i < Red.Count; i++)
                                    Red[i].num_pattern = func.GetNumberPatern(new decimal[] { Red[i - 3].Value,
                Red[i - 2].Value,Red[i - 1].Value,Red[i].Value });

                                if (chart_settings.h3_calculate)
                                {
                                    if (chart_settings.ATRH3)
                                    {
                                        ATRRSIBlue = func.BuildPatternsSenior(ATRRSIRed, true);
                                    }


                                    Blue = func.BuildPatternsSenior(Red, true);
                                    for (int i = 3; i < Blue.Count; i++)
                                        Blue[i].num_pattern = func.GetNumberPatern(new decimal[] { Blue[i - 3].Value,
                Blue[i - 2].Value,Blue[i - 1].Value,Blue[i].Value });
                                    if (chart_settings.h4_calculate)
                                    {
                                        if (chart_settings.ATRH4)
                                        {
                                            ATRRSIPink = func.BuildPatternsSenior(ATRRSIBlue, true);
                                        }


                                        Pink = func.BuildPatternsSenior(Blue, true);
                                        for (int i = 3; i < Pink.Count; i++)
                                            Pink[i].num_pattern = func.GetNumberPatern(new decimal[] { Pink[i - 3].Value,
                Pink[i - 2].Value,Pink[i - 1].Value,Pink[i].Value });
                                    }
                                }
                            }
                            
                        }
                    }
                    // Both flags are cleared even when nothing changed, ready for the next call.
                    isLoadedKline = false;
                    isLoadKlines = false;

                }
        }

        /// <summary>
        /// Adds or refreshes 5-minute candles in fiveMinKlinesForSantiment. The first load reaches
        /// three months back from server time, and later loads start at the newest stored
        /// CloseTime. The list must already exist, which FillATRRSIMACD ensures. The request margin
        /// is ten candles of the main timeframe, not of five minutes.
        /// </summary>
        public void FillSantiment()
        {
            if (Santiment)
            {
                DateTime loadFrom = func.DateTimeServer.AddMonths(-3);

                if (fiveMinKlinesForSantiment.Count > 0)
                    loadFrom = fiveMinKlinesForSantiment[fiveMinKlinesForSantiment.Count - 1].CloseTime;
                var kliness = func.client.GetKlines(Symbol, "5m", loadFrom.AddMinutes(-delta.TotalMinutes * 10), func.DateTimeServer.AddMinutes(delta.TotalMinutes * 10));
                for (int j = 0; j < kliness.Length; j++)
                {
                    // Same CloseTime merge as GetKlines: matches are replaced and new candles are
                    // appended.
                    bool finded = false;
                    for (int i = 0; i < fiveMinKlinesForSantiment.Count; i++)
                        if (fiveMinKlinesForSantiment[i] != null)
                            if (fiveMinKlinesForSantiment[i].CloseTime == kliness[j].CloseTime)
                            {
                                fiveMinKlinesForSantiment[i] = kliness[j];
                                finded = true;
                            }
                    if (!finded)
                        fiveMinKlinesForSantiment.Add(kliness[j]);
                }
            }
        }

        #region Индикаторы

            /// <summary>
            /// Computes ATR, RSI, CCI and ADX with one shared period, plus MACD and, when Santiment
            /// is set, per-candle buy and sell volume, and writes them onto each candle. Candles
            /// before an indicator's first output keep their previous value. Does nothing when
            /// Klines_ is empty.
            /// </summary>
            public List<BinanceKline> FillATRRSIMACD(List<BinanceKline> Klines)
            {
                if (Klines_.Count > 0)
                {
                    if (RSIperiod < 1)
                        RSIperiod = 1;

                    // A leading null is taken out for the calculation and put back at the end, so
                    // callers keep the same layout.
                    bool added = Klines[0] == null;
                    if (added)
                        Klines.RemoveAt(0); 
                    int outBegIdx1;
                    int outNb1;
                    var length = Klines.Count;
                    var inClose = new double[length];
                    var inHigh = new double[length];
                    var inLow = new double[length];
                    var outReal = new double[length];

                    var outMACD = new double[length];
                    int a;
                    int b;
                    var outMACDSignal = new double[length];
                    var outMACDHist = new double[length];

                    // Outside trainer mode the newest close comes from lastPrice, so the
                    // indicators reflect the live price.
                    for (int i = 0; i < Klines.Count; i++)
                        if (i == length - 1 && !TrainerMode)
                            inClose[i] = (double)lastPrice;
                        else
                            inClose[i] = (double)Klines[i].Close;

                    for (int i = 0; i < Klines.Count; i++)
                    {
                        inHigh[i] = (double)Klines[i].High;
                        inLow[i] = (double)Klines[i].Low;
                        if (i == length - 1 && !TrainerMode)
                            inClose[i] = (double)lastPrice;
                        else
                            inClose[i] = (double)Klines[i].Close;
                    }
                    // outReal is shared by all four indicator calls, so each copy loop must finish
                    // before the next call overwrites it. The offsets map output back to candles:
                    // with RSIperiod 14, candle 14 gets ATR and RSI from outReal[0].
                    TicTacTec.TA.Library.Core.Atr(0, length-1, inHigh, inLow, inClose, RSIperiod, out outBegIdx1, out outNb1, outReal);
                    for (int i = (RSIperiod); i < Klines.Count; i++)
                        Klines[i].ATR = outReal[i - RSIperiod];

                    TicTacTec.TA.Library.Core.Rsi(0, length-1, inClose, RSIperiod, out outBegIdx1, out outNb1, outReal);
                    for (int i = (RSIperiod); i < Klines.Count; i++)
                        Klines[i].RSI = outReal[i - RSIperiod];

                    // CCI is read one position further on: with period 14, candle 14 takes
                    // outReal[1].
                    TicTacTec.TA.Library.Core.Cci(0, length-1, inHigh, inLow, inClose, RSIperiod, out outBegIdx1, out outNb1, outReal);
                    for (int i = (RSIperiod); i < Klines.Count; i++)
                        Klines[i].CCI = outReal[i - RSIperiod + 1];

                    // ADX starts at twice the period: with period 14, candle 28 takes outReal[1].
                    TicTacTec.TA.Library.Core.Adx(0, length -1, inHigh, inLow, inClose, RSIperiod, out outBegIdx1, out outNb1, outReal);
                    for (int i = 2 * (RSIperiod); i < Klines.Count; i++)
                    {
                        Klines[i].ADX = outReal[i - 2 * RSIperiod + 1];
                    }
                    Klines = func.getDMARK(Klines);
                    // If any MACD period is unset, all three are reset to 26, 12 and 9, in the
                    // order they are passed as fast, slow and signal.
                    if (MACDFastPeriod == 0 || MACDSlowPeriod == 0 || MACDSignalPeriod == 0)
                    {
                        MACDFastPeriod = 26;
                        MACDSlowPeriod = 12;
                        MACDSignalPeriod = 9;
                    }
                    // a is the first candle index with MACD output, and candle a takes element 0
                    // of each output array.
                    TicTacTec.TA.Library.Core.Macd(0, length - 1, inClose, MACDFastPeriod, MACDSlowPeriod, MACDSignalPeriod, out a, out b, outMACD, outMACDSignal, outMACDHist);
                    for (int i = a; i < Klines.Count; i++)
                    {
                        Klines[i].outMACD = outMACD[i - a];
                    }
                    for (int i = a; i < Klines.Count; i++)
                    {
                        Klines[i].outMACDSignal = outMACDSignal[i - a];
                    }
                    for (int i = a; i < Klines.Count; i++)
                    {
                        Klines[i].outMACDHist = outMACDHist[i - a];
                    }
                    if (Santiment)
                    {
                        if (fiveMinKlinesForSantiment == null)
                            fiveMinKlinesForSantiment = new List<BinanceKline>();
                        FillSantiment();
                        // Needs at least one 5-minute candle. start is the main candle whose
                        // open-to-close span contains the first one, or 0 if none does.
                        var dt = fiveMinKlinesForSantiment[0].OpenTime;
                        int start = 0;
                        for (int i = 0; i < Klines.Count; i++)
                            if (dt < Klines[i].CloseTime && dt >= Klines[i].OpenTime)
                            {
                                start = i;
                                break;
                            }

                        // For each main candle, the volumes of 5-minute candles opening inside it
                        // are summed by colour. Sell is stored negative, which is why
                        // minValueSantiment reads SantimentSell. Twelve 5-minute candles under a
                        // 1h candle, seven green with volume 10 and five red with volume 4, give
                        // SantimentBuy 70 and SantimentSell -20.
                        for (int i = start; i < Klines.Count; i++)
                        {
                            decimal sell = 0;
                            decimal buy = 0;
                            for (int j = 0; j < fiveMinKlinesForSantiment.Count; j++)
                            {
                                dt = fiveMinKlinesForSantiment[j].OpenTime;

                                if (dt >= Klines[i].OpenTime && dt < Klines[i].CloseTime)
                                {
                                    if(fiveMinKlinesForSantiment[j].Red)
                                        sell += fiveMinKlinesForSantiment[j].Volume;
                                    else
                                        buy += fiveMinKlinesForSantiment[j].Volume;
                                }
                            }
                            Klines[i].SantimentBuy = (double)buy;
                            Klines[i].SantimentSell = -(double)sell;
                        }
                    }
                    if(added)
                        Klines.Insert(0, null);
                }                
                return Klines;
            }
        #endregion

        /// <summary>
        /// Stored list for the current TimeFrame, without the trainer cut. It creates the default
        /// timeframe, the dictionary and the list on demand, and returns the stored list itself, so
        /// changes to it persist.
        /// </summary>
        public List<BinanceKline> AllKlines_
        {
            get
            { 
                List<BinanceKline> BinanceKlines = new List<BinanceKline>();
                if (TimeFrame == null || TimeFrame=="")
                    TimeFrame = "1h";
                if (Candles == null)
                    Candles = new Dictionary<string, List<BinanceKline>>();

                if (!Candles.ContainsKey(TimeFrame))
                    Candles.Add(TimeFrame, new List<BinanceKline>());
                BinanceKlines = Candles[TimeFrame];

                return BinanceKlines;
            }
        }
        /// <summary>
        /// Like AllKlines_, but in trainer mode it returns only the candles before the last one at
        /// or before FromDate. Because GetRange builds a new list, changes to that list's length or
        /// order do not reach Candles, though the candle objects are shared. The setter ignores any
        /// value.
        /// </summary>
        public List<BinanceKline> Klines_
        {
            get
            {
                List<BinanceKline> BinanceKlines = new List<BinanceKline>();
                if (TimeFrame == null || TimeFrame == "")
                    TimeFrame = "1h";
                if (Candles==null)
                    Candles = new Dictionary<string, List<BinanceKline>>();

                if (!Candles.ContainsKey(TimeFrame))
                    Candles.Add(TimeFrame,new List<BinanceKline>());
                BinanceKlines = Candles[TimeFrame];


                if (TrainerMode)
                {
                    int indexFinalTrainKline = -1;
                    // Starts at 1, which skips a null at index 0. With times 10:00, 11:00, 12:00,
                    // 13:00 and FromDate 11:30, the first later candle is index 2, so
                    // indexFinalTrainKline is 1 and only the 10:00 candle is returned. If no later
                    // candle exists, the full list is returned.
                    for (int i = 1; i < AllKlines_.Count; i++)
                        if (AllKlines_[i].Time > FromDate)
                        {
                            indexFinalTrainKline = i - 1;
                            break;
                        }

                    if (BinanceKlines.Count > 0)
                    {
                        if (indexFinalTrainKline > -1)
                            return BinanceKlines.GetRange(0, indexFinalTrainKline);
                        else
                            return BinanceKlines;
                    }
                    else
                        return BinanceKlines;
                }
                else
                    return BinanceKlines;

            }
            set { }
        }
        /// <summary>
        /// Highest High among candles lying strictly inside the window, starting from 0; an empty
        /// window returns 0.
        /// </summary>
        public decimal maxValue
        {
            get
            {
                var Klines = Klines_;
                decimal maxValue = 0;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null)
                        if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                            if (Klines[i].High > maxValue)
                                maxValue = Klines[i].High;
                return maxValue;
            }
        }
        /// <summary>
        /// Lowest Low inside the window, starting from 100000000, which an empty window returns
        /// unchanged.
        /// </summary>
        public decimal minValue
        {
            get
            {
                var Klines = Klines_;
                decimal minValue = 100000000;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].Low < minValue)
                            minValue = Klines[i].Low;
                return minValue;
            }
        }
        /// <summary>
        /// The OurATR, ATR, CCI and RSI ranges follow the same pattern: 0 as the starting maximum
        /// and 100000000 as the starting minimum. So negative values never raise the maximum, and
        /// an empty window returns those starting values.
        /// </summary>
        public double maxValueOurATR
        {
            get
            {
                var Klines = Klines_;
                double maxValue = 0;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].OurATR > maxValue)
                            maxValue = Klines[i].OurATR;
                return maxValue;
            }
        }
        public double minValueOurATR
        {
            get
            {
                var Klines = Klines_;
                double minValue = 100000000;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].OurATR < minValue)
                            minValue = Klines[i].OurATR;
                return minValue;
            }
        }
        public double maxValueATR
        {
            get
            {
                var Klines = Klines_;
                double maxValue = 0;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].ATR > maxValue)
                            maxValue = Klines[i].ATR;
                return maxValue;
            }
        }
        public double minValueATR
        {
            get
            {
                var Klines = Klines_;
                double minValue = 100000000;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].ATR < minValue)
                            minValue = Klines[i].ATR;
                return minValue;
            }
        }
        public double maxValueCCI
        {
            get
            {
                var Klines = Klines_;
                double maxValue = 0;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].CCI > maxValue)
                            maxValue = Klines[i].CCI;
                return maxValue;
            }
        }
        public double minValueCCI
        {
            get
            {
                var Klines = Klines_;
                double minValue = 100000000;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].CCI < minValue)
                            minValue = Klines[i].CCI;
                return minValue;
            }
        }
        /// <summary>
        /// MACD, Santiment and ADX start from Double.MinValue and Double.MaxValue instead, so
        /// negative values count; an empty window returns those extremes.
        /// </summary>
        public double maxValueMACD
        {
            get
            {
                var Klines = Klines_;
                double maxValue = Double.MinValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].outMACD > maxValue)
                            maxValue = Klines[i].outMACD;
                return maxValue;
            }
        }
        public double minValueMACD
        {
            get
            {
                var Klines = Klines_;
                double minValue = Double.MaxValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].outMACD < minValue)
                            minValue = Klines[i].outMACD;
                return minValue;
            }
        }
        /// <summary>
        /// The maximum reads SantimentBuy and the minimum reads SantimentSell, so the range spans
        /// the positive buy and negative sell values.
        /// </summary>
        public double maxValueSantiment
        {
            get
            {
                var Klines = Klines_;
                double maxValue = Double.MinValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].SantimentBuy > maxValue)
                            maxValue = Klines[i].SantimentBuy;
                return maxValue;
            }
        }
        public double minValueSantiment
        {
            get
            {
                var Klines = Klines_;
                double minValue = Double.MaxValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].SantimentSell < minValue)
                            minValue = Klines[i].SantimentSell;
                return minValue;
            }
        }
        public double maxValueADX
        {
            get
            {
                var Klines = Klines_;
                double maxValue = Double.MinValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].ADX > maxValue)
                            maxValue = Klines[i].ADX;
                return maxValue;
            }
        }
        public double minValueADX
        {
            get
            {
                var Klines = Klines_;
                double minValue = Double.MaxValue;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].ADX < minValue)
                            minValue = Klines[i].ADX;
                return minValue;
            }
        }
        public double maxValueRSI
        {
            get
            {
                var Klines = Klines_;
                double maxValue = 0;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].RSI > maxValue)
                            maxValue = Klines[i].RSI;
                return maxValue;
            }
        }
        public double minValueRSI
        {
            get
            {
                var Klines = Klines_;
                double minValue = 100000000;
                for (int i = 0; i < Klines.Count; i++)
                    if (Klines[i] != null && Klines[i].CloseTime < endTime && Klines[i].OpenTime > startTime)
                        if (Klines[i].RSI < minValue)
                            minValue = Klines[i].RSI;
                return minValue;
            }
        }
        /// <summary>
        /// Close time of the newest candle, or server time when there are no candles.
        /// </summary>
        public DateTime maxValueKlineTime
        {
            get
            {
                var Klines = Klines_;
                if (Klines.Count > 0)
                    return Klines[Klines.Count - 1].CloseTime;
                else
                    return func.DateTimeServer;
            }
        }
        /// <summary>
        /// Open time of the first real candle, stepping past a leading null; server time when the
        /// list is empty.
        /// </summary>
        public DateTime minValueKlineTime
        {
            get
            {
                var Klines = Klines_;
                if (Klines.Count > 0)
                    if (Klines[0] != null)
                        return Klines[0].OpenTime;
                    else
                        return Klines[1].OpenTime;
                return func.DateTimeServer;
            }
        }

        /// <summary>
        /// Builds a journal entry holding two-point pattern codes for each level at a given moment,
        /// clamped to the newest candle's Time. Each code joins the num_pattern of the matched
        /// point and the next one, so 3 and 7 give "37". Needs a non-empty candle list and pattern
        /// lists built by GetKlines; Pink is not read.
        /// </summary>
        public JournalItem GetPoint(DateTime datetime,string Ypattern, string Rpattern, string Bpattern)
        {
            JournalItem ret = new JournalItem();
            ret.Symbol = Symbol.ToString();
            ret.timeFrame = TimeFrame;
            if (datetime > Klines_[Klines_.Count - 1].Time)
                datetime = Klines_[Klines_.Count - 1].Time;

            var bluePointFromDate = indexPatternPointFromDate(Blue, datetime);
            var redPointFromDate = indexPatternPointFromDate(Red, datetime);
            var yellowPointFromDate = indexPatternPointFromDate(Yellow, datetime);

            var atrrsiBluePointFromDate = indexPatternPointFromDate(ATRRSIBlue, datetime);
            var atrrsiRedPointFromDate = indexPatternPointFromDate(ATRRSIRed, datetime);
            var atrrsiYellowPointFromDate = indexPatternPointFromDate(ATRRSIYellow, datetime);
            if (Blue.Count > 1)
                ret.BluePattern = Blue[bluePointFromDate].num_pattern.ToString() +
                    Blue[bluePointFromDate + 1].num_pattern.ToString();
            if (Red.Count > 1)
                ret.RedPattern = Red[redPointFromDate].num_pattern.ToString() +
                    Red[redPointFromDate + 1].num_pattern.ToString();
            if (Yellow.Count > 1)
                ret.YellowPattern = Yellow[yellowPointFromDate].num_pattern.ToString() +
                    Yellow[yellowPointFromDate + 1].num_pattern.ToString();

            // The RSI and ATR fields receive identical strings, both taken from the ATRRSI lists.
            if (ATRRSIRed.Count > 1)
                ret.RSIRedPattern = ATRRSIRed[atrrsiRedPointFromDate].num_pattern.ToString() +
                    ATRRSIRed[atrrsiRedPointFromDate + 1].num_pattern.ToString();
            if (ATRRSIYellow.Count > 1)
                ret.RSIYellowPattern = ATRRSIYellow[atrrsiYellowPointFromDate].num_pattern.ToString() +
                    ATRRSIYellow[atrrsiYellowPointFromDate + 1].num_pattern.ToString();


            if (ATRRSIRed.Count > 1)
                ret.ATRRedPattern = ATRRSIRed[atrrsiRedPointFromDate].num_pattern.ToString() +
                    ATRRSIRed[atrrsiRedPointFromDate + 1].num_pattern.ToString();
            if (ATRRSIYellow.Count > 1)
                ret.ATRYellowPattern = ATRRSIYellow[atrrsiYellowPointFromDate].num_pattern.ToString() +
                    ATRRSIYellow[atrrsiYellowPointFromDate + 1].num_pattern.ToString();
            return ret;
        }

        /// <summary>
        /// Index of the candle whose Time is at or before dt while the next candle's Time is after
        /// it. Returns -1 when dt is before the first candle or at or after the last. With 10:00,
        /// 11:00, 12:00, dt 11:30 gives 1 and dt 12:30 gives -1.
        /// </summary>
        public int indexKlinesFromDate(List<BinanceKline> klines, DateTime dt)
        {
            int ret = -1;
            for (int i = 0; i < klines.Count-1; i++)
            {
                if (klines[i] != null)
                    if (klines[i].Time <= dt && klines[i + 1].Time > dt)
                    {
                        ret = i;
                        break;
                    }
            }
            return ret;
        }
        /// <summary>
        /// Same search over pattern points, but a miss, including a dt before the first point,
        /// gives Count - 2 so callers can read that point and the next. With five points, dt past
        /// the last gives 3, the pair 3 and 4.
        /// </summary>
        public int indexPatternPointFromDate(List<PatternPoint> klines, DateTime dt)
        {
            int ret = -1;
            for (int i = 0; i < klines.Count - 1; i++)
            {
                if (klines[0] != null)
                    if (klines[i].Time <= dt && klines[i + 1].Time > dt)
                    {
                        ret = i;
                        break;
                    }
            }
            return ret == -1 ? klines.Count - 2 : ret;//после последней точки - последний паттерн
        }

    }
}

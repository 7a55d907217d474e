/*
 * Supports a candlestick forecasting tool in four ways: it saves and loads settings and agents
 * with BinaryFormatter, calls a remote HTTP endpoint for version checks, updates and
 * authorization, keeps a clock offset against the client's server time, and analyses kline data.
 * The analysis is a pipeline. GetMassiveItems turns klines into two price points per candle.
 * BuildPatterns or BuildPatternsSenior picks alternating extremes from those points, and
 * GetNumberPatern numbers every run of four extremes. GetVarinats, GetFoodForPattern and
 * GetAllFood search the resulting digit sequence for repeats of the latest shape, and
 * GetForecastSnippets and GetSortedLegs turn the matches into statistics. The shared state is the
 * clock offset, the lazily built client and one Random used by the ID generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Binance.Net.Objects;
using EFClasses;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Threading.Tasks;


namespace EasyForecast
{
    public class Functionality
    {
        /// <summary>
        /// Compared verbatim with the text the server returns in checkVersion; any difference at
        /// all counts as a newer version.
        /// </summary>
        public string version = "0.0127";
        /// <summary>
        /// Built on the first CalibrateDateTime call if still null; in this class it is only used
        /// to read server time.
        /// </summary>
        public ElneMexAPI client = null;
        /// <summary>
        /// Local time minus server time in milliseconds; -1 means not yet calibrated, which makes
        /// the first DateTimeServer read calibrate synchronously.
        /// </summary>
        public double d_time_ms = -1; 
        /// <summary>
        /// One generator shared by both ID methods, so consecutive calls continue one sequence
        /// instead of reseeding.
        /// </summary>
        private Random rand = new Random();

      public Functionality()
      {
      }

      /// <summary>
      /// Writes one serialized Settings graph. With append set, the new graph goes after whatever
      /// the file already holds, while Load deserializes only the first graph from the start of the
      /// file.
      /// </summary>
      public void Save(string filePath, Settings glob, bool append = false)
      {
         using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
         {
            BinaryFormatter bin = new BinaryFormatter();
            bin.Serialize(stream, glob);
         }
      }

      /// <summary>
      /// Any failure, such as a missing file, unreadable data or an object that is not Settings, is
      /// swallowed and yields default Settings, so callers cannot tell a first run from a damaged
      /// file.
      /// </summary>
      public Settings Load(string filePath)
      {
         try
         {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
               BinaryFormatter bin = new BinaryFormatter();
               return (Settings)bin.Deserialize(stream);
            }
         }
         catch
         {
            return new Settings();
         }
      }

      /// <summary>
      /// Returns true whenever the fetched text differs from version in any way, including extra
      /// whitespace or a trailing line break; network exceptions from getResponse reach the caller.
      /// </summary>
      public bool checkVersion()
      {
         bool result = false;
         string currentVersion = this.getResponse("http://updates.example/interface/easyforecast/ver.txt", Encoding.UTF8);
         if (currentVersion == this.version)
         {
            result = false;
         }
         else
         {
            result = true;
         }
         return result;
      }

      public void UpdateProgram()
      {
         // Code page 28591 maps each byte 0-255 to the character with the same code and back, so
         // the downloaded executable survives the trip through a string and WriteAllText
         // reproduces the original bytes.
         Encoding enc = Encoding.GetEncoding(28591);
         string exe = this.getResponse("http://updates.example/interface/easyforecast/EasyForecast.exe", enc);
         // Writes beside the running executable under a different name; the running file itself is
         // not touched.
         File.WriteAllText(Path.Combine(Application.StartupPath, "EasyForecast_new.exe"), exe, enc);
      }

      /// <summary>
      /// Replaces the file with one serialized Agent; unlike Save there is no append mode.
      /// </summary>
      public void SaveAgent(string filePath, Agent agent)
      {

         using (Stream stream = File.Open(filePath, FileMode.Create))
         {
            BinaryFormatter bin = new BinaryFormatter();
            bin.Serialize(stream, agent);
         }
      }

      /// <summary>
      /// Uses the same fallback as Load: any exception yields a new Agent instead of propagating.
      /// </summary>
      public Agent LoadAgent(string filePath)
      {
         try
         {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
               BinaryFormatter bin = new BinaryFormatter();
               return (Agent)bin.Deserialize(stream);
            }
         }
         catch
         {
            return new Agent();
         }
      }


      /// <summary>
      /// Downloads the whole body of a GET request and decodes it with the given encoding, chunk by
      /// chunk as the stream delivers data. GetResponse runs before the try block, so timeouts and
      /// error status codes raise WebException to the caller without reaching the finally.
      /// </summary>
      public string getResponse(string uri, Encoding encoding)
      {
         StringBuilder strb = new StringBuilder();
         // The 10,240,000-byte buffer is reused for every chunk; each Read reports how many
         // leading bytes of it are valid.
         byte[] arr = new byte[10240000];

         HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
         // The value is in milliseconds, giving 100 seconds for the request.
         req.Timeout = 100000;
         HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
         try
         {
            Stream streamResponse = resp.GetResponseStream();

            int result;
            // Read returns 0 only at the end of the stream, which ends the loop; any positive
            // count is decoded and appended.
            do
            {
               result = streamResponse.Read(arr, 0, arr.Length);
               if (result != 0)
               {
                  strb.Append(encoding.GetString(arr, 0, result));
               }
            } while (result > 0);
         }
         finally
         {
            resp.Close();//и его поток - соединение освобождается и при ошибке чтения
         }

         return strb.ToString();
      }

      public string GetSystemKey()
      {
         string result = "";

         // Queries WMI for Win32_Processor instances. With several processors the last one's
         // ProcessorId is kept, and with none the result stays empty.
         System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_Processor");
         System.Management.ManagementObjectCollection moc = mc.GetInstances();

         foreach (System.Management.ManagementObject mo in moc)
         {
            result = mo["ProcessorId"].ToString();
         }

         return result;
      }

      public string Authotorization(string login, string password)
      {
         // Each value is percent-escaped so characters such as & or spaces cannot break the query
         // string; the raw response text is returned without interpretation.
         string uri_id = "http://updates.example/interface/easyforecast/getid.ashx?id=" + Uri.EscapeDataString(GetSystemKey() ?? "") + "&login=" + Uri.EscapeDataString(login ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");
         return getResponse(uri_id, Encoding.UTF8);
      }

      /// <summary>
      /// Estimated server time, computed as local now minus the stored offset. Example: if local
      /// time was 12:00:05 when the server reported 12:00:00, d_time_ms is 5000 and every read
      /// subtracts five seconds from local time.
      /// </summary>
      public DateTime DateTimeServer
      {
         get
         {
            // GetResult blocks the calling thread until calibration finishes and rethrows any
            // exception raised by it.
            if (d_time_ms == -1) CalibrateDateTime().GetAwaiter().GetResult();//первое чтение ждёт калибровку
            return DateTime.Now.AddMilliseconds(-this.d_time_ms);
         }
      }

      /// <summary>
      /// The offset is measured once per call. Local time is read after the reply arrives, so the
      /// network delay of the request is included in it.
      /// </summary>
      public async Task CalibrateDateTime()
      {
         if (client == null) client = new ElneMexAPI();
         DateTime dt = await client.GetServerTimeAsync().ConfigureAwait(false);
         this.d_time_ms = (DateTime.Now - dt).TotalMilliseconds;
      }

      /// <summary>
      /// Splits a pair symbol into base and quote. A test passes only when the quote code appears
      /// once and at the very end: Replace strips every occurrence, so 'ETHBTC' rebuilds to
      /// 'ETH'+'BTC' and matches. Tests run in order and a later match overwrites an earlier one.
      /// With no match, both entries stay null.
      /// </summary>
      public string[] DecomposeCurrency(string pair)
      {
         string[] names = new string[2];


         if (pair.Replace("BNB", "") + "BNB" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 3);
            names[1] = "BNB";
         }

         if (pair.Replace("BTC", "") + "BTC" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 3);
            names[1] = "BTC";
         }

         if (pair.Replace("ETH", "") + "ETH" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 3);
            names[1] = "ETH";
         }

         // For 'ETHUSDT' only this test passes. The USD test below strips 'USD' to 'ETHT' and
         // rebuilds 'ETHTUSD', which differs from the input.
         if (pair.Replace("USDT", "") + "USDT" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 4);
            names[1] = "USDT";
         }

         if (pair.Replace("USD", "") + "USD" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 3);
            names[1] = "USD";
         }

         // Example: 'BTCUSDC' fails the USD test ('BTCC'+'USD') and passes here, giving 'BTC' and
         // 'USDC'.
         if (pair.Replace("USDC", "") + "USDC" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 4);
            names[1] = "USDC";
         }

         if (pair.Replace("XMR", "") + "XMR" == pair)
         {
            names[0] = pair.Substring(0, pair.Length - 3);
            names[1] = "XMR";
         }

         return names;
      }

      /// <summary>
      /// Returns the first balance whose asset matches after upper-casing both sides, or null when
      /// none does.
      /// </summary>
      public BinanceBalance GetBalance(BinanceAccountInfo ai, string currency)
      {
         for (int i = 0; i < ai.Balances.Count; i++) if (ai.Balances[i].Asset.ToUpper() == currency.ToUpper()) return ai.Balances[i];
         return null;
      }

      /// <summary>
      /// Returns the negation of the first point's Max flag; an empty list throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      public bool FirstMax(List<PatternPoint> points)
      {
         if (points[0].Max) return false;
         else return true;
      }

      /// <summary>
      /// Classifies four consecutive extreme values into a shape number 0-9, or -1 when no rule
      /// fits, for example when equal neighbours meet a strict comparison. Rules 0-4 require df[0]
      /// &gt; df[1] and rules 5-9 require df[0] &lt; df[1]. The rules are checked in order and a
      /// later match would overwrite an earlier one.
      /// </summary>
      public int GetNumberPatern(decimal[] df)
      {
         int r = -1;

         // Example: {10, 5, 8, 6} fails rule 0 on 5 >= 6 and passes rule 1, giving 1. {10, 5, 8,
         // 4} passes rule 0 and fails rule 1 on 5 < 4, giving 0.
         if (df[0] > df[1] && df[0] >= df[2] && df[0] >  df[3] && df[1] <  df[2] && df[1] >= df[3] && df[2] >  df[3]) r = 0;
         if (df[0] > df[1] && df[0] >= df[2] && df[0] >  df[3] && df[1] <  df[2] && df[1] <  df[3] && df[2] >  df[3]) r = 1;
         if (df[0] > df[1] && df[0] <  df[2] && df[0] >= df[3] && df[1] <  df[2] && df[1] <  df[3] && df[2] >  df[3]) r = 2;
         if (df[0] > df[1] && df[0] <  df[2] && df[0] >  df[3] && df[1] <  df[2] && df[1] >= df[3] && df[2] >  df[3]) r = 3;
         if (df[0] > df[1] && df[0] <  df[2] && df[0] <  df[3] && df[1] <  df[2] && df[1] <  df[3] && df[2] >  df[3]) r = 4;
         if (df[0] <  df[1] && df[0] >  df[2] && df[0] >  df[3] && df[1] >  df[2] && df[1] >  df[3] && df[2] <  df[3]) r = 5;
         if (df[0] <  df[1] && df[0] <  df[2] && df[0] <  df[3] && df[1] >  df[2] && df[1] >= df[3] && df[2] <  df[3]) r = 6;
         if (df[0] <  df[1] && df[0] >= df[2] && df[0] <= df[3] && df[1] >  df[2] && df[1] >  df[3] && df[2] <  df[3]) r = 7;
         if (df[0] <  df[1] && df[0] >= df[2] && df[0] <  df[3] && df[1] >  df[2] && df[1] <= df[3] && df[2] <  df[3]) r = 8;
         if (df[0] <  df[1] && df[0] <  df[2] && df[0] <  df[3] && df[1] >  df[2] && df[1] <  df[3] && df[2] <  df[3]) r = 9;

         return r;
      }


      /// <summary>
      /// Concatenates the num_pattern values of the last length points; points numbered 4, 1, 7
      /// give '417', and a -1 adds two characters. A length larger than the list makes the start
      /// index negative and throws.
      /// </summary>
      public string GetLastPatterns(List<PatternPoint> patterns, int length)
      {
         string r = "";
         decimal[] ptrn = new decimal[length - 1];

         for (int i = patterns.Count-length; i < patterns.Count; i++)
         {
            r += patterns[i].num_pattern;
         }
         return r;
      }

      /// <summary>
      /// Counts which shape number followed a given prefix in history. Every window of length
      /// consecutive numbers becomes a string; windows containing -1 are dropped, so each kept
      /// string has exactly length digits. The prefix is patterns_ or, when that is empty, the last
      /// length-1 numbers. Each tuple holds the following digit, its count, the total for the
      /// prefix and its percentage, and the list is sorted by percentage, highest first.
      /// </summary>
      public List<Tuple<int, int, int, double>> GetVarinats(List<PatternPoint> patterns, int length, string patterns_ = "")
      {
         List<Tuple<int, int, int, double>> sets = new List<Tuple<int, int, int, double>>();

         if (patterns != null)
            if (patterns.Count > length)
            {
               List<string> all_fractal = new List<string>();

               // Windows start at index 2 and the last start is Count-length-1, so no window
               // includes the final point.
               for (int i = 2; i < patterns.Count - length; i++)
               {
                  string pr = "";
                  for (int j = 0; j < length; j++) pr += patterns[i + j].num_pattern;
                  if (pr.IndexOf("-1") == -1) all_fractal.Add(pr);
               }

               // The query is deferred, so each foreach below runs the grouping again; both passes
               // see the same groups because all_fractal is not changed between them.
               var q = from x in all_fractal
                       group x by x into g
                       select new { Value = g.Key, Count = g.Count() } into item
                       orderby item.Value descending
                       select item;

               if (patterns_ == "") patterns_ = GetLastPatterns(patterns, length - 1);
               Double all_count = 0;

               // The first pass totals the matches for the prefix so the second pass can turn
               // counts into shares. Example with length 3 and prefix '41': windows '412' three
               // times and '415' once give all_count 4 and the tuples (2,3,4,75) and (5,1,4,25).
               foreach (var val in q)
               {
                  string r = val.Value;

                  if (r.Substring(0, length-1) == patterns_)
                  {
                     all_count += val.Count;
                  }
               }

               foreach (var val in q)
               {
                  string r = val.Value;

                  // A prefix whose length is not length-1 never equals the substring, so in that
                  // case the result is empty.
                  if (r.Substring(0, length-1) == patterns_)
                     sets.Add(new Tuple<int, int, int, double>(int.Parse(r.Substring(length-1, 1)), val.Count, (int)all_count, val.Count / all_count * 100));
               }
            }


         var all_vars = from thing in sets orderby thing.Item4 descending select thing;
         List<Tuple<int, int, int, double>> l = new List<Tuple<int, int, int, double>>();
         foreach (var thing in all_vars)
         {
            l.Add(thing);
         }

         return l;
      }



      /// <summary>
      /// Turns each non-null kline into two points: low then high for a green candle, high then low
      /// for a red one. Both points carry the kline's Green flag as the third constructor argument
      /// and its list position i, so skipped nulls leave gaps in the stored indices.
      /// </summary>
      public List<PatternPoint> GetMassiveItems(List<BinanceKline> Klines)
      {
         List<PatternPoint> items = new List<PatternPoint>();

         for (int i = 0; i < Klines.Count; i++)
            if (Klines[i] != null)
            {
               //формируем список ключевых точек для построения паттернов
               if (Klines[i].Green) //свеча зеленая
               {
                  items.Add(new PatternPoint(Klines[i].Low, Klines[i].Time, Klines[i].Green, i));
                  items.Add(new PatternPoint(Klines[i].High, Klines[i].Time, Klines[i].Green, i));
               }
               else //свеча красная
               {
                  items.Add(new PatternPoint(Klines[i].High, Klines[i].Time, Klines[i].Green, i));
                  items.Add(new PatternPoint(Klines[i].Low, Klines[i].Time, Klines[i].Green, i));
               }
            }

         return items;
      }

      /// <summary>
      /// Selects alternating extremes from the point list. When items is not empty, its first point
      /// is copied with the Max flag inverted, and new_extr then names the kind sought next. Each
      /// accepted point stores i, its position in items, and flips new_extr. Afterwards every point
      /// from the fourth onward gets num_pattern from the four values ending at it, while the first
      /// three keep their default.
      /// </summary>
      public List<PatternPoint> BuildPatterns(List<PatternPoint> items, bool rsi, bool lastmax = true)
      {
         if (rsi)
         {
            List<PatternPoint> patterns = new List<PatternPoint>();

            //Строим паттерны
            if (items.Count > 0)
            {
               patterns.Add(new PatternPoint(items[0].Value, items[0].Time, !items[0].Max, 0));

               bool new_extr = items[0].Max;

               for (int i = 1; i < items.Count - 1; i++)
               {

                  if (new_extr)
                  {
                     // With rsi set, a point is accepted when it is at least as high (for a top)
                     // or as low (for a bottom) as both neighbours. On a plateau the first equal
                     // point is taken, and the flag flip stops the rest being taken as the same
                     // kind.
                     if (items[i].Value >= items[i + 1].Value && items[i].Value >= items[i - 1].Value)
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                     }
                  }
                  else
                  {
                     if (items[i].Value <= items[i + 1].Value && items[i].Value <= items[i - 1].Value)
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                     }
                  }
               }

               // The loop never examines the final item; with lastmax set, it is appended when its
               // own Max flag equals the kind being sought.
               if (lastmax)
               {
                  if ((new_extr == true && items[items.Count - 1].Max == true) || (new_extr == false && items[items.Count - 1].Max == false))
                     patterns.Add(new PatternPoint(items[items.Count - 1].Value, items[items.Count - 1].Time, new_extr, items.Count - 1));
               }


               //получаем номер паттерна
               for (int i = 3; i < patterns.Count; i++) patterns[i].num_pattern = GetNumberPatern(new decimal[] { patterns[i-3].Value, patterns[i - 2].Value, patterns[i - 1].Value, patterns[i].Value });

            }

            return patterns;
         }
         else
         {
            List<PatternPoint> patterns = new List<PatternPoint>();

            //Строим паттерны
            if (items.Count > 0)
            {
               patterns.Add(new PatternPoint(items[0].Value, items[0].Time, !items[0].Max, 0));

               bool new_extr = items[0].Max;
               int last_index = -1;

               //первая граница
               for (int i = 1; i < items.Count - 2; i++)
               {

                  // When seeking a top, a point is accepted if it exceeds both of the next two
                  // values, or otherwise as soon as the next value falls below the previous one;
                  // bottoms mirror this. The loop stops at Count-3 so that i+2 stays in range.
                  if (new_extr)
                  {
                     if (items[i].Value > items[i + 1].Value && items[i].Value > items[i + 2].Value)
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                        last_index = i;
                     }
                     else
                        if (items[i + 1].Value < items[i - 1].Value) //разворачиваемся если цена пошла вниз
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                        last_index = i;
                     }
                  }
                  else
                  {
                     if (items[i].Value < items[i + 1].Value && items[i].Value < items[i + 2].Value)
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                        last_index = i;
                     }
                     else
                        if (items[i + 1].Value > items[i - 1].Value)//разворачиваемся если цена пошла вверх
                     {
                        patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                        new_extr = !new_extr;
                        last_index = i;
                     }
                  }
               }

               // The second pass resumes after the last accepted point with a one-step look-ahead:
               // a top must exceed the next value, and that next value must be below the previous
               // one.
               for (int i = last_index + 1; i < items.Count - 1; i++)
                  if (i < items.Count - 2)
                  {
                     if (new_extr)
                     {
                        if (items[i].Value > items[i + 1].Value && items[i + 1].Value < items[i - 1].Value)
                        {
                           patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                           new_extr = !new_extr;
                           last_index = i;
                        }
                     }
                     else
                     {
                        if (items[i].Value < items[i + 1].Value && items[i + 1].Value > items[i - 1].Value)
                        {
                           patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                           new_extr = !new_extr;
                           last_index = i;
                        }

                     }
                  } else
                  {
                     // At i == Count-2 there is no i+2, so only the next value is compared.
                     if (new_extr)
                     {
                        if (items[i].Value > items[i + 1].Value)
                        {
                           patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                           new_extr = !new_extr;
                           last_index = i;
                        }
                     }
                     else
                     {
                        if (items[i].Value < items[i + 1].Value)
                        {
                           patterns.Add(new PatternPoint(items[i].Value, items[i].Time, new_extr, i));
                           new_extr = !new_extr;
                           last_index = i;
                        }

                     }
                  }

               if (lastmax)
               {
                  if ((new_extr == true && items[items.Count - 1].Max == true) || (new_extr == false && items[items.Count - 1].Max == false))
                     patterns.Add(new PatternPoint(items[items.Count - 1].Value, items[items.Count - 1].Time, new_extr, items.Count - 1));
               }

               //получаем номер паттерна
               for (int i = 3; i < patterns.Count; i++) patterns[i].num_pattern = GetNumberPatern(new decimal[] { patterns[i - 3].Value, patterns[i - 2].Value, patterns[i - 1].Value, patterns[i].Value });

            }

            return patterns;
         }
      }

      /// <summary>
      /// Builds a higher-level extreme sequence from an already alternating point list. The first
      /// item itself is added, the same object and not a copy. After that, a point of the
      /// alternating kind is added only when isConfirmPoint confirms it and, once two or more
      /// points exist, it is the highest or lowest item of the leg since the previous accepted
      /// point. The stored index is the position in items, which GetAllFood later uses to index the
      /// lower-level list.
      /// </summary>
      public List<PatternPoint> BuildPatternsSenior(List<PatternPoint> items, bool lastMax = true)
      {
         List<PatternPoint> patterns = new List<PatternPoint>();

         if (items.Count > 0)
         {
            patterns.Add(items[0]);
            bool new_extr = !items[0].Max;
            int last_index = -1;
            int num_legs = 0;
            int before_num_legs = 0;
            for (int i = 2; i < items.Count; i++)
            {
               if (isConfirmPoint(items, i) && items[i].Max == new_extr)
               {
                  bool stronge = true;
                  if (patterns.Count > 1)
                  {
                     // The leg runs from just after the previous accepted point up to and
                     // including i, so items[i] takes part in the comparison and only a strictly
                     // higher top or lower bottom inside the leg rejects it.
                     List<PatternPoint> smallpatterns = GetPatternPointsFromLeg(items, i, patterns[patterns.Count - 1], items[i]);
                     num_legs = smallpatterns.Count;
                     if (items[i].Max == true && smallpatterns.Count > 0)
                     {
                        if (items[i].Value < MaxInLeg(smallpatterns)) stronge = false;
                     }
                     if (items[i].Max == false && smallpatterns.Count > 0)
                     {
                        if (items[i].Value > MinInLeg(smallpatterns)) stronge = false;
                     }
                  }

                  if (stronge)
                  {
                     patterns.Add(new PatternPoint(items[i].Value, items[i].Time, items[i].Max, i));
                     if (before_num_legs == 1 && num_legs == 1) { before_num_legs = 0; num_legs = 0; }
                     before_num_legs = num_legs;
                     new_extr = !new_extr;
                     last_index = i;
                  }
               }
            }


            // Appends the most extreme remaining item after the last accepted one: the highest
            // when a top is sought, otherwise the lowest. With <= and >=, a later equal value
            // wins. The item's own Max flag is copied unchanged, whichever kind was sought.
            if (lastMax)
            {
               decimal max = decimal.MinValue;
               decimal min = decimal.MaxValue;
               PatternPoint pt = null;
               int max_index = 0;
               for (int i = last_index + 1; i < items.Count; i++)
               {
                  if (new_extr && max <= items[i].Value) { pt = items[i]; max = items[i].Value; max_index = i; }
                  if (!new_extr && min >= items[i].Value) { pt = items[i]; min = items[i].Value; max_index = i; }
               }

               if (pt != null) patterns.Add(new PatternPoint(pt.Value, pt.Time, pt.Max, max_index));
            }

            //получаем номер паттерна
            for (int i = 3; i < patterns.Count; i++) patterns[i].num_pattern = GetNumberPatern(new decimal[] { patterns[i - 3].Value, patterns[i - 2].Value, patterns[i - 1].Value, patterns[i].Value });

         }

         return patterns;
      }

      /// <summary>
      /// Linear search for the first item whose Time is exactly dt; returns -1 when none matches.
      /// </summary>
      private int indexFromDateTime(List<PatternPoint> items, DateTime dt)
      {
         int r = -1;

         for (int i = 0; i < items.Count; i++)
            if (items[i].Time == dt) return i;

         return r;
      }

      /// <summary>
      /// Returns items first.index+1 through start inclusive, a count of start-first.index.
      /// Example: first.index 4 and start 9 give GetRange(5, 5), which is items 5 to 9. A span
      /// outside the list throws ArgumentException.
      /// </summary>
      private List<PatternPoint> GetPatternPointsFromLeg(List<PatternPoint> items, int start, PatternPoint first, PatternPoint last)
      {
         List<PatternPoint> patterns = items.GetRange(first.index + 1, start - first.index);

         return patterns;
      }

      /// <summary>
      /// An empty list returns decimal.MinValue; the callers in BuildPatternsSenior check Count
      /// first.
      /// </summary>
      private decimal MaxInLeg(List<PatternPoint> items)
      {
         decimal max = decimal.MinValue;
         for (int i = 0; i < items.Count; i++) if (max < items[i].Value) max = items[i].Value;
         return max;
      }

      /// <summary>
      /// An empty list returns decimal.MaxValue, mirroring MaxInLeg.
      /// </summary>
      private decimal MinInLeg(List<PatternPoint> items)
      {
         decimal min = decimal.MaxValue;
         for (int i = 0; i < items.Count; i++) if (min > items[i].Value) min = items[i].Value;
         return min;
      }

      /// <summary>
      /// Decides whether the extreme at index is confirmed by later price; index must be at least
      /// 2. p1 is the value two steps back and p2 the one just before. A top must be at least as
      /// high as p1. Scanning forward, any later top at or above it rejects it, while a later low
      /// at or below p2, or at or below the first low after the top, confirms it. If the data end
      /// before either happens, the result is false. Bottoms mirror this.
      /// </summary>
      private bool isConfirmPoint(List<PatternPoint> items, int index)
      {
         bool r = false;

         decimal p3 = items[index].Value;
         decimal p2 = items[index - 1].Value;
         decimal p1 = items[index - 2].Value;

         if (items[index].Max)
         {
            //вершина
            decimal prev_min = p2;
            // Example: p1 10, p2 8, p3 12. The next low 9 is not <= 8 and becomes prev_min, the
            // next top 11 stays below 12, and the following low 9 is <= prev_min, so the top is
            // confirmed.
            if (p3 >= p1)
            {
               for (int i = index + 1; i < items.Count; i++)
               {
                  if (items[i].Max)
                  {
                     if (items[i].Value >= p3) return false; //new top
                  }

                  if (!items[i].Max)
                  {
                     if (items[i].Value <= p2 || items[i].Value <= prev_min ) return true;
                     // Only the item right after the top can set prev_min, and only when it is a
                     // low; it is compared first and stored afterwards.
                     if (i == index + 1) prev_min = items[i].Value;
                  }
               }
            }
            else return false;

         }
         else
         {
            //дно
            decimal prev_max = p2;
            if (p3 <= p1)
            {
               for (int i = index + 1; i < items.Count; i++)
               {
                  if (!items[i].Max)
                  {
                     if (items[i].Value <= p3) return false; //new bottom
                  }

                  if (items[i].Max)
                  {
                     if (items[i].Value >= p2 || items[i].Value >= prev_max) return true;
                     if (i == index + 1) prev_max = items[i].Value;
                  }
               }
            }
            else return false;
         }

         return r;
      }

      /// <summary>
      /// Creates one ForecastSnippet for each continuation digit that GetVarinats finds after the
      /// text prefix. Each snippet holds the digit's share and counts, a next-candle colour
      /// forecast and a weekday breakdown. A listed variant always has a count of at least 1, so
      /// the weekday divisions by cases cannot divide by zero.
      /// </summary>
      public List<ForecastSnippet> GetForecastSnippets(List<BinanceKline> Klines, List<PatternPoint> patterns, string text, Color color)
      {
         List<ForecastSnippet> v = new List<ForecastSnippet>();

         List<Tuple<int, int, int, double>> variants = GetVarinats(patterns, text.Length + 1, text);
         int index_best = -1;
         double max_percent = 0;

         for (int i = 0; i < variants.Count; i++)
         {
            if (max_percent < variants[i].Item4)
            {
               index_best = i;
               max_percent = variants[i].Item4;
            }

            BinanceKline kline = Klines[Klines.Count - 1];

            double percent = variants[i].Item4;
            ForecastSnippet fc = new ForecastSnippet();
            fc.color = color;
            fc.forecast_percent = (int)percent;
            fc.pattern = variants[i].Item1;
            fc.cases = variants[i].Item2;
            fc.count = variants[i].Item3;
            // kline_num becomes the number of klines from the one whose Time equals the first
            // point of the matched tail to the end of the list. With several equal times the last
            // one wins; with none, it stays 0.
            int kline_num = 0;
            for (int j = 0; j < Klines.Count; j++)
               if (Klines[j] != null)
                  if (patterns[patterns.Count-text.Length].Time == Klines[j].Time)
                     kline_num = Klines.Count - j;
                  

            // NextCandle returns null when no history matches, so reading .Item3 throws and the
            // catch leaves 0; fc.Green is then not assigned.
            try
            {
               fc.forecast_candlepercent = (int)this.NextCandle(Klines, this.DateTimeServer.DayOfWeek, kline_num).Item3;
               fc.Green = this.NextCandle(Klines, this.DateTimeServer.DayOfWeek, kline_num).Item1;
            }
            catch
            {
               fc.forecast_candlepercent = 0;
            }

            //считаем статистику по дням недели на основе набора паттернов
            List<int[]> matches = this.GetFoodForPattern(text + fc.pattern, patterns);
            Dictionary<System.DayOfWeek, int> stats = new Dictionary<System.DayOfWeek, int>();
            stats.Add(DayOfWeek.Monday, 0);
            stats.Add(DayOfWeek.Tuesday, 0);
            stats.Add(DayOfWeek.Wednesday, 0);
            stats.Add(DayOfWeek.Thursday, 0);
            stats.Add(DayOfWeek.Friday, 0);
            stats.Add(DayOfWeek.Saturday, 0);
            stats.Add(DayOfWeek.Sunday, 0);
            for (int j = 0; j < matches.Count; j++)
            {
               PatternPoint pp = patterns[matches[j][1]];
               stats[pp.Time.DayOfWeek] += 1;
            }

            // These are integer percentages of cases. With cases 4 and one Monday match, Пн is
            // 100*1/4 = 25; any fraction is truncated.
            fc.Пн = 100 * stats[System.DayOfWeek.Monday] / fc.cases;
            fc.Вт = 100 * stats[System.DayOfWeek.Tuesday] / fc.cases;
            fc.Ср = 100 * stats[System.DayOfWeek.Wednesday] / fc.cases;
            fc.Чт = 100 * stats[System.DayOfWeek.Thursday] / fc.cases;
            fc.Пт = 100 * stats[System.DayOfWeek.Friday] / fc.cases;
            fc.Сб = 100 * stats[System.DayOfWeek.Saturday] / fc.cases;
            fc.Вс = 100 * stats[System.DayOfWeek.Sunday] / fc.cases;

            v.Add(fc);

         }

         return v;
      }

      /// <summary>
      /// Looks at history to find which colour followed the same run of the last count candle
      /// colours, on klines that open on the given weekday. mass holds those last colours, 1 for
      /// green and 2 for red. Each kline i from count to Count-2 that opens on that weekday is a
      /// case when the count klines before it match mass, with null klines passing as matches; num
      /// counts the cases where kline i is green. Returns the majority colour, the number of cases
      /// and the majority share.
      /// </summary>
      public Tuple<bool, int, double> NextCandle(List<BinanceKline> Klines, DayOfWeek dayOfWeek, int count)
      {
         double[] mass = new double[count];
         int index = 0;

         for (int i = Klines.Count-count; i < Klines.Count; i++)
         {
            //0 - не учитывается
            //1 - зеленая
            //2 - красная
            if (Klines[Klines.Count - count + index].Green)
            {
              mass[index] = 1;
            } else mass[index] = 2;

            index++;
         }

         int find = 0;
         int num = 0;

         for (int i = count; i < Klines.Count-1; i++)
         {
            if (Klines[i] != null)
            if (Klines[i].OpenTime.DayOfWeek == dayOfWeek)
            {
               bool fnd = true;

               for (int j = 0; j < count; j++)
               {
                  if (mass[j] > 0)
                  {
                     if (Klines[i + j - count] != null)
                     {
                        // Colour 1 requires Green and colour 2 requires Red; the two properties
                        // are tested separately.
                        if ((mass[j] == 1 && Klines[i + j - count].Green) || (mass[j] == 2 && Klines[i + j - count].Red))
                        {
                        }
                        else { fnd = false; break; }
                     }

                  }

               }
               if (fnd)
               {
                  find++;
                  if (Klines[i].Green) num++;
 
               }
            }
         }

         try
         {
            bool isGreen;
            double procent;
            // The arithmetic is integer. With find 7 and num 5, 100*5/7 is 71 and the red share is
            // 29, so the result is green at 71. A 50/50 split is not greater and reports red at
            // 50. A find of 0 throws DivideByZeroException, which the catch turns into null.
            if (100 * num / find > (100 - 100 * num / find)) { isGreen = true; procent = 100 * num / find;  } else { isGreen = false; procent = (100 - 100 * num / find);  }
            return new Tuple<bool, int, double>(isGreen, find, procent);
         } catch { return null; }
      }

      /// <summary>
      /// Formats the last two shape numbers as 'a-b', for example '4-7'; GetAllFood strips the dash
      /// again. Fewer than two points give an empty string.
      /// </summary>
      public string GetLastPattern(List<PatternPoint> items)
      {
         if (items.Count > 1)
            return items[items.Count - 2].num_pattern.ToString() + "-" +
            items[items.Count - 1].num_pattern.ToString();
         else
            return "";
      }

      /// <summary>
      /// Number of lower-level steps between two senior points, taken as the difference of their
      /// stored indices; 12 and 17 give 5.
      /// </summary>
      public int num_small_legs(PatternPoint[] pattern, List<PatternPoint> items)
      {
         int result = 0;
         result = pattern[1].index - pattern[0].index;

         return result;
      }

      /// <summary>
      /// Candles between two points: their time gap divided by the gap between klines 1 and 2.
      /// Example: 15-minute klines and points two hours apart give 120/15 = 8. Any exception, such
      /// as a list with fewer than three klines, leaves 0.
      /// </summary>
      public int num_countCandles(List<BinanceKline> klines, PatternPoint[] pattern, bool test = false)
      {
         int result = 0;

         try
         {
            TimeSpan span = (klines[2].Time - klines[1].Time);
            result = (int)((pattern[1].Time - pattern[0].Time).TotalMinutes / span.TotalMinutes);
            if (test)
            {

            }
         } catch { }

         return result;
      }


         /// <summary>
         /// Finds every place in the senior sequence where the run of shape numbers equals pattern.
         /// For each one it describes the leg formed by the last two points of the run: its
         /// lower-level step count, candle count, duration and percent change. Duration and percent
         /// are filled only when the match does not start at position 0. Matches with both step and
         /// candle counts of 0 are dropped.
         /// </summary>
         public List<LegsUnion> GetAllFood(List<BinanceKline> klines, 
            string pattern,
            List<PatternPoint> senior, 
            List<PatternPoint> small, 
            bool includeLast, bool numberOfCandles)
      {
         List<LegsUnion> result = new List<LegsUnion>();

         pattern = pattern.Replace("-", "");

         // includeLast moves the last start position one step further. Near the end, search_var is
         // cut short and then cannot equal pattern, so every accepted match lies fully inside
         // senior.
         for (int i = 0; includeLast?i< senior.Count-1: i < senior.Count - 2; i++)
         {
            string search_var = "";
            int pattern_length = pattern.Length;
            for (int j = 0; j < pattern_length && i + j < senior.Count; j++) search_var += senior[i + j].num_pattern.ToString();

            // index points at the second-to-last point of the matched run, so the leg runs from
            // senior[i+index] to senior[i+index+1].
            int index = pattern_length - 2;

            if (pattern == search_var)
            {
               //нашли подходящую кластерную ногу и формируем возвращаемые данные
               LegsUnion union = new LegsUnion();

               //бывает что здесь НУЛЬ, когда на истории только вырезан небольшой кусок данных
               if (small != null)
               {
                  union.num_legs = num_small_legs(new PatternPoint[] { senior[i + index], senior[i + index + 1] }, small);
                  union.countCandles = num_countCandles(klines, new PatternPoint[] { senior[i + index], senior[i + index + 1] }, numberOfCandles);
                  union.pattern = pattern;
                  if (i > 0)
                  {
                     // Senior points store positions in the lower-level list, so they index small
                     // directly.
                     int index0 = senior[i + index + 1].index;
                     int index1 = senior[i + index].index;

                     union.Duration = small[index0].Time - small[index1].Time;

                     // Percent change from the leg's start to its end: 200 to 210 gives
                     // 100*210/200 - 100 = 5.
                     if (small[index1].Value != 0) union.Lenght = (double)(100 * small[index0].Value / small[index1].Value) - 100; else union.Lenght = 0;
                  }
               } else
               {
                  union.countCandles = num_countCandles(klines, new PatternPoint[] { senior[i + index], senior[i + index + 1] }, numberOfCandles);
                  union.pattern = pattern;
                  if (i > 0)
                  {
                     int index0 = senior[i + index + 1].index;
                     int index1 = senior[i + index].index;

                     // Without a lower-level list, the stored indices are used as kline positions
                     // and Close prices give the change.
                     union.Duration = klines[index0].Time - klines[index1].Time;

                     if (klines[index1].Close != 0) union.Lenght = (double)(100 * klines[index0].Close / klines[index1].Close) - 100; else union.Lenght = 0;
                  }
               }
               

               //небольшие ноги нашли - формируем выход
               union.Time = senior[i + index].Time;
               union.Value = senior[i + index].Value;

               if (union.num_legs != 0 || union.countCandles != 0)
                  result.Add(union);
            }
         }

         return result;
      }

      /// <summary>
      /// Returns [start, end] index pairs for every run whose shape numbers spell pattern,
      /// comparing only the first character of each number's text. A -1 contributes '-' and so
      /// cannot match a digit. The last start is Count-length-1, so a run never ends on the final
      /// item.
      /// </summary>
      public List<int[]> GetFoodForPattern(string pattern, List<PatternPoint> items)
      {
         List<int[]> result = new List<int[]>();
         

         for (int j = 0; j < items.Count - pattern.Length; j++)
         {
            //Проверяем состоятельность паттерна и его наличие
            bool find = true;
            for (int i = 0; i < pattern.Length; i++)
               if (items[j + i].num_pattern.ToString()[0] != pattern[i])
               {
                  find = false;
                  break;
               }

            //паттерн подтвердился
            if (find)
            {
               result.Add(new int[2] { j, j + pattern.Length - 1});

            }
         }

         return result;
      }


      public List<LegsUnion> GetSortedLegs(List<LegsUnion> legs, bool countCandles = false)
      {
         List<LegsUnion> result = new List<LegsUnion>();
         // Candle mode makes one entry per distinct countCandles, taking num_legs and pattern from
         // the first leg with that count, and num_cases counts occurrences. Entries are then
         // sorted ascending by candle count, and every entry's all_cases is set to the total,
         // which equals legs.Count.
         if (countCandles)
         {
            int all_cases = 0;
            for (int i = 0; i < legs.Count; i++)
            {
               bool find = false;
               for (int j = 0; j < result.Count; j++)
                  if (result[j].countCandles == legs[i].countCandles)
                  {
                     find = true;
                     result[j].num_cases++;
                  }

               if (!find)
               {
                  LegsUnion union = new LegsUnion();
                  // all_cases is still 0 here; the real total is written after sorting.
                  union.all_cases = all_cases;
                  union.num_cases = 1;
                  union.num_legs = legs[i].num_legs;
                  union.countCandles = legs[i].countCandles;
                  union.pattern = legs[i].pattern;

                  result.Add(union);
               }
            }

            //сортировка списка наборов
            LegsUnion tmp;
            // Exchange sort: an earlier entry is swapped with any later one that has fewer
            // candles.
            for (int i = 0; i < result.Count - 1; i++)
               for (int j = i + 1; j < result.Count; j++)
               {
                  if (result[i].countCandles > result[j].countCandles)
                  {
                     tmp = result[i];
                     result[i] = result[j];
                     result[j] = tmp;
                  }
               }

            for (int i = 0; i < result.Count; i++) all_cases += result[i].num_cases;

            for (int i = 0; i < result.Count; i++) result[i].all_cases = all_cases;


         }
         else
         {


            //Подготавливаем результат - группируем массив
            int max_ln = 0;

            // Step mode makes one bucket per odd step count 1, 3, 5 up to the largest num_legs. A
            // leg with n steps goes to bucket (n-1)/2, so an even count joins the odd bucket below
            // it (4 goes with 3). Legs with 0 steps are counted in all_cases but placed in no
            // bucket. Example: steps 1, 3, 3, 4 give bucket 1 with 1 case and bucket 3 with 3
            // cases. An empty legs list yields an empty result.
            for (int i = 0; i < legs.Count; i++) if (legs[i].num_legs > max_ln) max_ln = legs[i].num_legs;

            int all_cases = legs.Count;

            for (int i = 1; i <= max_ln; i += 2)
            {
               LegsUnion union = new LegsUnion();
               union.all_cases = all_cases;
               union.num_cases = 0;
               union.num_legs = i;
               // Every bucket takes its candle count and pattern from the first leg.
               union.countCandles = legs[0].countCandles;
               union.pattern = legs[0].pattern;


               result.Add(union);
            }

            for (int i = 0; i < legs.Count; i++)
            {
               int index = (legs[i].num_legs - 1) / 2;
               if (legs[i].num_legs > 0)
               {
                  result[index].num_cases++;
                  result[index].Lenght += legs[i].Lenght;
                  result[index].Duration += legs[i].Duration;
               }
            }

            // Turns the summed Lenght and Duration into averages, for buckets that received at
            // least one leg.
            for (int i = 0; i < result.Count; i++)
               if (result[i].num_cases > 0)
               {
                  result[i].Lenght /= result[i].num_cases;
                  // The division is on integers, so the averaged Duration keeps whole minutes
                  // only.
                  result[i].Duration = new TimeSpan(0, (int)result[i].Duration.TotalMinutes / result[i].num_cases, 0);
               }
         }


         return result;
      }

      /// <summary>
      /// Percent by which the first value lies below the second: 90 and 100 give 100 - 90 = 10. A
      /// zero second value throws, because decimal division by zero raises DivideByZeroException.
      /// </summary>
      public double GetLenghtLeg(PatternPoint[] leg)
      {
         double result = 0;

         result = 100 - (double)(100 * leg[0].Value / leg[1].Value);

         return result;
      }

      /// <summary>
      /// Signed gap between the two points' times, negative when the first is later.
      /// </summary>
      public TimeSpan GetTimeLenghtLeg(PatternPoint[] leg)
      {
         TimeSpan result = leg[1].Time - leg[0].Time;

         return result;
      }

      /// <summary>
      /// Random alphanumeric string. Next's upper bound is exclusive, so the default length is 5 to
      /// 24 and each character index spans all 62 characters of the set.
      /// </summary>
      public string GetUniqueID(int lenght = -1)
      {
         string result = "";

         if (lenght == -1) lenght = rand.Next(5, 25);
         string q = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM0123456789";
         for (int i = 0; i < lenght; i++) result += q[rand.Next(0, q.Length)].ToString();

         return result;
      }

      /// <summary>
      /// Builds a string of random digits and parses it. The default length is 5 to 9, and each
      /// digit is 0 to 8 because 9 is excluded. Leading zeros vanish in parsing, so '00412' becomes
      /// 412.
      /// </summary>
      public int GetUniqueID_(int lenght = -1)
      {
         int result = 0;

         string q_result = "";
         if (lenght == -1) lenght = rand.Next(5, 10);
         for (int i = 0; i < lenght; i++) q_result += rand.Next(0, 9);

         result = int.Parse(q_result);

         return result;
      }


      /// <summary>
      /// Counts the days from dt to a fixed reference date, reduces them modulo a 29-day cycle and
      /// returns the cosine of that phase truncated to an int. Truncation toward zero gives 0
      /// unless the cosine is exactly 1 or -1. Example: 45 days gives x1 = 1 and x2 = 16, and
      /// cos(16/29 * 6.28319) is about -0.95, so the result is 0.
      /// </summary>
      public int MoonDay(DateTime dt)
      {
         int result = -1;
         DateTime moon = new DateTime(2018, 12, 23);

         int prev_day = -100;
         double koef = 29;

         double days = (moon - dt).TotalDays;
         // Both operands are cast to int first, so x1 is the whole number of cycles and x2 the
         // leftover days, negative when dt is after the reference.
         int x1 = (int)days / (int)koef;             
         double x2 = (days / koef - x1) * koef;
         int x = (int)x2 / 1;

         

         if (x != prev_day)
         {
            prev_day = x;

            double y = Math.Cos((x2 / koef) * 6.28319);

            result = (int)y;
         }
         else result = -100;

         return result;
      }

      /// <summary>
      /// Writes a running count into each kline's DMARK. Consecutive closes higher than the close
      /// four klines earlier count up 1, 2, 3, and consecutive lower-or-equal closes count down -1,
      /// -2; a change of direction restarts the count at 1 or -1. The list is changed in place and
      /// also returned.
      /// </summary>
      public List<BinanceKline> getDMARK(List<BinanceKline> klines)
      {
         int value = 0;

         for (int i = 4; i < klines.Count; i++)
            if (klines[i] != null)
            {
               // Equal closes take the falling branch. Null entries are skipped without resetting
               // value, so the count carries across them, and the first four klines are never
               // written.
               if (klines[i].Close > klines[i - 4].Close)
               {
                  //здесь повышение цены
                  if (value < 0) value = 1; else value++;
               }
               else
               {
                  //здесь снижение цены
                  if (value > 0) value = -1; else value--;
               }

               klines[i].DMARK = value;

            }

          return klines;
      }

   }
}

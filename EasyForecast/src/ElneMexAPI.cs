/*
 * Client for a plain-text HTTP API at apiUrl. Every call builds a URL, getResponse downloads the
 * whole body, and the text is split into lines whose fields are separated by ';'. Numbers and
 * dates travel both ways in the ru-RU format held in serverCulture, so parsed values and the
 * from/to query values match the server. ParseCandle turns candle lines into BinanceKline objects,
 * using the minute length from getMinutesFromTimeFrame to set CloseTime. Each Async method only
 * runs its synchronous counterpart on the thread pool through Task.Run, so network and parse
 * exceptions surface when the task is awaited.
 */
using Binance.Net.Objects;
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Globalization;
using System.Security.Cryptography;

namespace EasyForecast
{
    public class ElneMexAPI
    {				
		public Task<decimal[]> Get24HPriceAsync(MarketTrade symbol)
		{
			return Task.Run(() => { return Get24HPrice(symbol); });
		}

		/// <summary>
		/// Splits on the exact newline with empty entries kept, so the four values are read by
		/// position from the first four lines; fewer lines throw IndexOutOfRangeException and a
		/// non-number throws FormatException.
		/// </summary>
		public decimal[] Get24HPrice(MarketTrade symbol)
		{
			decimal[] result = new decimal[4];
			string[] res = getResponse(apiUrl + "analytics/Get24HPrice.ashx?market=" + symbol.Market + "&symbol=" + symbol.Symbol, System.Text.Encoding.UTF8).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			result[0] = decimal.Parse(res[0], serverCulture);
			result[1] = decimal.Parse(res[1], serverCulture);
			result[2] = decimal.Parse(res[2], serverCulture);
			result[3] = decimal.Parse(res[3], serverCulture);
			return result;
		}


		private string apiUrl = "http://api.example/api/";
		private static CultureInfo serverCulture = new CultureInfo("ru-RU");//сервер пишет и читает числа и даты по-русски
        public Task<DateTime> GetServerTimeAsync()
        {
            return Task.Run(() => { return GetServerTime(); });
        }

        public DateTime GetServerTime()
        {
            return DateTime.Parse(getResponse(apiUrl + "getservertime.ashx", Encoding.UTF8), serverCulture);
        }

        public Task<string[]> GetMarketsAsync(string market = "")
        {
            return Task.Run(() => { return GetMarkets(market); });
        }

        /// <summary>
        /// An empty market asks for all markets, otherwise the name is sent as the market query
        /// value; blank lines are dropped.
        /// </summary>
        public string[] GetMarkets(string market = "")
        {
            if (market == "")
                return getResponse(apiUrl + "getmarkets.ashx", Encoding.UTF8).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            else
                return getResponse(apiUrl + "getmarkets.ashx?market=" + market, Encoding.UTF8).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        public Task<List<MarketTrade>> GetAllPricesAsync()
        {
            // Always asks for all markets, so symbols come back without an @market suffix.
            return Task.Run(() => { return GetAllPrices(""); });
        }

        /// <summary>
        /// Each line is read as symbol;price. With a market given, the name passed to MarketTrade
        /// becomes symbol@market: the line "ABC;1,5" with market M gives "ABC@M" priced 1.5, since
        /// ru-RU uses a comma as the decimal separator.
        /// </summary>
        public List<MarketTrade> GetAllPrices(string market = "")
        {
            List<MarketTrade> result = new List<MarketTrade>();

            string mrk = market != "" ? "?market=" + market : "";

            string[] res = getResponse(apiUrl + "gettickers.ashx" + mrk, Encoding.UTF8).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            if (market == "")
            {
                for (int i = 0; i < res.Length; i++)
                {
                    string[] symbols = res[i].Split(';');
                    result.Add(new MarketTrade(symbols[0]));
                    result[result.Count - 1].lastPrice = decimal.Parse(symbols[1], serverCulture);
                }
            }
            else 
            {
                for (int i = 0; i < res.Length; i++)
                {
                    string[] symbols = res[i].Split(';');
                    result.Add(new MarketTrade(symbols[0] + "@" + market));
                    result[result.Count - 1].lastPrice = decimal.Parse(symbols[1], serverCulture);
                }
            }

            return result;
        }

        public Task<BinanceKline[]> GetKlinesAsync(MarketTrade market, string timeframe, DateTime? from = null, DateTime? to = null)
        {
            return Task.Run(() => { return GetKlines(market,timeframe,from,to); });
        }

        /// <summary>
        /// from and to are sent only when set; each returned line becomes one candle, kept in the
        /// order the server sent it.
        /// </summary>
        public BinanceKline[] GetKlines(MarketTrade market, string timeframe, DateTime? from = null, DateTime? to = null)
        {
            int minutes = getMinutesFromTimeFrame(timeframe);

            Dictionary<string, object> par = new Dictionary<string, object> { { "market", market.Market }, { "symbol", market.Symbol }, { "timeframe", timeframe } };            

            if (from != null)
                par.Add("from", ((DateTime)from).ToString(serverCulture));

            if (to != null)
                par.Add("to", ((DateTime)to).ToString(serverCulture));            

            string[] res = getAPI(@"getcandles", par);

            BinanceKline[] result = new BinanceKline[res.Length];
            for (int i = 0; i < res.Length; i++)
            {
                result[i] = ParseCandle(res[i], minutes);
            }
            return result;
        }

        /// <summary>
        /// Asks the server for a single candle and parses the first line; an empty reply throws.
        /// </summary>
        public BinanceKline LastKline(MarketTrade market, string timeframe)
        {
            BinanceKline result = new BinanceKline();

            int minutes = getMinutesFromTimeFrame(timeframe);

            Dictionary<string, object> par = new Dictionary<string, object> { { "market", market.Market }, { "symbol", market.Symbol }, { "timeframe", timeframe }, { "count", 1 } };

            string[] res = getAPI(@"getcandles", par);

            result = ParseCandle(res[0],minutes);

            return result;
        }

        /// <summary>
        /// Expects open;close;high;low;openTime;volume. CloseTime falls one second before the next
        /// candle starts: openTime 10:00 with mins 60 gives 10:59:59.
        /// </summary>
        public BinanceKline ParseCandle(string candle, int mins)
        {
            string[] pars = candle.Split(';');
            BinanceKline result = new BinanceKline();
            result.Open = decimal.Parse(pars[0], serverCulture);
            result.Close = decimal.Parse(pars[1], serverCulture);
            result.High = decimal.Parse(pars[2], serverCulture);
            result.Low = decimal.Parse(pars[3], serverCulture);
            result.OpenTime = DateTime.Parse(pars[4], serverCulture);
            result.CloseTime = DateTime.Parse(pars[4], serverCulture).AddMinutes(mins).AddSeconds(-1);
            result.Volume = decimal.Parse(pars[5], serverCulture);
            return result;
        }

        /// <summary>
        /// Joins the parameters as key=value pairs with '&amp;' in the dictionary's enumeration
        /// order, e.g. market=M&amp;symbol=S&amp;timeframe=1h. It appends them to method plus
        /// ".ashx?" and returns the non-empty response lines. Values are written with their default
        /// ToString.
        /// </summary>
        public string[] getAPI(string method, Dictionary<string, object> parameters)
        {
            List<string> pars = new List<string>();

            foreach (string item in parameters.Keys)
                pars.Add(item + "=" + parameters[item]);

            string args = "";

            for (int i = 0; i < pars.Count; i++)
            {
                args += pars[i];
                if (pars.Count - 1 > i)
                    args += "&";
            }
                    
            string[] res = getResponse(apiUrl + method + ".ashx?" + args, Encoding.UTF8).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);            

            return res;
        }

        /// <summary>
        /// Reads the body in chunks into a StringBuilder until Read returns 0. Timeout is in
        /// milliseconds, so the request may take about 16.7 minutes.
        /// </summary>
        public string getResponse(string uri, Encoding encoding)
        {
            var sb = new StringBuilder();
            byte[] buf = new byte[10240000];
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Timeout = 1000000;
            var response = (System.Net.HttpWebResponse)request.GetResponse();
            try
            {
                var resStream = response.GetResponseStream();
                int count = 0;
                do
                {
                    count = resStream.Read(buf, 0, buf.Length);
                    if (count != 0)
                    {
                        sb.Append(encoding.GetString(buf, 0, count));
                    }
                }
                while (count > 0);            
            }
            finally
            {
                // Runs even when reading throws, so the response is closed on every path after
                // GetResponse succeeds.
                response.Close();//и его поток - соединение освобождается и при ошибке чтения
            }
            return sb.ToString();
        }

        /// <summary>
        /// The last character is the unit and the rest is the count: "15m" gives 15, "4h" gives 240
        /// and "1d" gives 1440. Any other unit keeps the default of 5, and an empty string or a
        /// non-numeric count throws.
        /// </summary>
        public int getMinutesFromTimeFrame(string timeFrame) 
        {
            int minutes = 5;
            string d = timeFrame[timeFrame.Length - 1].ToString();
            int count = int.Parse(timeFrame.Replace(d, ""));
            if (d == "m") minutes = count;
            if (d == "h") minutes = count * 60;
            if (d == "d") minutes = count * 1440;
            return minutes;
        }
    }
}

/*
 * Holds a trading symbol and its market, serializable, and converts both to and from the
 * "symbol@market" text form.
 */
using System;
using System.Windows.Forms;

namespace EasyForecast
{
    [Serializable]
    public class MarketTrade
    {
        public string Symbol;
        public string Market;
        public decimal lastPrice;
        public MarketTrade(string symbol, string market)
        {
            this.Symbol = symbol;
            this.Market = market;
        }

        public MarketTrade(string symbol)
        {
            // Text without '@' makes d[1] throw IndexOutOfRangeException; "A@B@C" keeps only "A"
            // and "B".
            var d = symbol.Split('@');
            this.Symbol = d[0];
            this.Market = d[1];
        }
        /// <summary>
        /// Hides rather than overrides, so only calls made through a MarketTrade-typed reference
        /// reach it.
        /// </summary>
        public new string ToString()
        {
            return this.Symbol + "@" + this.Market;
        }
        private static MarketTrade Parse(string Symbol)
        {
            var d = Symbol.Split('@');
            return new MarketTrade(d[0], d[1]);
        }

    }
}

/*
 * Holds the application's persisted user settings: credentials, chart options, trading pairs,
 * chart splines and the language choice. selTrade keeps the selected pair cached in st and looks
 * it up again through GetTrade when the selected symbol changes. UpdatePrices copies the latest
 * prices from a market snapshot into the matching pairs.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;
using Binance.Net.Objects;
namespace EasyForecast
{
    [Serializable]
    public class Settings
    {
        public Settings()
        {
            chart_settings = new SettingsChart();
        }

        public string login;

        public string password;

        public string pathSavePoint;

        public DateTime fromLoadDate;
        public SettingsChart chart_settings;

        public string API_Key;

        public string API_Secret;

        /// <summary>
        /// NonSerialized keeps this flag, like reboot, out of binary serialization.
        /// </summary>
        [NonSerialized()] public bool autoRefresh;

        public int count_candle_atr;

        public string selectedTrade;

        public List<Trade> trades;

        public Trade st;

        /// <summary>
        /// Refreshes the cache when st is empty or when its symbol no longer matches selectedTrade,
        /// ignoring case. It can still return null if no pair in trades has that symbol.
        /// </summary>
        public Trade selTrade
        {
            get
            {
                if (st == null || st.Symbol.ToString().ToUpper() != selectedTrade.ToUpper()) 
                    st = GetTrade(new MarketTrade(selectedTrade));
                return st;
            }
        }

        /// <summary>
        /// Returns st when its symbol string equals the requested one exactly. Otherwise it
        /// searches trades case-insensitively and returns the first match, or null if there is
        /// none.
        /// </summary>
        public Trade GetTrade(MarketTrade Symbol)
        {
            if (st == null || Symbol.ToString() != st.Symbol.ToString())
            {
                for (int i = 0; i < trades.Count; i++)
                    if (trades[i].Symbol.ToString().ToUpper() == Symbol.ToString().ToUpper()) return trades[i];
            }
            else
                return st;

            return null;
        }
        /// <summary>
        /// A null list is ignored, and so is any price whose symbol matches no pair.
        /// </summary>
        public void UpdatePrices(List<MarketTrade> prices)
        {
            if (prices != null)
            {
                for (int i = 0; i < prices.Count; i++)
                {
                    Trade trd = GetTrade(prices[i]);
                    if (trd != null)
                        trd.lastPrice = prices[i].lastPrice;
                }
            }
        }
        [NonSerialized()]
        public bool reboot = false;

        public List<ChartSpline> chartSplines = new List<ChartSpline>();

        public Language language = new Language();

        public LanguageCollect SelectedLanguage = LanguageCollect.en;
    }

}

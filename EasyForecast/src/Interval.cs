/*
 * Holds a timeframe text in value; countMin always yields 0 and Parse returns an empty string for
 * every interval.
 */
using Binance.Net.Objects;

namespace EasyForecast
{
    public class Interval
    {
        public string value;

        public int countMin
        {
            get 
            {
                int res = 0;                            
                return res;
            }
        }

        public string Parse(KlineInterval interval)
        {
            string parse = "";            
            return parse;
        }
    }
}

using System.Drawing;

namespace EasyForecast
{
    /// <summary>
    /// Вариант прогноза следующего паттерна (строка таблицы прогноза)
    /// </summary>
    public class ForecastSnippet
    {
        public Color color { get; set; }
        public int pattern { get; set; }
        /// <summary>
        /// Share of this next pattern among all continuations of the prefix, in percent, truncated
        /// to an integer.
        /// </summary>
        public int forecast_percent { get; set; }
        public int cases { get; set; }
        public int count { get; set; }
        public int forecast_candlepercent { get; set; }
        public bool Green { get; set; }
        /// <summary>
        /// Per-weekday shares of the cases in percent. Each value is truncated, so the seven may
        /// add up to less than 100.
        /// </summary>
        public int Пн { get; set; }
        public int Вт { get; set; }
        public int Ср { get; set; }
        public int Чт { get; set; }
        public int Пт { get; set; }
        public int Сб { get; set; }
        public int Вс { get; set; }
    }
}

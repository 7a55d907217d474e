/*
 * Serializable record of a period, a price value and a list of dates.
 */
using System;
using System.Collections.Generic;

namespace EasyForecast
{
    [Serializable]
   public class Level
    {
        public int Period;
        public decimal Value;
        public List<DateTime> dates;
    }
}

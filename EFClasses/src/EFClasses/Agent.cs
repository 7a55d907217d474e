using System;
using System.Collections.Generic;
using Binance.Net.Objects;

namespace EFClasses
{
    [Serializable]
    public class Agent// торговая стратегиия
    {
        public bool freeze;// состояние агента - замороженый(не работает/не выполняет операции  торговли)
        
        public string name;
        public string description;

        public string symbol;//вип BINANCE
        public string timeFrame;// таймфрейм
        public string uniqueID;// уникальный айди
        public int id;//присваивается последовательно при добавлении агента на сервер
        
        public bool select;// выделен в люсит агентов
        public bool check;// выделен в люсит агентов

        public bool isCalculated; //расчитан

        public decimal depo;
        public decimal balance;
        public bool inMarket;
        public bool isLong; // если нет позиции(в маркете) - то = нетрал
        public decimal quote;

        public List<BinanceOrder> open_orders;// открытые ордера
        public List<BinanceTrade> history_orders;// все сделки
        
        public List<ConditionItem> Conditions = new List<ConditionItem>();

        static Random rand = new Random();//один на всех: агенты, созданные подряд, получают разные айди
        
        public Agent()
        {
            // Always 10 characters here, so the random length of GetUniqueID is not used by this
            // constructor.
            uniqueID = GetUniqueID(10);
            freeze = false;
            isCalculated = false;
            name = "";
        }

        /// <summary>
        /// Random letters and digits from a 62-character set. -1 picks a length from 5 to 24,
        /// because the upper bound of Random.Next is exclusive.
        /// </summary>
        string GetUniqueID(int lenght = -1)
        {
            string result = "";

            if (lenght == -1)
                lenght = rand.Next(5, 25);

            string ch = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM0123456789";

            // rand.Next(0, ch.Length) never reaches ch.Length, so the index is always in range.
            for (int i = 0; i < lenght; i++)  result = result + ch[rand.Next(0, ch.Length)];

            return result;
        }
    }
}

using System;

namespace EasyForecast
{
    /// <summary>
    /// Класс описывает объединение паттерно в собирательный класс
    /// </summary>
   public class LegsUnion
    {
        /// <summary>
        /// Объединятест только совпадающие паттерны
        /// </summary>
       public string pattern;
        /// <summary>
        /// Коло  ног в паттерне
        /// </summary>
       public int num_legs;
        /// <summary>
        /// Должно быть кол-во совпадений. если > 0 то произошло обединение паттернов с одинаковым количеством ног и комбинацией ног
        /// </summary>
       public int num_cases;

        /// <summary>
        /// This is the denominator for percent. At zero or below, percent reports 0 instead of
        /// dividing.
        /// </summary>
        public int all_cases;
       
        /// <summary>
        /// Процентное соотношение объединенного паттерна к множеству парттернов с такой же комбинацией ног
        /// </summary>
       public int percent
        {
            get
            {
                // Integer division truncates, so 3 cases out of 7 give 300 / 7 = 42, not 43. A
                // num_cases above 21474836 overflows int when multiplied by 100.
                if(all_cases>0)
                 return num_cases * 100 / all_cases;
                return 0;
            }
        }
        /// <summary>
        /// Сумма передвижений паттернов
        /// </summary>
       public double Lenght;
        /// <summary>
        /// Продолжительность паттерна в часах
        /// </summary>
       public System.TimeSpan Duration;
        /// <summary>
        /// Кол-во сщечей в паттерне
        /// </summary>
       public int countCandles;

        public DateTime Time;
        /// <summary>
        /// Значение цены парттерна
        /// </summary>
       public decimal Value;
    }
}

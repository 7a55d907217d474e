/*
 * Records the pattern and indicator readings captured for a trade and turns them into
 * semicolon-separated journal rows. JournalItem.ToString combines those stored readings with a
 * position and one exchange order to produce a 45-field row. Journal.Header produces the matching
 * 45-field title row, so the two must keep the same column order. Journal keeps the items in a
 * list, and GetItem finds one by its id. Whether an order fills the entry columns or the exit
 * columns depends on how its side compares with the position's side.
 */
using Binance.Net.Objects;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace EasyForecast
{
    [Serializable]
    public class JournalItem
    {
        /// <summary>
        /// Key that Journal.GetItem matches against; nothing here enforces uniqueness, so with
        /// duplicates the earliest item in the list wins.
        /// </summary>
        public long id;

        public string Symbol;

        public string timeFrame;

        public string Side;

        public DateTime dateEnter;

        public string BluePattern;

        public int BlueForecast_percent;

        public int BlueLegWay_percent;

        public string RedPattern;

        public int RedForecast_percent;

        public int RedLegWay_percent;

        public string YellowPattern;

        public int YellowForecast_percent;

        public double RSIValue;

        public string RSIRedPattern;

        public int RSIRedForecast_percent;

        public int RSIRedLegWay_percent;

        public string RSIYellowPattern;

        public int RSIYellowForecast_percent;

        public double ATRValue;

        public string ATRRedPattern;

        public int ATRRedForecast_percent;

        public int ATRRedLegWay_percent;

        public string ATRYellowPattern;

        public int ATRYellowForecast_percent;

        public int moonDay;

        public decimal StopLoss;

        /// <summary>
        /// Builds one row in the column layout of Journal.Header; this is an overload taking two
        /// arguments, not an override of object.ToString. Symbol, side and entry date come from the
        /// order and the position rather than from this item's own Symbol, Side and dateEnter
        /// fields. Numbers and dates go through the current culture's ToString, so their format
        /// follows the machine's regional settings.
        /// </summary>
        public string ToString(TradingPosition position, BinanceOrder order)
        {
            string str = "";
            // Slots 41 to 44 are never assigned and stay null, which concatenates as empty text,
            // so every row still has 45 semicolon-terminated fields like the header.
            string[] arrFullValue = new string[45];
            arrFullValue[0] = order.OrderId.ToString(); //№ сделки
            arrFullValue[1] = order.Symbol;             //Инструмент
            arrFullValue[2] = this.timeFrame;           //TimeFrame
            arrFullValue[3] = position.Side;            //Поза
            arrFullValue[4] = position.Date.ToString(); //Дата входа
            //H4
            arrFullValue[5] = this.BluePattern;         //Синий паттерн
            arrFullValue[6] = this.BlueForecast_percent.ToString(); //% последней цифры
            arrFullValue[7] = this.BlueLegWay_percent.ToString();   //% пройденого пути
            //H1
            arrFullValue[8] = this.RedPattern;      //Красный Паттерн
            arrFullValue[9] = this.RedForecast_percent.ToString(); //% последней цифры
            arrFullValue[10] = this.RedLegWay_percent.ToString();   //% пройденого пути
            //H24
            arrFullValue[11] = this.YellowPattern;      //Желтый паттер
            arrFullValue[12] = this.YellowForecast_percent.ToString(); //% последней цифры
            //RSI
            arrFullValue[13] = this.RSIValue.ToString();     //Значение RSI
            arrFullValue[14] = this.RSIRedPattern;           //RSI Красный Паттерн
            arrFullValue[15] = this.RSIRedForecast_percent.ToString(); //% последней цифры
            arrFullValue[16] = this.RSIRedLegWay_percent.ToString();   //% пройденого пути
            arrFullValue[17] = this.RSIYellowPattern;                  //Желтый паттер
            arrFullValue[18] = this.RSIYellowForecast_percent.ToString(); //% последней цифры
            //ATR
            arrFullValue[19] = this.ATRValue.ToString();     //Значение ATR
            arrFullValue[20] = this.ATRRedPattern;           //ATR Красный Паттерн
            arrFullValue[21] = this.ATRRedForecast_percent.ToString(); //% последней цифры
            arrFullValue[22] = this.ATRRedLegWay_percent.ToString();   //% пройденого пути
            arrFullValue[23] = this.ATRYellowPattern;                  //Желтый паттер
            arrFullValue[24] = this.ATRYellowForecast_percent.ToString(); //% последней цифры
            //MOON
            arrFullValue[25] = this.moonDay.ToString();      //Лунный день
            //ВХОД В ПОЗУ
            if ((position.Side == "Long" && order.Side == Binance.Net.Objects.OrderSide.Buy) || (position.Side == "Short" && order.Side == Binance.Net.Objects.OrderSide.Sell))
            {
                arrFullValue[26] = order.Time.ToString(); //Дата входа
                arrFullValue[27] = order.Price.ToString(); //Цена входа
                arrFullValue[28] = order.Price.ToString(); //Цена входа
                arrFullValue[29] = order.OriginalQuantity.ToString(); //Кол - во монет
                // Volume is quantity times price rounded to 8 decimals; for example, 0.5 coins at
                // 40000.12 gives 20000.06.
                arrFullValue[30] = Math.Round(order.OriginalQuantity * order.Price, 8).ToString(); //Объем входа

                // Writes "0" when the position has no stop-loss order or its stop price is zero or
                // negative.
                arrFullValue[31] = position.StopLoss != null && position.StopLoss.StopPrice > 0 ? position.StopLoss.StopPrice.ToString() : "0"; //Stop-loss

            }
            //ВЫХОД ИЗ ПОЗЫ
            if ((position.Side == "Long" && order.Side == Binance.Net.Objects.OrderSide.Sell) || (position.Side == "Short" && order.Side == Binance.Net.Objects.OrderSide.Buy))
            {
                arrFullValue[32] = order.Time.ToString(); //Дата выхода
                arrFullValue[33] = order.ClientOrderId;//"Сигнал на выход"       
                arrFullValue[34] = order.Price.ToString(); //Цена выхода, $
                arrFullValue[35] = order.OriginalQuantity.ToString(); //Кол - во монет                
                arrFullValue[36] = Math.Round(order.OriginalQuantity * order.Price, 8).ToString(); //Объем выхода
                // Column 37 is only set when the position was closed by its stop; a trailing stop
                // and a plain stop get different labels, and any other exit leaves the column
                // empty.
                if (position.StopLossComplete)
                {
                    if (position.TralingStop) arrFullValue[37] = "По трейлигстоп";
                    else arrFullValue[37] = "По стоплосс";
                }

                arrFullValue[39] = position.Proffit.ToString(); //Чистый прибыль
                arrFullValue[40] = position.Profitability.ToString() + "%"; //Рент - сть за сделку

            }
            //COMISION
            arrFullValue[38] = position.Fee.ToString() + "%";

            // Every field, including empty and null ones, gets a trailing semicolon, so the row
            // ends with a separator.
            for (int i2 = 0; i2 < arrFullValue.Length; i2++)
            {
                //ИТОГО
                str += arrFullValue[i2] + ";";
            }

            return str;
        }
    }
    [Serializable]
    public class Journal
    {
        /// <summary>
        /// Returns the title row with the same 45 slots as JournalItem.ToString; slots 41 to 44
        /// stay null and become empty columns, so the header and the rows line up field for field.
        /// </summary>
        public string Header()
        {
            string str = "";
            string[] arrHeader = new string[45];
            arrHeader[0] = "№ сделки";
            arrHeader[1] = "Инструмент";
            arrHeader[2] = "TimeFrame";
            arrHeader[3] = "Поза";
            arrHeader[4] = "Дата входа";
            arrHeader[5] = "Синий паттерн";
            arrHeader[6] = "% последней цифры";
            arrHeader[7] = "% пройденого пути";
            arrHeader[8] = "Красный Паттерн";
            arrHeader[9] = "% последней цифры";
            arrHeader[10] = "% пройденого пути";
            arrHeader[11] = "Желтый паттер";
            arrHeader[12] = "% последней цифры";
            arrHeader[13] = "Значение RSI";
            arrHeader[14] = "RSI Красный Паттерн";
            arrHeader[15] = "% последней цифры";
            arrHeader[16] = "% пройденого пути";
            arrHeader[17] = "Желтый паттер";
            arrHeader[18] = "% последней цифры";
            arrHeader[19] = " % Значение ATR";
            arrHeader[20] = "ATR Красный Паттерн";
            arrHeader[21] = "% последней цифры";
            arrHeader[22] = "% пройденого пути";
            arrHeader[23] = "Желтый паттер";
            arrHeader[24] = "% последней цифры";
            arrHeader[25] = "Лунный день";
            arrHeader[26] = "Дата входа";
            arrHeader[27] = "Цена входа";
            arrHeader[28] = "$\tкурс";
            arrHeader[29] = "Кол - во монет";
            arrHeader[30] = "Объем входа, $";
            arrHeader[31] = "Stop - loss";
            arrHeader[32] = "Дата выхода";
            arrHeader[33] = "Сигнал на выход";
            arrHeader[34] = "Цена выхода, $";
            arrHeader[35] = "Кол - во монет";
            arrHeader[36] = "Объем выхода";
            arrHeader[37] = "Как вышел";
            arrHeader[38] = "Комиссия, %";
            arrHeader[39] = "Чистый прибыль";
            arrHeader[40] = "Рент - сть за сделку, %";
            for (int i = 0; i < arrHeader.Length; i++)
            {
                str += arrHeader[i] + ";";
            }

            return str;
        }
        public List<JournalItem> items = new List<JournalItem>();

        /// <summary>
        /// Linear search through items that returns the first item whose id matches, or null when
        /// none does or the list is empty.
        /// </summary>
        public JournalItem GetItem(long id)
        {
            JournalItem jItem = null;
            for (int i = 0; i < items.Count; i++)
                if (id == items[i].id)
                {
                    jItem = items[i]; break;
                }
            return jItem;
        }
    }
}

// Stand-in for the Binance.Net package (not served): the data types and enums EasyForecast uses.
using System;
using System.Collections.Generic;

namespace Binance.Net.Objects.Spot
{
    // only imported by EasyForecast
    internal class Spot { }
}

namespace Binance.Net.Objects
{
    public enum OrderSide { Buy, Sell }

    public enum OrderType { Limit }

    /// <summary>
    /// Only New and Filled exist in this stub, whereas Binance.Net's OrderStatus also has values
    /// such as PartiallyFilled and Canceled.
    /// </summary>
    public enum OrderStatus { New, Filled }

    public enum KlineInterval { FiveMinutes, FifteenMinutes, ThirtyMinutes, OneHour, FourHour, OneDay }

    [Serializable]
    public class BinanceKline
    {
        public decimal Open;
        public decimal High;
        public decimal Low;
        public decimal Close;
        public decimal Volume;
        public DateTime OpenTime;
        public DateTime CloseTime;
        public DateTime Time { get { return OpenTime; } }
        public bool Green { get { return Close >= Open; } }
        public bool Red { get { return Close < Open; } }

        // индикаторы, которые считает EasyForecast
        public double ATR;
        public double RSI;
        public double CCI;
        public double ADX;
        public int DMARK;
        public double OurATR;
        public double outMACD;
        public double outMACDSignal;
        public double outMACDHist;
        public double SantimentBuy;
        public double SantimentSell;
    }

    [Serializable]
    public class BinanceOrder
    {
        public long OrderId;
        public string ClientOrderId;
        public string Symbol;
        public OrderSide Side;
        public OrderStatus Status;
        public decimal Price;
        public decimal StopPrice;
        public decimal OriginalQuantity;
        public DateTime Time;
    }

    [Serializable]
    public class BinanceTrade
    {
    }

    /// <summary>
    /// This stub holds only Asset, whereas Binance.Net's balance also carries the Free, Locked and
    /// Total amounts.
    /// </summary>
    public class BinanceBalance
    {
        public string Asset;
    }

    public class BinanceAccountInfo
    {
        public List<BinanceBalance> Balances = new List<BinanceBalance>();
    }
}

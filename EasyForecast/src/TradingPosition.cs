using Binance.Net.Objects;
using System;
using System.Collections.Generic;

namespace EasyForecast
{
    /// <summary>
    /// Позиция по активу: ордера входа и выхода, стоп-лосс и результат
    /// </summary>
    [Serializable]
    public class TradingPosition
    {
        public bool Open = true;
        public string Side;//Long или Short
        public DateTime Date;//дата входа
        public decimal Fee;//комиссия, %
        public decimal QuoteComplete;//монет в позиции
        public decimal BaseComplete;//движение базовой валюты
        public BinanceOrder StopLoss;
        public bool StopLossComplete;
        public bool TralingStop;
        public decimal Proffit;
        public decimal Profitability;
        public List<BinanceOrder> orders = new List<BinanceOrder>();
        public Journal journal = new Journal();
        decimal fees;
        decimal enterVolume;

        public TradingPosition(BinanceOrder order, decimal fee)
        {
            Side = order.Side == OrderSide.Buy ? "Long" : "Short";
            Date = order.Time;
            Fee = fee;
        }

        public decimal FreeQuote { get { return QuoteComplete; } }

        public decimal FreeBase { get { return -BaseComplete; } }

        //ордер исполняется по своей цене
        public void Fill(BinanceOrder order)
        {
            bool enter = (Side == "Long") == (order.Side == OrderSide.Buy);
            decimal quantity = enter ? order.OriginalQuantity : Math.Min(order.OriginalQuantity, QuoteComplete);
            decimal volume = quantity * order.Price;
            order.Status = OrderStatus.Filled;
            orders.Add(order);
            QuoteComplete += enter ? quantity : -quantity;
            BaseComplete += enter ? -volume : volume;
            fees += volume * Fee / 100;
            if (enter)
                enterVolume += volume;
            if (QuoteComplete == 0)//позиция закрыта
            {
                Open = false;
                Proffit = (Side == "Long" ? BaseComplete : -BaseComplete) - fees;
                Profitability = Math.Round(100 * Proffit / enterVolume, 2);
            }
        }

        //стоп-лосс исполняется, когда цена его пересекла
        public bool CheckStopLoss(decimal lastPrice)
        {
            if (!Open || StopLoss == null || StopLossComplete || lastPrice == 0)
                return false;
            if ((Side == "Long" && lastPrice <= StopLoss.StopPrice) || (Side == "Short" && lastPrice >= StopLoss.StopPrice))
            {
                StopLossComplete = true;
                StopLoss.OriginalQuantity = QuoteComplete;
                Fill(StopLoss);
                return true;
            }
            return false;
        }
    }
}

/*
 * Serializable pair of a default order type and a limit amount.
 */
using Binance.Net.Objects;
using System;

namespace EasyForecast
{
    [Serializable]
    public class DefaultPostOrder
    {
        public OrderType orderType;
        public decimal Limit_Amount;
    }
}

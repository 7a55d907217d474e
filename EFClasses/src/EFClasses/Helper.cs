/*
 * Computes a moving average of candle closes with the TA-Lib Core functions. The result is stored
 * as two parallel lists: Y for the values and X for the times of the candles each value ends on.
 * FillMovingAverage replaces both lists on each call, so one Helper holds one series at a time.
 */
using System;
using System.Collections.Generic;
using TicTacTec.TA.Library;
using Binance.Net.Objects;

namespace EFClasses
{
    public class Helper
    {
        public List<decimal> Y = new List<decimal>();
        public List<DateTime> X = new List<DateTime>();

        public Helper()
        {
        }

        public void FillMovingAverage(string name, int period, List<BinanceKline> klines, decimal lastPrice)
        {
            Y = new List<decimal>();
            X = new List<DateTime>();

            int outBegIdx = 0;
            int outNbElement = 0;

            // A null first candle is dropped before the arrays are sized, so later indices match
            // the remaining klines.
            if (klines[0] == null)
                klines.RemoveAt(0);

            int cnt = klines.Count;
            double[] inReal = new double[cnt];
            double[] outReal = new double[cnt];

            //важно - последний элемент массива - копируется последний прайс вместо close последней свечи!!!
            for (int i = 0; i < klines.Count; i++)
            {
                if(i == cnt - 1)
                    inReal[i] = Convert.ToDouble(lastPrice);
                else
                    inReal[i] = Convert.ToDouble(klines[i].Close);
            }

            // An unrecognised name runs none of these calls, which leaves outNbElement at 0 and
            // both lists empty.
            if (name == "SMA")
                Core.Sma(0, cnt - 1, inReal, period, out outBegIdx, out outNbElement, outReal);//первый элемент должен быть пустым

            if (name == "EMA")
                Core.Ema(0, cnt - 1, inReal, period, out outBegIdx, out outNbElement, outReal);//первый элемент должен быть пустым

            if (name == "DEMA")
                Core.Dema(0, cnt - 1, inReal, period, out outBegIdx, out outNbElement, outReal);//первый элемент должен быть пустым

            if (name == "TEMA")
                Core.Tema(0, cnt - 1, inReal, period, out outBegIdx, out outNbElement, outReal);//первый элемент должен быть пустым

            if (name == "WMA")
                Core.Wma(0, cnt - 1, inReal, period, out outBegIdx, out outNbElement, outReal);//первый элемент должен быть пустым

            // TA-Lib writes its results from outReal[0], and the first result belongs to input
            // index outBegIdx. For example, SMA with period 10 over 90 closes gives outBegIdx 9
            // and 81 values, the first stamped with klines[9].Time.
            for (int i = outBegIdx; i < outBegIdx + outNbElement; i++)
            {
                if (i - outBegIdx < 0)
                    continue;

                Y.Add(Convert.ToDecimal(outReal[i - outBegIdx]));
                X.Add(klines[i].Time);
            }
        }
    }
}

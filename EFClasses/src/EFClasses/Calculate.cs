/*
 * Decides whether the trading conditions of one type hold on a series of candles.
 * permissionToEnter picks the conditions of the requested type and requires every one of them to
 * pass ConditionCheck. ConditionCheck only evaluates conditions named "Intersection". For those,
 * it builds two moving averages with Helper over the same recent window of klines, then looks for
 * the most recent crossing of the two lines that lies within the condition's candle-back range.
 * Any other name yields false.
 */
using Binance.Net.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EFClasses
{
    public class Calculate
    {
        //мержер сигналов в единое решение
        public bool permissionToEnter(List<BinanceKline> klines, List<ConditionItem> conditions, ConditionType type, bool isLong = true)
        {
            // Starts true, so an empty list, or one with no conditions of the requested type,
            // grants permission.
            bool permission = true;

            for (int ic = 0; ic < conditions.Count; ic++)
            {
                if (conditions[ic].type == type)
                {
                    // The first failing condition of the matching type ends the scan with false;
                    // conditions of other types are skipped.
                    if (this.ConditionCheck(conditions[ic], klines, isLong) == false)
                    {
                        permission = false;
                        break;
                    }
                }
            }

            return permission;
        }

        public bool ConditionCheck(ConditionItem condition, List<BinanceKline> klines, bool isLong = true)
        {
            // Stays false for any condition name not handled below and when there are too few
            // klines.
            bool result = false;

            ///---Intersection
            if (condition.Name == "Intersection")
            {
                // The window is three times the larger period: periods 10 and 30 give 90, so more
                // than 90 klines are needed and the last 90 are used.
                int count = condition.Intersection_SHORT_PERIOD > condition.Intersection_LONG_PERIOD ? condition.Intersection_SHORT_PERIOD * 3 : condition.Intersection_LONG_PERIOD * 3;

                if (klines.Count > count)
                {
                    Helper MIntersection_SHORT = new Helper();
                    // Both averages get the same window and the last candle's close as the live
                    // price, so both series end on the same final candle.
                    MIntersection_SHORT.FillMovingAverage(condition.Intersection_SHORT_NAME, condition.Intersection_SHORT_PERIOD, klines.GetRange(klines.Count - count, count), klines[klines.Count - 1].Close);

                    Helper MIntersection_LONG = new Helper();
                    MIntersection_LONG.FillMovingAverage(condition.Intersection_LONG_NAME, condition.Intersection_LONG_PERIOD, klines.GetRange(klines.Count - count, count), klines[klines.Count - 1].Close);

                    // A longer lookback yields fewer points. commonCount is the shorter length and
                    // x is the difference. When the long series is the shorter one, index i in it
                    // and i + x in the short series refer to the same candle.
                    int commonCount = MIntersection_LONG.X.Count <= MIntersection_SHORT.X.Count ? MIntersection_LONG.X.Count : MIntersection_SHORT.X.Count;
                    int x = MIntersection_LONG.X.Count <= MIntersection_SHORT.X.Count ? MIntersection_SHORT.X.Count - MIntersection_LONG.X.Count : MIntersection_LONG.X.Count - MIntersection_SHORT.X.Count;
                    if (isLong)
                    {
                        if (condition.type == ConditionType.Buy)
                        {
                            // Scans from the newest point back; the distance commonCount - i is 1
                            // for a crossing at the newest point. A crossing closer than
                            // MinCandleBack does not stop the scan, so an older crossing inside
                            // the range can still match.
                            for (int i = commonCount - 1; i > 0; i--)
                            {
                                // Upward cross of the short average: long was above short at the
                                // previous point and is below it now. With commonCount 60, a cross
                                // at i 57 is 3 back and passes with MinCandleBack 1 and
                                // MaxCandleBack 5.
                                if (MIntersection_LONG.Y[i] < MIntersection_SHORT.Y[i + x] && MIntersection_LONG.Y[i - 1] > MIntersection_SHORT.Y[i + x - 1])
                                {
                                    if (commonCount - i >= condition.MinCandleBack)
                                    {
                                        if (commonCount - i <= condition.MaxCandleBack)
                                        {
                                            result = true;
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                        else//sell
                        {
                            for (int i = commonCount - 1; i > 0; i--)
                            {
                                // Downward cross: the short average moves from above the long one
                                // to below it.
                                if (MIntersection_LONG.Y[i] > MIntersection_SHORT.Y[i + x] && MIntersection_LONG.Y[i - 1] < MIntersection_SHORT.Y[i + x - 1])
                                {
                                    if (commonCount - i >= condition.MinCandleBack)
                                    {
                                        if (commonCount - i <= condition.MaxCandleBack)
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else//Short
                    {
                        // For short positions the crossings are mirrored: Buy looks for the
                        // downward cross, and Sell for the upward cross used by a long Buy.
                        if (condition.type == ConditionType.Buy)
                        {
                            for (int i = commonCount - 1; i > 0; i--)
                            {
                                if (MIntersection_LONG.Y[i] > MIntersection_SHORT.Y[i + x] && MIntersection_LONG.Y[i - 1] < MIntersection_SHORT.Y[i + x - 1])
                                {
                                    if (commonCount - i >= condition.MinCandleBack)
                                    {
                                        if (commonCount - i <= condition.MaxCandleBack)
                                        {
                                            result = true;
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                        else//sell
                        {
                            for (int i = commonCount - 1; i > 0; i--)
                            {
                                if (MIntersection_LONG.Y[i] < MIntersection_SHORT.Y[i + x] && MIntersection_LONG.Y[i - 1] > MIntersection_SHORT.Y[i + x - 1])
                                {
                                    if (commonCount - i >= condition.MinCandleBack)
                                    {
                                        if (commonCount - i <= condition.MaxCandleBack)
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ///---Intersection

            return result;
        }
    }
}

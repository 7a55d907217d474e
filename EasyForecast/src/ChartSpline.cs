/*
 * Builds one indicator line for a price chart from a list of candles. Fill turns each candle into
 * a mid price and runs the TA-Lib moving average named by name over it, or, when name is "Moon", a
 * day-based cyclic value. It stores the results as parallel lists: X holds the candle times and Y
 * the values. The settings fields are serializable so a line can be saved and restored, while X
 * and Y are rebuilt by each Fill call. MoonPosit and its helpers turn a calendar date into a
 * position within a repeating cycle.
 */
using Binance.Net.Objects;
using System;
using System.Collections.Generic;
using System.Drawing;
using TicTacTec.TA.Library;

namespace EasyForecast
{
	[Serializable]
	public class ChartSpline
	{
		public bool check;
		/// <summary>
		/// Selects the calculation in Fill and must match one of the exact strings compared there,
		/// otherwise Fill leaves X and Y empty.
		/// </summary>
		public string name;		
		/// <summary>
		/// Lookback length passed to the TA-Lib functions; the Moon branch does not use it.
		/// </summary>
		public int period;
		public Color color;
		public int width;

		/// <summary>
		/// Not stored on serialization; after Fill, Y[i] is the value plotted at time X[i], so the
		/// two lists always grow together.
		/// </summary>
		[NonSerialized]
		public List<decimal> Y = new List<decimal>();

		[NonSerialized]
		public List<DateTime> X = new List<DateTime>();

		public ChartSpline(bool check, string name, int period, Color color, int width)
		{
			this.check = check;
			this.name = name;
			this.period= period;
			this.color = color;
			this.width = width;
		}

		public void Fill(List<BinanceKline> klines,decimal lastPrice)
		{
			if (klines!=null && klines.Count>0)
			{
				Y = new List<decimal>();
				X = new List<DateTime>();

				int outBeg = 0;
				int outCount = 0;
				// A null first candle is removed from the caller's own list before the count is
				// taken, so the arrays below are sized to the remaining candles.
				if (klines[0] == null) klines.RemoveAt(0);
				int count = klines.Count;
				double[] inPoints = new double[count];
				double[] output = new double[count];
				// Each point is the midpoint of the candle's Low and High (Low 10, High 12 gives
				// 11), except the last one, which takes lastPrice so the newest value follows the
				// live price.
				for (int i = 0; i < klines.Count; i++)
					if (i == count - 1)
						inPoints[i] = (double)lastPrice;
					else
						inPoints[i] = (double)(klines[i].Low + klines[i].High) / 2;

				// TA-Lib writes results from output[0] and reports in outBeg the first input index
				// that has a value, e.g. SMA with period 3 over 10 points gives outBeg 2 and
				// outCount 8.
				if (name == "SMA")  TicTacTec.TA.Library.Core.Sma(0, count - 1, inPoints, period, out outBeg, out outCount, output);
				if (name == "EMA") TicTacTec.TA.Library.Core.Ema(0, count - 1, inPoints, period, out outBeg, out outCount, output);
				if (name == "DEMA") TicTacTec.TA.Library.Core.Dema(0, count - 1, inPoints, period, out outBeg, out outCount, output);
				if (name == "TEMA") TicTacTec.TA.Library.Core.Tema(0, count - 1, inPoints, period, out outBeg, out outCount, output);
				if (name == "WMA") TicTacTec.TA.Library.Core.Wma(0, count - 1, inPoints, period, out outBeg, out outCount, output);

				if (name == "Moon")
				{
					var ethalon = new DateTime(2018, 12, 23);
					var bg = klines[0].Time;

					int logsDay = -100;
					for (int x = 0; x < klines.Count; x++)
					{
						DateTime next = klines[x].Time;
						var mDays = 29.0;
						// diff is the number of days from the candle to the fixed reference date,
						// and the integer quotient by 29 strips whole cycles, leaving ostatok as
						// days into the current cycle: diff 60.5 gives devs 2 and ostatok 2.5. For
						// candles after the reference date diff is negative, and so is ostatok.
						var diff = (ethalon - next).TotalDays;
						var devs = (int)diff / (int)mDays;
						var ostatok = ((diff / mDays) - devs) * mDays;
						var logDay = (int)ostatok / 1;
						// Only the first candle of each new whole day of the cycle gets the cosine
						// value; later candles in the same day get -100.
						if (logDay != logsDay)
						{
							logsDay = logDay;
							var alphaZnach = Math.Cos((ostatok / mDays) * 6.28319);
							output[x] = alphaZnach;
						}
						else
							output[x] = -100;												
					}
					// outBeg keeps its initial 0 here, so output[x] pairs with klines[x].
					outCount = klines.Count;//фаза - у каждой свечи
				}

				for (int x = outBeg; x < outBeg + outCount; x++)//значение output[0] - у свечи outBeg
				{
					if (x - outBeg >= 0)
					{
						// Copies outCount values, pairing output[x - outBeg] with the time of
						// candle x.
						Y.Add((decimal)output[x - outBeg]);
						X.Add(klines[x].Time);
					}
				}
			}
		}

		/// <summary>
		/// Converts the date to an integer day number, takes the fractional part of its distance
		/// from a reference day divided by the cycle length, and scales it to days as dlt. Months
		/// are shifted so March is 0 and January and February count as 10 and 11 of the previous
		/// year, e.g. month 2 gives Y = year - 1 and M = 11.
		/// </summary>
		public double MoonPosit(int year, int month, int day)
		{
			double dlt, EL, BetaM, RA; string MFname;
			int Y = year - (int)Math.Floor((12 - month) / 10.0);
			int M = month + 9; if (!(M < 12)) { M -= 12; }
			int YY = (int)Math.Floor(365.25 * (Y + 4712));
			int MM = (int)Math.Floor(30.6 * M + 0.5);
			int KK3 = (int)Math.Floor((Y / 100.0 + 49) * 0.75) - 38;
			int JD = YY + MM + day + 59;
			if (JD > 2299160) { JD -= KK3; }
			double T1 = Normalize((JD - 2451550.1) / 29.530588853);
			dlt = T1 * 29.53;
			MFname = MoonPhaseCalc(dlt);
			T1 = T1 * 2 * Math.PI;
			double SunAG = 6.283185307179586 * Normalize((JD - 2451562.2) / 55.117422);
			EL = 60.4 - 3.3 * Math.Cos(SunAG) - (0.6 * Math.Cos(2 * T1 - SunAG)) - (0.5 * Math.Cos(2 * T1));
			double MAg = 6.283185307179586 * Normalize((JD - 2451565.2) / 83.019283);
			BetaM = (5.1 * Math.Sin(MAg));
			double Mpos = (Normalize((JD - 2451555.8) / 27.321582241));
			RA = 360 * Mpos + (6.3 * Math.Sin(SunAG)) + (1.3 * Math.Sin((2 * T1) - SunAG)) + (0.7 * Math.Sin(2 * T1));
			return dlt;
		}

		/// <summary>
		/// Maps days into the cycle to one of eight labels by fixed thresholds; values below the
		/// first threshold and those from the last one upward share a label.
		/// </summary>
		private string MoonPhaseCalc(double T)
		{
			if (T < 1.84566) return "Новая Луна";
			else if (T < 5.53699) return "Waxing cresent";
			else if (T < 9.22831) return "First quarter";
			else if (T < 12.91963) return "Waxing gibbous";
			else if (T < 16.61096) return "Полная луна";
			else if (T < 20.30228) return "Wanning gibbous";
			else if (T < 23.99361) return "Last quarter";
			else if (T < 27.68493) return "Wanning crescent";
			else return "Новая Луна";
		}

		/// <summary>
		/// Keeps only the fractional part, giving a value in [0, 1) for negative input too: -0.25
		/// becomes 0.75.
		/// </summary>
		private static double Normalize(double v)
		{
			v = v - Math.Floor(v);
			if (v < 0) v = v + 1;
			return v;
		}
	}
}

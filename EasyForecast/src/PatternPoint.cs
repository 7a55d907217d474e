using Binance.Net.Objects;
using System;

namespace EasyForecast
{
    /// <summary>
    /// A plain pair of double coordinates, kept apart from the decimal prices used by PatternPoint.
    /// </summary>
    public class PaintPoint
    {
        public PaintPoint(double X, double Y)
        {
            this.X = X;
            this.Y = Y;
        }
        public double X;
        public double Y;
    }
    /// <summary>
    /// Класс, описываюший вершину паттерна. 
    /// </summary>
    public class PatternPoint
    {
        /// <summary>
        /// Every field keeps its default here, so num_pattern is 0 rather than the -1 that marks a
        /// point with no pattern.
        /// </summary>
        public PatternPoint()
        {
        }
        /// <summary>
        /// num_pattern defaults to -1, which means the point does not belong to any pattern yet.
        /// </summary>
        public PatternPoint(decimal Value, DateTime Time, bool Max, int index, int num_pattern = -1)
        {
            this.Value = Value;
            this.Time = Time;
            this.num_pattern = num_pattern;
            this.Max = Max;
            this.index = index;
        }
        /// <summary>
        /// Цена вершины паттерна. Является одним из значений pattern.pattPNew
        /// </summary>
        public decimal Value;
        /// <summary>
        /// Время вершины паттерна. Является одним из значений pattern.pattT
        /// </summary>
        public DateTime Time;
        /// <summary>
        /// Номер паттерна, которому принадлежит точка, если он есть. Если -1, то ни одному еще не принадлежит.
        /// </summary>
        public int num_pattern;
        /// <summary>
        /// Тип точки. Максимум- true; Минимум - false.
        /// </summary>
        public bool Max;
        /// <summary>
        /// Индекс точки относительно активной формации
        /// </summary>
        public int index;
    }
}

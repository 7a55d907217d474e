/*
 * Describes configurable trading conditions. ConditionItem holds the name, the Buy or Sell role,
 * and the moving-average crossing parameters that Calculate.ConditionCheck reads. ConditionsList
 * seeds a default set of six named items.
 */
using System;
using System.Collections.Generic;

namespace EFClasses
{
    [Serializable]
    public enum ConditionType { Sell, Buy }
    
    [Serializable]
    public class ConditionItem
    {
        public string Name;
        public string Description;
        /// <summary>
        /// Not set by the constructor, so new items default to Sell, the enum's first value.
        /// </summary>
        public ConditionType type;

        // Intersection
        public string Intersection_SHORT_NAME;
        public int Intersection_SHORT_PERIOD;

        public string Intersection_LONG_NAME;
        public int Intersection_LONG_PERIOD;

        /// <summary>
        /// Inclusive bounds on how many points back the crossing may be, counted so that the newest
        /// point is 1.
        /// </summary>
        public int MinCandleBack;
        public int MaxCandleBack;
        // end

        public bool On = true;//состояние условия - выполняется/невыполняется
        public bool delete = false;//Удалить?

        public ConditionItem (string Name, string Description)
        {
            this.Name = Name;
            this.Description = Description;
            On = true;
            delete = false;
        }
    }
    
    [Serializable]
    public class ConditionsList
    {
        public List<ConditionItem> conditions = new List<ConditionItem>();

        public ConditionsList()
        {
            conditions.Add(new ConditionItem("Take proffit", "Take proffit"));
            conditions.Add(new ConditionItem("Patterns", "Patterns"));
            // Of these names only "Intersection" is evaluated by ConditionCheck; the others make
            // it return false.
            conditions.Add(new ConditionItem("Intersection", "Intersection"));
            conditions.Add(new ConditionItem("RSI", "RSI"));
            conditions.Add(new ConditionItem("MACD", "MACD"));
            conditions.Add(new ConditionItem("ATR", "ATR"));
        }
    }
}

/*
 * Serializable chart appearance settings: background colours, ATR toggles, four line layers named
 * h1 to h4, and level options. The constructor gives the layers yellow, red, blue and pink lines,
 * with widths and font sizes that grow from one layer to the next, and switches the fourth layer
 * off. Every field the constructor does not set keeps its type's default.
 */
using System;
using System.Drawing;

namespace EasyForecast
{
    [Serializable]
    public class SettingsChart
    {
        public Color bgchart;
        public Color bgpanel;
        public bool ATRH1;
        public bool ATRH2;
        public bool ATRH3;
        public bool ATRH4;
        public Color h1_line_color;
        public int h1_width;
        public bool h1_calculate;
        public bool h1_draw_lines;
        public bool h1_title;
        public int h1_font_size;

        public Color h2_line_color;
        public int h2_width;
        public bool h2_calculate;
        public bool h2_draw_lines;
        public bool h2_title;
        public int h2_font_size;

        public Color h3_line_color;
        public int h3_width;
        public bool h3_calculate;
        public bool h3_draw_lines;
        public bool h3_title;
        public int h3_font_size;

        public Color h4_line_color;
        public int h4_width;
        public bool h4_calculate;
        public bool h4_draw_lines;
        public bool h4_title;
        public int h4_font_size;

        public bool EnableLevels;
        public int Level1;
        public int Level2;
        public int Level3;
        public int Level4;
        public int Level5;
        public int Indent;
        /// <summary>
        /// ATRH3, ATRH4, the background colours, EnableLevels, the five levels and Indent are not
        /// set here, so they start as false, zero or Color.Empty. For example, h1 draws lines of
        /// width 1 with size 8 text, while h3 uses width 4 and size 16.
        /// </summary>
        public SettingsChart()
        {
            ATRH1 = true;
            ATRH2 = true;

            h1_line_color = Color.Yellow;
            h1_width = 1;
            h1_calculate = true;
            h1_draw_lines = true;
            h1_title = true;
            h1_font_size = 8;

            h2_line_color = Color.Red;
            h2_width = 2;
            h2_calculate = true;
            h2_draw_lines = true;
            h2_title = true;
            h2_font_size = 12;

            h3_line_color = Color.Blue;
            h3_width = 4;
            h3_calculate = true;
            h3_draw_lines = true;
            h3_title = true;
            h3_font_size = 16;

            h4_line_color = Color.Pink;
            h4_width = 6;
            h4_calculate = false;
            h4_draw_lines = false;
            h4_title = false;
            h4_font_size = 20;
        }
    }
}

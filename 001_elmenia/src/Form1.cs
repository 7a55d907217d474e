using System.Windows.Forms;

namespace EasyForecast
{
    public class Form1 : Form
    {
        public Settings glob = null;
        public Functionality func = null;

        public Form1(Settings glob, Functionality func)
        {
            this.glob = glob;
            this.func = func;
        }
    }
}

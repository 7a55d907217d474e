/*
 * Shows a borderless login splash form while settings and the asset list load on a background
 * thread, with a bouncing progress bar. The thread started on Load reads app.settings from the
 * program folder, syncs the stored trades with the assets the client returns, updates prices, then
 * clears the loaded flag. The timer polls that flag on the UI thread and, once it is cleared,
 * unlocks the login panel filled with the saved credentials. A successful authorization writes the
 * entered credentials into the settings and closes with OK, while the Close link closes with
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Binance.Net.Objects.Spot;


namespace EasyForecast
{
    public class StartUp : Form
    {
        #region параметры

        public Functionality func = null;//функционал
        public Settings glob = null;//глобальные настройки
        Thread thread = null;
        /// <summary>
        /// Shared by the worker thread and the timer: true while tick is loading, then the timer
        /// stops animating and unlocks the login panel.
        /// </summary>
        bool loaded = true;
        /// <summary>
        /// Progress bar position i and step d: at 100 d becomes -1, so the value runs 100, 99, … 0
        /// and then climbs again.
        /// </summary>
        int i = 0;
        int d = 1;
        #endregion
        public StartUp(Functionality func)
        {
            InitializeComponent();
            this.func = func;
            func.CalibrateDateTime();
        }
        #region первая загрузка

        private void StartUp_Load(object sender, EventArgs e)
        {
            this.Text += " " + func.version;
            // tick takes an object so it fits the parameterized thread start; Start() with no
            // argument passes null.
            thread = new Thread(tick);
            thread.Start();
        }
        #endregion
        private void tick(Object obj)
        {
            loaded = true;
            glob = func.Load(System.IO.Path.Combine(Application.StartupPath, "app.settings"));//загружаем настройки
            //получаем список длоступных активов
            List <MarketTrade> allAcssets = func.client.GetAllPrices("");
            // Symbols are matched by their ToString text, and a symbol already stored keeps its
            // existing Trade, so only new assets get a Trade.
            for (int i = 0;i< allAcssets.Count;i++)//добавляем что есть или что появилось
            {
                bool flag = false;
                if (glob.trades == null)
                    glob.trades = new List<Trade>();
                for (int j = 0; j < glob.trades.Count; j++)//ищем актив в имеющихся
                    if (glob.trades[j].Symbol.ToString() == allAcssets[i].ToString())
                    {
                        flag = true;//нашли
                        break;
                    }
                //не нашли - создаем
                if (!flag)
                    glob.trades.Add(new Trade(allAcssets[i], func, glob.chart_settings));
            }
            // Reverse pass: any stored trade whose symbol is no longer among the fetched assets is
            // removed.
            for (int i = 0; i < glob.trades.Count; i++)//удаляем то, чего больше нет
            {
                bool flag = false;
                for (int j = 0; j < allAcssets.Count; j++)//ищем актив в доступных
                    if (glob.trades[i].Symbol.ToString() == allAcssets[j].ToString())
                    {
                        flag = true;//нашли
                        break;
                    }
                if (!flag)//не нашли - удаляем
                {
                    glob.trades.RemoveAt(i);
                    // Step back after RemoveAt so the element shifted into slot i is checked too;
                    // removing index 3 of 5 moves old index 4 to 3.
                    i--;
                }
            }

            glob.UpdatePrices(allAcssets);//получаем актуальные цены
            // Cleared last, so the UI unlocks only after trades and prices are ready.
            loaded = false;
        }
        #region блок программной прогрузки
        private void timer1_Tick(object sender, EventArgs e)
        {
            if(!loaded)
            {
                // A still-disabled panel marks the first tick after loading, so the fields are
                // filled and focused once and later typing is not overwritten.
                if (!panel1.Enabled)
                {
                    textBox5.Text = glob.login;
                    textBox1.Text = glob.password;
                    this.ActiveControl = textBox5;
                }
                panel1.Enabled = true;
                progressBar1.Visible = false;
            }
            else
            {
                if (i == 100) d = -1;
                if (i == 0) d = 1;
                i += d;
                progressBar1.Value = i;
            }
        }
        #endregion
        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }
        #region отработка логина-пароля
        private void button11_Click(object sender, EventArgs e)
        {
            string l = textBox5.Text;
            string p = textBox1.Text;
            // Only the exact reply "OK" counts as success; anything else shows the error label,
            // clears the password and focuses it.
            if (func.Authotorization(l,p) == "OK")
            {
                glob.login = textBox5.Text;
                glob.password = textBox1.Text;
                // A form shown as a dialog returns this result to its caller.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                label2.Visible = true;
                textBox1.Text = "";
                ActiveControl = textBox1;
            }
        }
        #endregion
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void textBox5_TextChanged(object sender, EventArgs e)
        {
            check();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            check();
        }
        private void check()
        {
            // Enabled only when both fields have more than 5 characters: 6 and 6 enable it, while
            // 5 in either field disables it.
            button11.Enabled = !(textBox1.Text.Length <= 5 || textBox5.Text.Length <= 5);
        }

        #region элементы формы
        private PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;
        private ProgressBar progressBar1;
        private Panel panel1;
        private TextBox textBox1;
        private TextBox textBox5;
        private Button button11;
        private Label label1;
        private Label label7;
        private LinkLabel linkLabel1;
        private Label label2;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The login panel and button start disabled, and timer1 starts enabled at a 1 ms interval,
        /// so the progress animation runs from construction until loading ends.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartUp));
            pictureBox1 = new PictureBox();
            timer1 = new System.Windows.Forms.Timer(components);
            progressBar1 = new ProgressBar();
            panel1 = new Panel();
            label2 = new Label();
            linkLabel1 = new LinkLabel();
            label1 = new Label();
            label7 = new Label();
            textBox1 = new TextBox();
            textBox5 = new TextBox();
            button11 = new Button();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            //картинка
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(333, 229);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 1;
            pictureBox1.TabStop = false;
            pictureBox1.Click += pictureBox1_Click;
            //таймер
            timer1.Enabled = true;
            timer1.Interval = 1;
            timer1.Tick += timer1_Tick;
            //прогресс
            progressBar1.Location = new Point(0, 252);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(648, 10);
            progressBar1.Step = 1;
            progressBar1.Style = ProgressBarStyle.Continuous;
            progressBar1.TabIndex = 2;
            //панель входа
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(label2);
            panel1.Controls.Add(linkLabel1);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(label7);
            panel1.Controls.Add(textBox1);
            panel1.Controls.Add(textBox5);
            panel1.Controls.Add(button11);
            panel1.Enabled = false;
            panel1.Location = new Point(352, 13);
            panel1.Name = "panel1";
            panel1.Size = new Size(282, 228);
            panel1.TabIndex = 3;
            //ошибка входа
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI Light", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
            label2.ForeColor = Color.LightCoral;
            label2.Location = new Point(76, 186);
            label2.Name = "label2";
            label2.Size = new Size(145, 17);
            label2.TabIndex = 329;
            label2.Text = "Login/password incorrect";
            label2.Visible = false;
            //закрыть
            linkLabel1.AutoSize = true;
            linkLabel1.LinkBehavior = LinkBehavior.HoverUnderline;
            linkLabel1.LinkColor = Color.FromArgb(128, 128, 255);
            linkLabel1.Location = new Point(238, 4);
            linkLabel1.Name = "linkLabel1";
            linkLabel1.Size = new Size(38, 17);
            linkLabel1.TabIndex = 328;
            linkLabel1.TabStop = true;
            linkLabel1.Text = "Close";
            linkLabel1.LinkClicked += linkLabel1_LinkClicked;
            //подпись пароля
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI Light", 12f, FontStyle.Regular, GraphicsUnit.Point, 204);
            label1.ForeColor = Color.DarkGray;
            label1.Location = new Point(7, 100);
            label1.Name = "label1";
            label1.Size = new Size(72, 21);
            label1.TabIndex = 327;
            label1.Text = "Password";
            //подпись логина
            label7.AutoSize = true;
            label7.Font = new Font("Segoe UI Light", 12f, FontStyle.Regular, GraphicsUnit.Point, 204);
            label7.ForeColor = Color.DarkGray;
            label7.Location = new Point(32, 65);
            label7.Name = "label7";
            label7.Size = new Size(47, 21);
            label7.TabIndex = 326;
            label7.Text = "Login";
            //пароль
            textBox1.BackColor = Color.Black;
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.Font = new Font("Segoe UI Light", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox1.ForeColor = Color.Silver;
            textBox1.Location = new Point(85, 98);
            textBox1.Name = "textBox1";
            textBox1.PasswordChar = '⌚';
            textBox1.Size = new Size(129, 29);
            textBox1.TabIndex = 325;
            textBox1.TextChanged += textBox1_TextChanged;
            //логин
            textBox5.BackColor = Color.Black;
            textBox5.BorderStyle = BorderStyle.FixedSingle;
            textBox5.Font = new Font("Segoe UI Light", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox5.ForeColor = Color.Silver;
            textBox5.Location = new Point(85, 63);
            textBox5.Name = "textBox5";
            textBox5.Size = new Size(129, 29);
            textBox5.TabIndex = 324;
            textBox5.TextChanged += textBox5_TextChanged;
            //кнопка входа
            button11.BackColor = Color.SteelBlue;
            button11.Cursor = Cursors.Hand;
            button11.Enabled = false;
            button11.FlatStyle = FlatStyle.Flat;
            button11.Font = new Font("Segoe UI Light", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
            button11.ForeColor = Color.Silver;
            button11.Location = new Point(85, 144);
            button11.Name = "button11";
            button11.Size = new Size(129, 35);
            button11.TabIndex = 323;
            button11.Text = "Log In";
            button11.UseVisualStyleBackColor = false;
            button11.Click += button11_Click;
            //форма
            AutoScaleDimensions = new SizeF(7f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            ClientSize = new Size(646, 256);
            Controls.Add(panel1);
            Controls.Add(progressBar1);
            Controls.Add(pictureBox1);
            Font = new Font("Segoe UI Light", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
            ForeColor = Color.Silver;
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StartUp";
            Opacity = 0.9;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EasyForecast ver";
            Load += StartUp_Load;
            ((ISupportInitialize)pictureBox1).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}

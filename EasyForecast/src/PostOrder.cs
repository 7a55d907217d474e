/*
 * Shows a dialog where the user confirms a limit buy or sell, or a stop-loss, for the selected
 * trade's symbol, and fills the public BinanceOrder with the result. The constructor sets side,
 * symbol and price. Load fills the labels and pre-fills price, amount and total from the active
 * position or from the per-side defaults that earlier confirmations saved. The three text boxes
 * are kept consistent as total = amount × price, and the manualenter flag stops one box's handler
 * from re-triggering the others in a loop. Confirming parses the boxes into the order, saves the
 * amount as the next default and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Binance.Net.Objects;

namespace EasyForecast
{
    public class PostOrder : Form
    {
        /// <summary>
        /// Quote_ holds element 0 and Base_ element 1 of func.DecomposeCurrency for the symbol; the
        /// amount is shown in Quote_, and price and total in Base_.
        /// </summary>
        private string Quote_ { get; set; }
        private string Base_ { get; set; }
        private Label label1;
        private Label label2;
        private Label label7;
        private Label label6;
        private Label label5;
        private TextBox textBox3;
        private Label label4;
        private TextBox textBox2;
        private Label label3;
        private TextBox textBox1;
        private Button button2;
        private LinkLabel linkLabel1;
        public Settings glob = null;
        public Functionality func = null;
        /// <summary>
        /// Only complete once button2_Click has set quantity, price, time and status and closed the
        /// form with DialogResult.OK.
        /// </summary>
        public BinanceOrder order = new BinanceOrder();
        /// <summary>
        /// Set by the constructor; it locks the amount and total boxes and makes the confirmed
        /// price also the stop price.
        /// </summary>
        private bool STOPLOSS = false;
        /// <summary>
        /// Re-entrancy guard: while it is true, the TextChanged handlers skip recalculation, so
        /// writing one box from code does not recompute the box that triggered the write.
        /// </summary>
        private bool manualenter = false;
        private IContainer components = null;

        /// <summary>
        /// Needs glob.selTrade to be set; with STOPLOSS it also dereferences ActivePosition, so a
        /// position must exist.
        /// </summary>
        public PostOrder(Settings glob, Functionality func, double courseY, OrderSide type, bool STOPLOSS)
        {
            this.InitializeComponent();
            this.glob = glob;
            this.func = func;
            this.order.Symbol = glob.selTrade.Symbol.Symbol;
            this.order.Side = type;
            this.order.Price = (decimal)courseY;
            this.Base_ = func.DecomposeCurrency(order.Symbol)[1];
            this.Quote_ = func.DecomposeCurrency(order.Symbol)[0];
            this.STOPLOSS = STOPLOSS;
            // For a stop-loss the amount and total cannot be edited; the amount starts as the
            // position's FreeQuote, and Load later replaces it with QuoteComplete.
            if (STOPLOSS)
            { 
                this.textBox2.Enabled = false;
                this.textBox3.Enabled = false;
                this.textBox2.Text = glob.selTrade.ActivePosition.FreeQuote.ToString();
            }
        }

        private void PostOrder_Load(object sender, EventArgs e)
        {
            this.label1.Text = order.Side.ToString() + " " + this.Quote_;
            this.Text = order.Side.ToString() + " " + this.Quote_;
            if (this.STOPLOSS)
            {
                this.label1.Text = "STOPLOSS " + order.Side.ToString() + " " + this.Quote_;
                this.Text = "STOPLOSS " + order.Side.ToString() + " " + this.Quote_;
            }
            this.label5.Text = func.DecomposeCurrency(order.Symbol)[1];
            this.label6.Text = func.DecomposeCurrency(order.Symbol)[0];
            this.label7.Text = func.DecomposeCurrency(order.Symbol)[1];
            this.button2.Text = order.Side.ToString();
            // Suppresses recalculation while the price and zero values are written; textBox1's
            // handler still runs and marks the box valid and the button enabled.
            this.manualenter = true;
            if (this.order.Side == OrderSide.Buy)
            {
                this.linkLabel1.Text = this.glob.selTrade.BalanceBase.ToString() + " " + this.label5.Text;
                this.textBox1.Text = Math.Round(this.order.Price,8).ToString(); 
                this.textBox2.Text = "0.00000000";
                this.textBox3.Text = "0.00000000";
            }
            if (this.order.Side == OrderSide.Sell)
            {
                // With no position, the available amount is BalanceBase converted at the order
                // price, e.g. 0.5 / 0.01 = 50; a zero price shows 0 instead of dividing.
                if (this.glob.selTrade.ActivePosition == null)
                    this.linkLabel1.Text = (this.order.Price == 0 ? 0 : Math.Round(this.glob.selTrade.BalanceBase / this.order.Price, 8)).ToString() + " " + this.label6.Text;
                else
                    this.linkLabel1.Text = this.glob.selTrade.ActivePosition.FreeQuote.ToString() + " " + this.label6.Text;
                this.textBox1.Text = Math.Round(this.order.Price, 8).ToString();
                this.textBox2.Text = "0.00000000";
                this.textBox3.Text = "0.00000000";
            }

            // Each branch below clears manualenter before writing, so every write propagates:
            // setting the total runs textBox3_TextChanged and derives the amount, and setting the
            // amount runs textBox2_TextChanged and derives the total.
            if (!STOPLOSS)
            { 
                if (this.glob.selTrade.ActivePosition != null && this.glob.selTrade.ActivePosition.QuoteComplete > 0)
                {
                    this.manualenter = false;
                    // On a long position a Buy pre-fills the total with the negated BaseComplete
                    // and a Sell pre-fills the amount with QuoteComplete; a short position mirrors
                    // this.
                    if (this.glob.selTrade.ActivePosition.Side == "Long")
                    {
                        if (this.order.Side == OrderSide.Buy)
                            this.textBox3.Text = (-this.glob.selTrade.ActivePosition.BaseComplete).ToString();
                        else
                            this.textBox2.Text = this.glob.selTrade.ActivePosition.QuoteComplete.ToString();
                    }
                    else
                    {
                        if (this.order.Side == OrderSide.Buy)
                            this.textBox2.Text = this.glob.selTrade.ActivePosition.QuoteComplete.ToString();
                        else
                            this.textBox3.Text = (-this.glob.selTrade.ActivePosition.BaseComplete).ToString();
                    }
                }
                else
                {
                    // With no filled position, this reuses the amount last confirmed for this
                    // side, which button2_Click saves.
                    if (order.Side == OrderSide.Buy)
                        if (glob.selTrade.defaultPostOrder_Buy != null)
                        {
                            this.manualenter = false;
                            this.textBox2.Text = glob.selTrade.defaultPostOrder_Buy.Limit_Amount.ToString();
                        }
                    if (order.Side == OrderSide.Sell)
                        if (glob.selTrade.defaultPostOrder_Sell != null)
                        {
                            this.manualenter = false;
                            this.textBox2.Text = glob.selTrade.defaultPostOrder_Sell.Limit_Amount.ToString();
                        }
                }
            }
            else
            {
                this.manualenter = false;
                // A stop-loss always takes its amount from the position's QuoteComplete.
                this.textBox2.Text = this.glob.selTrade.ActivePosition.QuoteComplete.ToString();
            }
            // Leaves recalculation on for the user's edits, including the case where no branch
            // above cleared the flag.
            this.manualenter = false;
        }

        /// <summary>
        /// A price change recomputes total = amount × price rounded to 8 decimals; e.g. amount 2 at
        /// price 0.5 gives 1. Buy and Sell use the same formula. Commas become dots before
        /// invariant parsing, so values that ToString wrote in a comma-decimal culture parse back,
        /// but text with thousands separators fails.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!manualenter)
                {
                    this.manualenter = true;
                    if (this.order.Side == OrderSide.Buy)
                    {
                        this.textBox3.Text = Math.Round(double.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    if (this.order.Side == OrderSide.Sell)
                    {
                        this.textBox3.Text = Math.Round(double.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    this.manualenter = false;
                }
                // Also reached when manualenter was set, so a box written from code is still
                // marked valid.
                this.textBox1.BackColor = Color.Black;
                this.button2.Enabled = true;
            }
            catch
            {
                // On a parse failure the box is coloured and confirming is disabled until a
                // handler parses successfully again.
                this.textBox1.BackColor = Color.DarkGoldenrod;
                this.manualenter = false;
                this.button2.Enabled = false;
            }
        }

        /// <summary>
        /// An amount change runs the same total update; writing textBox3 fires its handler while
        /// manualenter is set, so the amount is not recomputed back.
        /// </summary>
        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!manualenter)
                {
                    this.manualenter = true;
                    if (this.order.Side == OrderSide.Buy)
                    {
                        this.textBox3.Text = Math.Round(double.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    if (this.order.Side == OrderSide.Sell)
                    {
                        this.textBox3.Text = Math.Round(double.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    this.manualenter = false;
                }
                this.textBox2.BackColor = Color.Black;
                this.button2.Enabled = true;
            }
            catch
            {
                this.textBox2.BackColor = Color.DarkGoldenrod;
                this.manualenter = false;
                this.button2.Enabled = false;
            }
        }

        /// <summary>
        /// A total change derives amount = total / price rounded to 8 decimals; e.g. total 1 at
        /// price 0.25 gives 4.
        /// </summary>
        private void textBox3_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!manualenter)
                {
                    this.manualenter = true;
                    if (this.order.Side == OrderSide.Buy)
                    {
                        this.textBox2.Text = Math.Round(double.Parse(this.textBox3.Text.Replace(',', '.'), CultureInfo.InvariantCulture) / double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    if (this.order.Side == OrderSide.Sell)
                    {
                        this.textBox2.Text = Math.Round(double.Parse(this.textBox3.Text.Replace(',', '.'), CultureInfo.InvariantCulture) / double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                    }
                    this.manualenter = false;
                }
                this.textBox3.BackColor = Color.Black;
                this.button2.Enabled = true;
            }
            catch
            {
                // The edited box is coloured even when the text that failed to parse is in the
                // price box.
                this.textBox3.BackColor = Color.DarkGoldenrod;
                this.manualenter = false;
                this.button2.Enabled = false;
            }
        }

        /// <summary>
        /// Fills in the full available balance. For Buy, the total becomes BalanceBase or the
        /// position's FreeBase, and the amount is derived with the price box. For Sell, the amount
        /// becomes FreeQuote or BalanceBase converted at the order's initial price (not the price
        /// box), and the total is derived. The click is ignored while manualenter is already set.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!manualenter)
            {
                this.manualenter = true;
                if (this.order.Side == OrderSide.Buy)
                {
                    this.textBox3.Text = (glob.selTrade.ActivePosition == null ? glob.selTrade.BalanceBase : glob.selTrade.ActivePosition.FreeBase).ToString();
                    this.textBox2.Text = Math.Round(double.Parse(this.textBox3.Text.Replace(',', '.'), CultureInfo.InvariantCulture) / double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                }
                if (this.order.Side == OrderSide.Sell)
                {
                    this.textBox2.Text = (glob.selTrade.ActivePosition == null ? (this.order.Price == 0 ? 0 : Math.Round(glob.selTrade.BalanceBase / this.order.Price, 8)) : glob.selTrade.ActivePosition.FreeQuote).ToString();
                    this.textBox3.Text = Math.Round(double.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * double.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture), 8).ToString();
                }
                this.manualenter = false;
            }
        }

        /// <summary>
        /// Because KeyPreview is on, Enter pressed in any control goes through the same
        /// confirmation as the button.
        /// </summary>
        private void PostOrder_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) {
                button2_Click(sender, e);
            }
        }

        /// <summary>
        /// Nothing is written until the user answers Yes; parse errors appear in a message box and
        /// the form stays open.
        /// </summary>
        private async void button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("You want to place an " + order.Side.ToString() + " order of " + textBox2.Text + " " + Quote_  + " at a price of " + textBox1.Text + " " + Base_ + " for a sum of " + textBox3.Text + " " + Base_ + "?", "",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    decimal price = decimal.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture);
                    decimal amount = decimal.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture);

                    // Saves the confirmed amount as this side's limit default, which Load
                    // pre-fills next time.
                    if (this.order.Side==OrderSide.Buy)
                    {
                        if (this.glob.selTrade.defaultPostOrder_Buy == null)
                            this.glob.selTrade.defaultPostOrder_Buy = new DefaultPostOrder();
                        this.glob.selTrade.defaultPostOrder_Buy.orderType = OrderType.Limit;
                        this.glob.selTrade.defaultPostOrder_Buy.Limit_Amount = amount;
                    }
                    if (this.order.Side == OrderSide.Sell)
                    {
                        if (this.glob.selTrade.defaultPostOrder_Sell == null)
                            this.glob.selTrade.defaultPostOrder_Sell = new DefaultPostOrder();
                        this.glob.selTrade.defaultPostOrder_Sell.orderType = OrderType.Limit;
                        this.glob.selTrade.defaultPostOrder_Sell.Limit_Amount = amount;
                    }

                    this.order.Time = func.DateTimeServer;
                    // Only amount and price go into the order; the total box is not stored.
                    this.order.OriginalQuantity = decimal.Parse(this.textBox2.Text.Replace(',', '.'), CultureInfo.InvariantCulture);
                    this.order.Price = decimal.Parse(this.textBox1.Text.Replace(',', '.'), CultureInfo.InvariantCulture);
                    this.order.Status = OrderStatus.New;
                    // A stop-loss uses the confirmed price as both the limit price and the stop
                    // price.
                    if (this.STOPLOSS)
                        this.order.StopPrice = this.order.Price;

                    // Closing any other way, such as with the window's close button, leaves
                    // ShowDialog returning Cancel.
                    DialogResult=DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the TextChanged, LinkClicked, Load and KeyDown handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PostOrder));
            this.linkLabel1 = new LinkLabel();
            this.button2 = new Button();
            this.label7 = new Label();
            this.label6 = new Label();
            this.label5 = new Label();
            this.textBox3 = new TextBox();
            this.label4 = new Label();
            this.textBox2 = new TextBox();
            this.label3 = new Label();
            this.textBox1 = new TextBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.linkLabel1.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel1.LinkColor = Color.Silver;
            this.linkLabel1.Location = new Point(174, 9);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new Size(132, 25);
            this.linkLabel1.TabIndex = 264;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "0.00000000 BTC";
            this.linkLabel1.TextAlign = ContentAlignment.MiddleRight;
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // button2
            // 
            this.button2.Cursor = Cursors.Hand;
            this.button2.FlatStyle = FlatStyle.Flat;
            this.button2.Font = new Font("Segoe UI Light", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.button2.ForeColor = Color.Silver;
            this.button2.Location = new Point(95, 144);
            this.button2.Name = "button2";
            this.button2.Size = new Size(127, 39);
            this.button2.TabIndex = 263;
            this.button2.Text = "Buy";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label7.ForeColor = Color.Gainsboro;
            this.label7.Location = new Point(228, 103);
            this.label7.Name = "label7";
            this.label7.Size = new Size(29, 17);
            this.label7.TabIndex = 9;
            this.label7.Text = "BTC";
            this.label7.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label6.ForeColor = Color.Gainsboro;
            this.label6.Location = new Point(228, 75);
            this.label6.Name = "label6";
            this.label6.Size = new Size(29, 17);
            this.label6.TabIndex = 8;
            this.label6.Text = "ZRX";
            this.label6.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label5.ForeColor = Color.Gainsboro;
            this.label5.Location = new Point(228, 47);
            this.label5.Name = "label5";
            this.label5.Size = new Size(29, 17);
            this.label5.TabIndex = 7;
            this.label5.Text = "BTC";
            this.label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox3
            // 
            this.textBox3.BackColor = Color.Black;
            this.textBox3.BorderStyle = BorderStyle.FixedSingle;
            this.textBox3.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textBox3.ForeColor = Color.Silver;
            this.textBox3.Location = new Point(95, 100);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(127, 25);
            this.textBox3.TabIndex = 6;
            this.textBox3.TextChanged += new EventHandler(this.textBox3_TextChanged);
            // 
            // label4
            // 
            this.label4.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label4.ForeColor = Color.Gainsboro;
            this.label4.Location = new Point(9, 101);
            this.label4.Name = "label4";
            this.label4.Size = new Size(80, 20);
            this.label4.TabIndex = 5;
            this.label4.Text = "Total";
            this.label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox2
            // 
            this.textBox2.BackColor = Color.Black;
            this.textBox2.BorderStyle = BorderStyle.FixedSingle;
            this.textBox2.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textBox2.ForeColor = Color.Silver;
            this.textBox2.Location = new Point(95, 72);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(127, 25);
            this.textBox2.TabIndex = 4;
            this.textBox2.TextChanged += new EventHandler(this.textBox2_TextChanged);
            // 
            // label3
            // 
            this.label3.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label3.ForeColor = Color.Gainsboro;
            this.label3.Location = new Point(9, 76);
            this.label3.Name = "label3";
            this.label3.Size = new Size(80, 17);
            this.label3.TabIndex = 3;
            this.label3.Text = "Amount";
            this.label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = Color.Black;
            this.textBox1.BorderStyle = BorderStyle.FixedSingle;
            this.textBox1.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textBox1.ForeColor = Color.Silver;
            this.textBox1.Location = new Point(95, 44);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(127, 25);
            this.textBox1.TabIndex = 2;
            this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
            // 
            // label2
            // 
            this.label2.Font = new Font("Segoe UI Light", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = Color.Gainsboro;
            this.label2.Location = new Point(9, 45);
            this.label2.Name = "label2";
            this.label2.Size = new Size(80, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Price";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI Light", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = Color.WhiteSmoke;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(41, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "Buy";
            // 
            // PostOrder
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.ClientSize = new Size(315, 198);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label4);
            this.Font = new Font("Segoe UI Light", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PostOrder";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Place Order";
            this.Load += new EventHandler(this.PostOrder_Load);
            this.KeyDown += new KeyEventHandler(this.PostOrder_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

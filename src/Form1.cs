using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace QuoteScreensaver
{
    public partial class Form1 : Form
    {
        private Size screenSize;
        private Thread quoteThread;
        private Color quoteTextColor;
        
        private List<string> quotes;
        private string currentQuote = "";

        public Form1()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();

            //Calculate the combined screen size
            screenSize = new Size(0, 0);
            // Widths are summed and the tallest height is taken, which assumes the monitors sit
            // side by side in one row.
            foreach (Screen screen in Screen.AllScreens)
            {
                screenSize.Width += screen.Bounds.Width;
				if (screen.Bounds.Height > screenSize.Height)
				{
					screenSize.Height = screen.Bounds.Height;
				}
            }
            
            //Read Quotes from textfile
            quotes = new List<string>();
            // The current directory is tried first. The system starts a screensaver elsewhere, so
            // without a file there the one beside the screensaver is read.
            string quotesPath = File.Exists("quotes.txt") ? "quotes.txt" : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quotes.txt");
            if (!File.Exists(quotesPath))
            {
                quotes.Add("A quotes file (quotes.txt) was not found, please create one in the same directory as the screensaver");
                currentQuote = "A quotes file (quotes.txt) was not found, please create one in the same directory as the screensaver";
            }
            else
            {
                StreamReader quotesFileReader = new StreamReader(quotesPath);
                string quotesText = quotesFileReader.ReadToEnd();
                quotesFileReader.Close();
                // Quotes are separated by "+++". Empty pieces are dropped, but whitespace and line
                // breaks around each quote are kept.
                quotes.AddRange(quotesText.Split(new[] { "+++" }, StringSplitOptions.RemoveEmptyEntries));
            }

            //Set other params
            quoteTextColor = Color.White;

            // The thread starts before the window handle exists, and its first fade-out calls into
            // the form.
            quoteThread = new Thread(UpdateQuote);
            quoteThread.Start();
            
            Cursor.Hide();
        }

        /// <summary>
        /// Chooses a quote from the quote list at random
        /// </summary>
        /// <returns>The quote chosen</returns>
        public string GetRandomQuote()
        {
            // A new Random is seeded from the clock on every call, so two calls very close
            // together can return the same quote.
            Random quoteChooser = new Random();
            // If the file holds no quote, such as only "+++" separators, there is none to show.
            if (quotes.Count == 0)
            {
                return "";
            }
            // Next's upper bound is exclusive, so this covers every index.
            int quoteNo = quoteChooser.Next(0, quotes.Count);
            return quotes[quoteNo];
        }

        /// <summary>
        /// Fades the current quote out (becomes black)
        /// </summary>
        public void FadeQuoteOut()
        {
            // Steps of 2 from 200 give 100 repaints about 5 ms apart, so each fade takes at least
            // half a second. The value never reaches 0, so the last frame drawn is (2,2,2), not
            // pure black.
            for (int colour = 200; colour > 0; colour = colour - 2)
            {
                quoteTextColor = Color.FromArgb(255, colour, colour, colour);
                if (this.InvokeRequired)
                {
                    // This loop runs on the quote thread, so Refresh has to be marshalled to the
                    // UI thread. Invoke blocks until the repaint is done, which keeps each frame
                    // in step with the sleep.
                    this.Invoke(new UpdateFormDelegate(Refresh));
                }
                else
                {
                    Refresh();
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Fades in the quote (becomes white)
        /// </summary>
        public void FadeQuoteIn()
        {
            for (int colour = 0; colour < 200; colour = colour + 2)
            {
                quoteTextColor = Color.FromArgb(255, colour, colour, colour);
                if (this.InvokeRequired)
                {
                    this.Invoke(new UpdateFormDelegate(Refresh));
                }
                else
                {
                    Refresh();
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Function used by the thread to change the quote periodically
        /// </summary>
        public void UpdateQuote()
        {
            while (true)
            {
                FadeQuoteOut();
                // The swap happens right after the fade-out, while the text is near black, so the
                // new quote is never shown at full brightness before it fades in.
                currentQuote = GetRandomQuote();
                Thread.Sleep(1000);
                FadeQuoteIn();
                Thread.Sleep(15000);
            }
        }

        /// <summary>
        /// Closes the screensaver if a key is pressed
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            Close();
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Draws the current quote
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            Rectangle quoteTextBounds = new Rectangle();
            quoteTextBounds.Location = new Point(0, 0);
            // The text is centred in the form's own client area.
            quoteTextBounds.Size = ClientSize;

            TextRenderer.DrawText(e.Graphics, currentQuote, Font, quoteTextBounds, quoteTextColor, Color.Transparent, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            base.OnPaint(e);
        }

        /// <summary>
        /// Called if the screensaver window is closed, terminates the quote changing process
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (quoteThread != null)
            {
                if (quoteThread.IsAlive)
                {
                    // Abort ends the endless loop, including while it is blocked in Invoke or
                    // Sleep.
                    quoteThread.Abort();
                }
            }
            base.OnClosing(e);
        }

        private delegate void UpdateFormDelegate();
    }
}

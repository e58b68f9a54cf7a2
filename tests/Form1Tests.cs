/*
 * Tests Form1 by showing it in a fresh temporary working directory and reading its private fields
 * by reflection. ShowForm writes the sample pieces as a quotes file joined by "+++" and builds a
 * new form. Dispose closes the form, restores the old directory, and deletes both the temporary
 * directory and any quotes file beside the test binaries. Tests that wait on the quote thread poll
 * with PumpUntil.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuoteScreensaver
{
    // One class, as every test changes the process-wide current directory.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// The pieces keep their spaces and newlines, so the equality check at 97 shows the text is
        /// split on "+++" without trimming. The trailing separator written by ShowForm adds an
        /// empty last piece, and the expected three-item list shows that piece is dropped.
        /// </summary>
        private static readonly string[] Pieces = { "First quote\n", "\n Second quote ", " Third" };
        private static readonly string BesideTheScreensaver = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quotes.txt");
        private readonly string oldDirectory = Environment.CurrentDirectory;
        private Form1 form;

        public Form1Tests()
        {
            // A random directory per test makes the relative "quotes.txt" refer only to this
            // test's file.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The build copies the sample quotes beside the screensaver, where Form1 looks next.
            File.Delete(BesideTheScreensaver);
        }

        public void Dispose()
        {
            if (form != null && !form.IsDisposed)
            {
                form.Close();
            }
            // The test's directory must be read before the current directory is restored, or the
            // old directory would be deleted instead.
            string testDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(testDirectory, true);
            File.Delete(BesideTheScreensaver);
        }

        private void ShowForm(string quotesPath)
        {
            // Closing the earlier form lets one test show several forms in turn.
            if (form != null)
            {
                form.Close();
            }
            // A null path writes nothing, so the form reads whatever file is already in place, or
            // none.
            if (quotesPath != null)
            {
                File.WriteAllText(quotesPath, string.Join("+++", Pieces) + "+++");
            }
            form = new Form1();
            form.Show();
        }

        private T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a misspelt field fails here with a
            // NullReferenceException.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Pumps the form's messages, which the quote thread's Invoke waits on, until the condition holds
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The ten-second cap stops a stuck thread from hanging the run. The final check
            // decides the result, so a timeout fails the assert.
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return condition();
        }

        [Fact]
        public void QuotesAreReadFromTheFileAndSplitOnTheSeparator()
        {
            ShowForm("quotes.txt");
            Assert.Equal(Pieces, Field<System.Collections.Generic.List<string>>("quotes"));
            for (int i = 0; i < 20; i++)
            {
                Assert.Contains(form.GetRandomQuote(), Pieces);
            }

            // Started by the system in another directory, the screensaver reads the file beside it.
            File.Delete("quotes.txt");
            ShowForm(BesideTheScreensaver);
            Assert.Equal(Pieces, Field<System.Collections.Generic.List<string>>("quotes"));

            // A file of separators alone holds no quote to choose.
            File.WriteAllText("quotes.txt", "+++");
            // This reads the separator-only file written just above.
            ShowForm(null);
            Assert.Equal("", form.GetRandomQuote());
        }

        [Fact]
        public void WithoutAQuotesFileTheHintNamingItIsShown()
        {
            ShowForm(null);
            Assert.Contains("quotes.txt", Field<string>("currentQuote"));
            Assert.Contains("quotes.txt", form.GetRandomQuote());
        }

        [Fact]
        public void TheQuoteThreadSwapsInAQuoteAfterItsFadeOut()
        {
            ShowForm("quotes.txt");
            // Straight after Show, no quote has been swapped in yet.
            Assert.Equal("", Field<string>("currentQuote"));
            Assert.True(PumpUntil(() => Field<string>("currentQuote") != ""));
            Assert.Contains(Field<string>("currentQuote"), Pieces);

            // Faded in, the quote stands in the middle of the form, whatever the screens' size.
            Assert.True(PumpUntil(() => Field<Color>("quoteTextColor").R == 198));
            Bitmap image = new Bitmap(form.ClientSize.Width, form.ClientSize.Height);
            form.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
            Rectangle text = Rectangle.Empty;
            // Samples every second pixel. Pixels with red above 100 are taken as text and grown
            // into one bounding rectangle.
            for (int x = 0; x < image.Width; x += 2)
            {
                for (int y = 0; y < image.Height; y += 2)
                {
                    if (image.GetPixel(x, y).R > 100)
                    {
                        text = text.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(text, new Rectangle(x, y, 1, 1));
                    }
                }
            }
            // The text's centre must lie within a tenth of the size from the image's centre. For
            // example, a 1920-wide client allows an offset of up to 192.
            Assert.InRange(text.X + text.Width / 2 - image.Width / 2, -image.Width / 10, image.Width / 10);
            Assert.InRange(text.Y + text.Height / 2 - image.Height / 2, -image.Height / 10, image.Height / 10);
        }

        [Fact]
        public void AKeyPressClosesTheFormAndEndsTheQuoteThread()
        {
            // The thread must be ended by the close, not die of calling into the closed form.
            object fault = null;
            UnhandledExceptionEventHandler onFault = (sender, e) => fault = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += onFault;
            try
            {
                ShowForm("quotes.txt");
                Thread quoteThread = Field<Thread>("quoteThread");
                // Calls the protected handler directly rather than sending a real key.
                typeof(Form1).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyPressEventArgs('a') });
                // The form is already disposed when the call returns, so closing happens inside
                // the handler.
                Assert.True(form.IsDisposed);
                Assert.True(PumpUntil(() => !quoteThread.IsAlive));
                // Any unhandled exception on the quote thread while it ends would have been
                // recorded in fault.
                Assert.Null(fault);
            }
            finally
            {
                AppDomain.CurrentDomain.UnhandledException -= onFault;
            }
        }
    }
}

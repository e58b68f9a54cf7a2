using System;
using System.Diagnostics;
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
        private static readonly string[] Pieces = { "First quote\n", "\n Second quote ", " Third" };
        private readonly string oldDirectory = Environment.CurrentDirectory;
        private Form1 form;

        public Form1Tests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public void Dispose()
        {
            if (form != null && !form.IsDisposed)
            {
                form.Close();
            }
            string testDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(testDirectory, true);
        }

        private void ShowForm(bool withQuotesFile)
        {
            if (withQuotesFile)
            {
                File.WriteAllText("quotes.txt", string.Join("+++", Pieces) + "+++");
            }
            form = new Form1();
            form.Show();
        }

        private T Field<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Pumps the form's messages, which the quote thread's Invoke waits on, until the condition holds
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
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
            ShowForm(true);
            Assert.Equal(Pieces, Field<System.Collections.Generic.List<string>>("quotes"));
            for (int i = 0; i < 20; i++)
            {
                Assert.Contains(form.GetRandomQuote(), Pieces);
            }
        }

        [Fact]
        public void WithoutAQuotesFileTheHintNamingItIsShown()
        {
            ShowForm(false);
            Assert.Contains("quotes.txt", Field<string>("currentQuote"));
            Assert.Contains("quotes.txt", form.GetRandomQuote());
        }

        [Fact]
        public void TheQuoteThreadSwapsInAQuoteAfterItsFadeOut()
        {
            ShowForm(true);
            Assert.Equal("", Field<string>("currentQuote"));
            Assert.True(PumpUntil(() => Field<string>("currentQuote") != ""));
            Assert.Contains(Field<string>("currentQuote"), Pieces);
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
                ShowForm(true);
                Thread quoteThread = Field<Thread>("quoteThread");
                typeof(Form1).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyPressEventArgs('a') });
                Assert.True(form.IsDisposed);
                Assert.True(PumpUntil(() => !quoteThread.IsAlive));
                Assert.Null(fault);
            }
            finally
            {
                AppDomain.CurrentDomain.UnhandledException -= onFault;
            }
        }
    }
}

/*
 * xUnit tests for the TorveLin library. They cover DynamicEvent, which keeps calling handlers
 * after one throws and reports the failure through a static event, and its BeginInvoke, which runs
 * the handler on another thread. They also cover the library's own ThreadPool and its limits, the
 * reflection cache size, and LicenseManager's usage mode. The last test checks
 * DoubleBufferedControl off-screen painting. Tests that touch shared static state undo their
 * changes before returning. The UI test polls through WaitFor so that queued window messages get
 * processed.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TorveLin;
using TorveLin.Controls;
using TorveLin.Licensing;
using Xunit;

namespace TorveLin.Tests
{
    public class TorveLinTests
    {
        /// <summary>
        /// Polls the condition for up to 10 seconds, pumping messages with DoEvents between checks.
        /// It returns quietly on timeout, so a timeout shows up as the caller's following assertion
        /// failing.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void DynamicEventRunsEveryHandlerAndReportsFailures()
        {
            int calls = 0;
            Exception reported = null;
            object reportedSender = null;
            // The test expects reported.InnerException to be the thrown exception, so the event
            // argument carries a wrapper around what the handler threw.
            ExceptionEventHandler onException = delegate(object sender, ExceptionEventArgs e) { reportedSender = sender; reported = e.Exception; };
            EventHandler handlers = delegate { calls++; };
            // The middle handler throws. The expected count of 2 shows the third handler still
            // runs after it.
            handlers += delegate { throw new InvalidOperationException("bad handler"); };
            handlers += delegate { calls++; };
            DynamicEvent.ExceptionOccurred += onException;
            try
            {
                DynamicEvent.Invoke(handlers, this);
            }
            finally
            {
                // Removed in finally so this static subscription cannot leak into other tests,
                // even when Invoke throws.
                DynamicEvent.ExceptionOccurred -= onException;
            }
            Assert.Equal(2, calls);
            Assert.Same(this, reportedSender);
            Assert.IsType<InvalidOperationException>(reported.InnerException);
        }

        [Fact]
        public void DynamicEventBeginInvokeRunsOnThePool()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            Thread caller = Thread.CurrentThread;
            Thread handlerThread = null;
            // handlerThread is written on the other thread and read only after WaitOne succeeds.
            DynamicEvent.BeginInvoke(new EventHandler(delegate { handlerThread = Thread.CurrentThread; done.Set(); }), this);
            Assert.True(done.WaitOne(5000));
            Assert.NotSame(caller, handlerThread);
        }

        [Fact]
        public void ThreadPoolRunsQueuedWorkAndRejectsZeroThreads()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            object seen = null;
            TorveLin.Threading.ThreadPool.Queue(delegate(object state) { seen = state; done.Set(); }, "work");
            Assert.True(done.WaitOne(5000));
            Assert.Equal("work", seen);
            // Zero is rejected for both the thread limit and the queue limit.
            Assert.Throws<ArgumentOutOfRangeException>(() => TorveLin.Threading.ThreadPool.MaximumThreads = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => TorveLin.Threading.ThreadPool.MaximumQueueSize = 0);
        }

        [Fact]
        public void ReflectionCacheSizeRejectsZero()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => DynamicEvent.ReflectionCacheSize = 0);
            // A nonzero size is accepted and read back. The size is then set to 200 before
            // returning, since the setting is static.
            DynamicEvent.ReflectionCacheSize = 300;
            Assert.Equal(300, DynamicEvent.ReflectionCacheSize);
            DynamicEvent.ReflectionCacheSize = 200;
        }

        [Fact]
        public void LicenseManagerFindsMonoToBeANativeHost()
        {
            // Under Mono the process's executable is mono itself, which is no assembly.
            Assert.Equal(LicenseUsageMode.Designtime, LicenseManager.UsageMode);
            Assert.Equal(LicenseUsageMode.Designtime, LicenseManager.CurrentContext.UsageMode);
        }

        /// <summary>
        /// Exists only to expose the protected RecreateHandle to the test.
        /// </summary>
        private sealed class BoxControl : DoubleBufferedControl
        {
            public void Recreate()
            {
                RecreateHandle();
            }
        }

        [Fact]
        public void DoubleBufferedControlPaintsOffScreenAndRaisesSuspendEvents()
        {
            using (Form form = new Form())
            {
                BoxControl control = new BoxControl();
                control.Size = new Size(40, 30);
                Brush fill = Brushes.Red;
                control.PaintOffScreen += delegate(object sender, CancelablePaintEventArgs e)
                {
                    // Fills the left 20 of the control's 40 pixels. Pixel (5,5) should turn red,
                    // while (30,5) keeps BackColor.
                    e.Graphics.FillRectangle(fill, 0, 0, 20, 30);
                };
                bool suspended = false, resumed = false;
                control.PaintingSuspended += delegate { suspended = true; };
                control.PaintingResumed += delegate { resumed = true; };
                form.Controls.Add(control);
                form.Show();

                // Waits until the on-screen bitmap has the control's width and shows the painted
                // colour.
                WaitFor(() => control.OnScreenBitmap.Width == 40 && control.OnScreenBitmap.GetPixel(5, 5).ToArgb() == Color.Red.ToArgb());
                Assert.Equal(Color.Red.ToArgb(), control.OnScreenBitmap.GetPixel(5, 5).ToArgb());
                Assert.Equal(control.BackColor.ToArgb(), control.OnScreenBitmap.GetPixel(30, 5).ToArgb());

                control.SuspendPainting();
                control.ResumePainting();
                // The suspend and resume events may arrive later, so the test waits for both
                // flags.
                WaitFor(() => suspended && resumed);
                Assert.True(suspended);
                Assert.True(resumed);

                // A new window handle, as re-parenting makes, takes up painting again.
                control.Recreate();
                // The paint handler captures fill, so this change decides the colour of the next
                // paint.
                fill = Brushes.Blue;
                control.InvokePaintOffScreen();
                WaitFor(() => control.OnScreenBitmap.GetPixel(5, 5).ToArgb() == Color.Blue.ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), control.OnScreenBitmap.GetPixel(5, 5).ToArgb());
            }
        }
    }
}

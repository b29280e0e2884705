using System;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using TorveLin.Licensing;
using TorveLin.Threading;

namespace TorveLin.Controls
{
	/// <summary>The base control of all controls created within the UI subsystem.</summary>
	[CLSCompliant(false)]
	public abstract class DoubleBufferedControl : Control
	{
		#region Constants
		private const int MaximumGracefulShutdownTime = 500;
		#endregion
		#region Constructors
		/// <summary>Constructs a new control.</summary>
		protected DoubleBufferedControl() : 
			this("TorveLin Multithreaded Control (http://www.controls.example)")
		{}
		/// <summary>Constructs a new control.</summary>
		protected DoubleBufferedControl(string threadName)
		{
			pThreadName = threadName;
			IsPaintingOnSeparateThread = true;

			Size = new Size(100, 100);

			if(Parent == null)
			{
				switch(Platform.HostPlatformID)
				{
					case HostPlatformID.Desktop:
						BackColor = SystemColors.Window;
						pIsUpperLeftCornerAdjusted = false;
						break;
					case HostPlatformID.WindowsCE:
						BackColor = Color.Silver;
						pIsUpperLeftCornerAdjusted = !IsDesignMode;
						break;
					case HostPlatformID.PocketPC:
						BackColor = SystemColors.Window;
						pIsUpperLeftCornerAdjusted = !IsDesignMode;
						break;
					case HostPlatformID.Smartphone:
						BackColor = SystemColors.Window;
						pIsUpperLeftCornerAdjusted = false;
						break;
				}
			}
			else BackColor = Parent.BackColor;
		}
		#endregion
		#region Private Data
		[NonSerialized]
		internal Graphics OffScreenGraphics;
		internal int ControlWidth;
		internal int ControlHeight;
		private Bitmap pOffScreenBitmap = new Bitmap(1, 1);
		private Size pOffScreenBitmapSize = new Size(1, 1);
		private Bitmap pOnScreenBitmap = new Bitmap(1, 1);
		private bool pIsTransparent;
		private Object OffScreenSyncRoot = new Object();
		private Object OnScreenSyncRoot = new Object();
		private bool pIsPaintingSuspended;
		private bool pIsExceptionTextAllowed = true;
		private bool pIsDisposed;
		private Color pBackgroundColor = SystemColors.Window;
		private bool IsRefreshAllowed = true;
		private bool AllowPainting;
		private bool pIsPaintingOnSeparateThread;
		private bool WasPaintingOnSeparateThread;
		[NonSerialized]
		private Thread PaintingThread;
		[NonSerialized]
		private ManualResetEvent PaintingWaitHandle;
		private bool IsPaintingActive;
		[NonSerialized]
		private ManualResetEvent RenderRequestWaitHandle = new ManualResetEvent(false);
		private int RenderRequestIteration;
		private int RenderCurrentIteration;
		private int RenderCompleteIteration;
		private ThreadPriority pThreadPriority = ThreadPriority.Normal; // default
		private string pThreadName;
		private bool pIsUpperLeftCornerAdjusted;
		private bool pIsInitialized;
		private bool NeedNewBitmaps = true;

		/// <summary>Occurs when an unhandled exception is thrown during the paint procedure.</summary>
		public event ExceptionEventHandler ExceptionOccurred;
		/// <summary>Suspends all future rendering caused by paint requests.</summary>
		public event EventHandler PaintingSuspended;
		/// <summary>Resumes all future rendering caused by paint requests.</summary>
		public event EventHandler PaintingResumed;
		/// <summary>
		///		Occurs when the off-screen will need to be painted. For double buffered controls, this
		///		event occurs after PaintOffScreenBackground and before PaintOffScreenAdornments.
		/// </summary>
		/// <remarks>
		///		Setting the Canceled property of the CancelablePaintEventArgs argument to true will stop
		///		the off-screen painting procedure.
		/// </remarks>
		[CLSCompliant(false)]
		public event CancelablePaintEventHandler PaintOffScreen;
		/// <summary>
		///		Occurs when off-screen is to be painted. It provides an opportunity to replace the
		///		background of the control. This event occurs before PaintOffScreen and
		///		PaintOffScreenAdornments.
		/// </summary>
		/// <remarks>
		///		Setting the Canceled property of the CancelablePaintEventArgs argument to true will stop
		///		the off-screen painting procedure.
		/// </remarks>
		[CLSCompliant(false)]
		public event CancelablePaintEventHandler PaintOffScreenBackground;
		/// <summary>
		///		Occurs when off-screen is to be painted. It provides an opportunity to add to the
		///		foreground of the control. This event occurs after PaintOffScreenBackground and PaintOffScreen.
		/// </summary>
		[CLSCompliant(false)]
		public event CancelablePaintEventHandler PaintOffScreenAdornments;
		#endregion
		#region Public Methods and Properties

		public bool IsDesignMode
		{
			get { return TorveLin.Licensing.LicenseManager.CurrentContext.UsageMode == TorveLin.Licensing.LicenseUsageMode.Designtime; }
		}
		/// <summary>
		///		Gets a flag specifying if the current painting subsystem is painting
		///		on a separate thread, and has received a render request.
		/// </summary>
		protected bool IsPaintingAborted
		{
			get { return ((IsPaintingOnSeparateThread) && (RenderRequestIteration > RenderCurrentIteration)); }
		}
		/// <summary>
		///		Property that gets a flag indicated if the object is disposed.
		/// </summary>
		public bool IsDisposed
		{
			get { return pIsDisposed; }
		}
		protected bool IsInitialized
		{
			get { return pIsInitialized; }
		}
		/// <summary>
		///		Resumes all future resume events that would cause off-screen to be repainted.
		/// </summary>
		public void ResumePainting()
		{
			if(!pIsPaintingSuspended) return;

			pIsPaintingSuspended = false;

			OnPaintingResumed();

			InvokePaintOffScreen();
		}
		/// <summary>Invokes the PaintingResumed event.</summary>
		protected virtual void OnPaintingResumed()
		{
			if(PaintingResumed == null) return;

			DynamicEvent.BeginInvoke(PaintingResumed, this);
		}
		/// <summary>
		///		Suspends all painting request from occurring off-screen.
		/// </summary>
		public void SuspendPainting()
		{
			if(pIsPaintingSuspended) return;

			pIsPaintingSuspended = true;

			OnPaintingSuspended();
		}
		/// <summary>Invokes the PaintingSuspended event.</summary>
		protected virtual void OnPaintingSuspended()
		{
			if(PaintingSuspended == null) return;

			DynamicEvent.BeginInvoke(PaintingSuspended, this);
		}
		/// <summary>
		///		Gets and sets a flag indicating if the painting subsystem will be paint
		///		off-screen bitmaps off thread and feed them to the main control thread.
		/// </summary>
		public bool IsPaintingOnSeparateThread
		{
			get { return pIsPaintingOnSeparateThread; }
			set
			{
				if(pIsPaintingOnSeparateThread == value) return;

				if(pIsPaintingOnSeparateThread)
				{
					pIsPaintingOnSeparateThread = false;

					try
					{
						RenderRequestWaitHandle.Set();
					}
					catch(ObjectDisposedException)
					{
						return;
					}

					try
					{
						if((PaintingThread != null) && (!PaintingThread.Join(MaximumGracefulShutdownTime)))
							PaintingThread.Abort();
					}
					catch{}
				}
				else
				{
					try
					{
						pIsPaintingOnSeparateThread = true;

						PaintingThread = new Thread(new ThreadStart(PaintingThreadProc));
						PaintingThread.Priority = pThreadPriority;
						PaintingThread.Name = pThreadName;
						PaintingThread.IsBackground = true;

						if(PaintingWaitHandle == null)
						{
							PaintingWaitHandle = new ManualResetEvent(false);
						}
						else
						{
							PaintingWaitHandle.Reset();
						}

						if(RenderRequestWaitHandle == null)
						{
							RenderRequestWaitHandle = new ManualResetEvent(false);
						}
						else
						{
							RenderRequestWaitHandle.Reset();
						}

						IsPaintingActive = true;

						PaintingThread.Start();

						Thread.Sleep(0);
					}
					catch(ThreadAbortException)
					{
						/*
						 * controls in the serializer
						 * may throw it occassionally
						 */
					}
					catch
					{
						throw;
					}
				}
			}
		}
		/// <summary>
		///		Virtual property that returns the size of the off-screen bitmap in
		///		whatever dimensions needed.
		/// </summary>
		/// <remarks>
		///		Returning a zero width or height will disable painting.
		/// </remarks>
		protected virtual Size OffScreenBitmapSize
		{
			get { return new Size(ControlWidth, ControlHeight); }
		}
		/// <summary>
		///		Virtual property that offsets the placement of the offscreen bitmap
		///		when it is pasted on the on-screen bitmap.
		/// </summary>
		/// <remarks>
		///		Negative coordinates are typical and will result in a cropping effect. 
		///		If you only need a view that is larger than the on-screen control, you may provide a
		///		negative point.
		/// </remarks>
		protected virtual Point OffScreenBitmapOffset
		{
			get { return Point.Empty; }
		}
		/// <summary>
		///		Gets the off-screen, double-buffered bitmap into which the control is painted before
		///		being copied to the screen (visible bitmap).
		/// </summary>
		/// <remarks>Contact technical support before making changes to this bitmap.</remarks>
		public Bitmap OffScreenBitmap
		{
			get { return pOffScreenBitmap; }
		}
		/// <summary>
		///		Gets or sets the priority of the painting thread if it is managed by the control. 
		///		The default value is ThreadPriority.Normal.
		/// </summary>
		public ThreadPriority ThreadPriority
		{
			get { return pThreadPriority; }
			set
			{
				if(pThreadPriority == value) return;
				pThreadPriority = value;
			}
		}
		/// <summary>
		///		Gets or sets the background color in which this control is rendered. 
		///		The default is the system's window color.
		/// </summary>
		public override Color BackColor
		{
			get { return pBackgroundColor; }
			set
			{
				if(pBackgroundColor.Equals(value)) return;

				pBackgroundColor = value;
				pIsTransparent = pBackgroundColor.Equals(Color.Transparent);
				InvokePaintOffScreen();
			}
		}
		#endregion
		#region Internal Methods and Properties
		/// <summary>Waits for a thread to inform the main UI thread to paint off the off-screen bitmap.</summary>
		private void InvokePaintOffScreenInternal(object state)
		{
			InvokePaintOffScreenInternal();
		}
		/// <summary>Waits for a thread to inform the main UI thread to paint off the off-screen bitmap.</summary>
		private bool InvokePaintOffScreenInternal()
		{
			try
			{
				if(!pIsInitialized) return false;

				Size offScreenBitmapSize = OffScreenBitmapSize;

				if(offScreenBitmapSize.Width == 0 || offScreenBitmapSize.Height == 0)
					return false;

				if(((pOffScreenBitmap != null)
					&& ((pOffScreenBitmapSize.Width != offScreenBitmapSize.Width)
					|| (pOffScreenBitmapSize.Height != offScreenBitmapSize.Height)))
					|| (pIsTransparent)) NeedNewBitmaps = true;

				lock(OffScreenSyncRoot)
				{
					if(NeedNewBitmaps)
					{
						if(pOffScreenBitmap != null)
						{
							if(OffScreenGraphics != null) OffScreenGraphics.Dispose();
							pOffScreenBitmap.Dispose();
						}
						pOffScreenBitmap = new Bitmap(offScreenBitmapSize.Width, offScreenBitmapSize.Height);
						OffScreenGraphics = Graphics.FromImage(pOffScreenBitmap);
						pOffScreenBitmapSize = offScreenBitmapSize;
					}

					CancelablePaintEventArgs e = new CancelablePaintEventArgs(OffScreenGraphics,
						new Rectangle(0, 0, ControlWidth, ControlHeight));

					if(IsDisposed) return false;
					OnPaintOffScreenBackground(e);
					if(e.Canceled) return false;
					OnPaintOffScreen(e);
					if(e.Canceled) return false;
					OnPaintOffScreenAdornments(e);

					lock(OnScreenSyncRoot)
					{
						if(NeedNewBitmaps)
						{
							pOnScreenBitmap.Dispose();
							pOnScreenBitmap = new Bitmap(ControlWidth, ControlHeight);
							NeedNewBitmaps = false;
						}

						if(IsDisposed) return true;

						using(Graphics onScreenGraphics = Graphics.FromImage(pOnScreenBitmap))
						{
							onScreenGraphics.Clear(pBackgroundColor);

							lock(OffScreenSyncRoot)
							{
								onScreenGraphics.DrawImage(pOffScreenBitmap,
									OffScreenBitmapOffset.X, OffScreenBitmapOffset.Y);
							}
						}
					}
				}

				InvokeRefresh();

				return true;
			}
			catch(ObjectDisposedException)
			{
			}
			catch(Exception e)
			{
				OnPaintException(e);
			}

			return false;
		}
		/// <summary>
		///		Property that returns a flag specifying if exception text is allowed to be displayed
		///		if an exception is encountered during painting.
		/// </summary>
		public bool IsExceptionTextAllowed
		{
			get { return pIsExceptionTextAllowed; }
			set { pIsExceptionTextAllowed = value; }
		}
		/// <summary>Occurs when an unhandled exception is generated.</summary>
		protected virtual void OnPaintException(Exception exception)
		{
			try
			{
				if(pIsDisposed) return;

				if(pIsExceptionTextAllowed)
				{
					lock(OffScreenSyncRoot)
					{
						if(OffScreenGraphics != null) OffScreenGraphics.Dispose();
						pOffScreenBitmap.Dispose();
						pOffScreenBitmap = new Bitmap(ControlWidth, ControlHeight);
						OffScreenGraphics = Graphics.FromImage(pOffScreenBitmap);
						OffScreenGraphics.Clear(SystemColors.Control);
						SolidBrush solidBrush = new SolidBrush(SystemColors.ControlText);
						Font font = new Font("Tahoma", 7F, FontStyle.Regular);

						try
						{
							OffScreenGraphics.DrawString(exception.ToString(), font, solidBrush,
								new Rectangle(0, 0, ControlWidth, ControlHeight));
						}
						finally
						{
							// Reverse order of disposal
							font.Dispose();
						}
						solidBrush.Dispose();

						lock(OnScreenSyncRoot)
						{
							pOnScreenBitmap.Dispose();
							pOnScreenBitmap = new Bitmap(OffScreenBitmapSize.Width, OffScreenBitmapSize.Height);

							using(Graphics onScreenGraphics = Graphics.FromImage(pOnScreenBitmap))
							{
								onScreenGraphics.DrawImage(pOffScreenBitmap, 0, 0);
							}
						}
					}
				}
				InvokeRefresh();

				// Invoke the delegate list
				if(ExceptionOccurred != null) DynamicEvent.Invoke(ExceptionOccurred,
					this, new ExceptionEventArgs(exception));
			}
				// Catch and release
			catch{}
		}
		/// <summary>
		///		Occurs as a callback method from control.BeginInvoke from the main UI thread to perform the actual
		///		invalidation procedure. This method invokes control.Invalidate().
		/// </summary>
		private void DoInvalidate(object sender, EventArgs e)
		{
			Invalidate();
		}
		/// <summary>
		///		Queues a refresh of the visible portion of the control so that the on-screen bitmap
		///		is pasted to the screen. This method must be called after a painting procedure.
		/// </summary>
		public void InvokeRefresh()
		{
			if(pIsDisposed || !pIsInitialized) return;

			try
			{
				TorveLin.Threading.ThreadPool.Queue(new WaitCallback(InvokeRefreshInternal));
			}
			catch(ObjectDisposedException)
			{}
			catch
			{
				throw;
			}
		}
		/// <summary>
		///		Marshals the refresh over to the main UI thread.
		/// </summary>
		private void InvokeRefreshInternal(object sender)
		{
			try
			{
				Invoke(new EventHandler(InvokeRefreshInternal));
			}
			catch(ObjectDisposedException)
			{}
			catch
			{
				throw;
			}
		}

		private void InvokeRefreshInternal(object sender, EventArgs e)
		{
			try
			{
				if(Visible)
				{
					if(IsRefreshAllowed)
					{
						IsRefreshAllowed = false;
						Refresh();
					}
				}
				else Invalidate(); /* should be faster */
			}
			catch
			{
				throw;
			}
		}
		/// <summary>Creates the off-screen bitmap image.</summary>
		/// <see cref="BeginInvokePaintOffScreen">BeginInvokePaintOffScreen()</see>
		public virtual void InvokePaintOffScreen()
		{
			InvokePaintOffScreenImpl(false);
		}
		/// <summary>
		///		Creates the off-screen bitmap image asynchronously and then calls InvokeRefresh().
		/// </summary>
		public void BeginInvokePaintOffScreen()
		{
			InvokePaintOffScreenImpl(true);
		}
		/// <summary>Creates the off-screen bitmap image.</summary>
		/// <see cref="BeginInvokePaintOffScreen">BeginInvokePaintOffScreen()</see>
		private void InvokePaintOffScreenImpl(bool invokeAsynchronously)
		{
			if(!AllowPainting || pIsDisposed || pIsPaintingSuspended || !pIsInitialized) return;

			if(pIsPaintingOnSeparateThread)
			{
				Interlocked.Increment(ref RenderRequestIteration);
				RenderRequestWaitHandle.Set();
				return;
			}

			if(invokeAsynchronously)
			{
				TorveLin.Threading.ThreadPool.Queue(new WaitCallback(InvokePaintOffScreenInternal));
			}
			else InvokePaintOffScreenInternal();
		}
		/// <summary>
		///		Gets or sets the control's width.
		/// </summary>
		public int Width
		{
			get { return ControlWidth; }
			set
			{
				if(ControlWidth.Equals(value)) return; ControlWidth = value; base.Width = value;
			}
		}
		/// <summary>
		///		Gets or sets the control's size.
		/// </summary>
		public new Size Size
		{
			get { return new Size(ControlWidth, ControlHeight); }
			set
			{
				if(ControlWidth.Equals(value.Width) && ControlHeight.Equals(value.Height))
					return; ControlWidth = value.Width; ControlHeight = value.Height; base.Size = value;
			}
		}
		/// <summary>
		///		Gets or sets the control's height.
		/// </summary>
		public int Height
		{
			get { return ControlHeight; }
			set
			{
				if(ControlHeight.Equals(value)) return; ControlHeight = value; base.Height = value;
			}
		}
		/// <summary>Re-draws the off-screen image.</summary>
		/// <see cref="BeginInvokePaintOffScreen">BeginInvokePaintOffScreen()</see>
		private void PaintingThreadProc()
		{
			try
			{
				/* set the wait handle */
				try
				{
					PaintingWaitHandle.Set();
					PaintingWaitHandle.Reset();
				}
				catch(ObjectDisposedException)
				{
					return;
				}

				// loop
				while(IsPaintingActive && pIsPaintingOnSeparateThread)
				{
					try
					{
						try
						{
							if(PaintingThread.Priority != pThreadPriority) PaintingThread.Priority = pThreadPriority;
							if(RenderRequestIteration == RenderCompleteIteration) RenderRequestWaitHandle.WaitOne();

							if(!IsPaintingActive) break;

							if(AllowPainting)
							{
								RenderCurrentIteration = RenderRequestIteration;

								if(InvokePaintOffScreenInternal())
								{
									RenderCompleteIteration = RenderCurrentIteration;
								}
								else if(!pIsDisposed) Thread.Sleep(MaximumGracefulShutdownTime);
							}
						}
						catch(ObjectDisposedException){break;}
						catch(ThreadAbortException){break;}
						catch(Exception e)
						{
							OnPaintException(e);
						}
					}
					finally
					{
						if((RenderCompleteIteration == RenderCurrentIteration) && !IsDisposed
						&&  (RenderRequestWaitHandle.Handle != (IntPtr)(-1)))
						{
							try
							{
								RenderRequestWaitHandle.Reset();
							}
							catch{}
						}

						// internally sleep for 10 milliseconds
						Thread.Sleep(10);
						// give up the remainder of the current time slice
						Thread.Sleep(0);
					}
				}
			}
			catch{}
			finally
			{
				if(PaintingWaitHandle.Handle != (IntPtr)(-1))
				{
					try
					{
						PaintingWaitHandle.Set();
					}
					catch{}
				}
			}
		}
		#endregion
		#region Protected Methods

		protected override void OnHandleDestroyed(EventArgs e)
		{
			try
			{
				try
				{
					AllowPainting = false;
					WasPaintingOnSeparateThread = IsPaintingOnSeparateThread;
					IsPaintingOnSeparateThread = false;
				}
				catch(ThreadAbortException)
				{}
				catch(Exception exception)
				{
					OnPaintException(exception);
				}
			}
			finally
			{
				base.OnHandleDestroyed(e);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			try
			{
				base.OnHandleCreated(e);

				if(!pIsInitialized)
				{
					// this way if an exception is hit, the control will not throw many exceptions
					try
					{
						OnInitialize();
					}
					catch{}
					finally
					{
						pIsInitialized = true;
						AllowPainting = true; /* initial value */
						NeedNewBitmaps = true;
					}
				}
				else
				{
					// a new handle, as after re-parenting: take up what OnHandleDestroyed stopped
					AllowPainting = true;
					IsPaintingOnSeparateThread = WasPaintingOnSeparateThread;
				}

				BeginInvokePaintOffScreen();
			}
			catch(ThreadAbortException)
			{}
			catch(Exception exception)
			{
				OnPaintException(exception);
			}
		}
		/// <summary>
		///		Gets the on-screen, double-buffered bitmap onto which the off-screen bitmap is painted.
		/// </summary>
		/// <remarks>
		///		For advanced developers only. This property is used internally by the control to paste the
		///		off-screen bitmap to. It can also be used to take a screenshot of the offscreen bitmap.
		/// </remarks>
		public Bitmap OnScreenBitmap
		{
			get { return pOnScreenBitmap; }
		}
		/// <summary>
		///		Occurs when the off-screen image (bitmap) needs to be painted with a new layout.
		/// </summary>
		/// <remarks>
		///		Setting the Canceled property of the CancelablePaintEventArgs argument to true will stop
		///		the off-screen painting procedure.
		/// </remarks>
		protected virtual void OnPaintOffScreen(CancelablePaintEventArgs e)
		{
			if(PaintOffScreen != null) DynamicEvent.Invoke(PaintOffScreen, this, e);
		}
		/// <summary>
		///		Occurs when the off-screen image (bitmap) needs to be painted with a new layout.
		/// </summary>
		/// <remarks>
		///		Setting the Canceled property of the CancelablePaintEventArgs argument to true will stop
		///		the off-screen painting procedure.
		/// </remarks>
		protected virtual void OnPaintOffScreenBackground(CancelablePaintEventArgs e)
		{
			e.Graphics.Clear(pBackgroundColor);

			if(PaintOffScreenBackground != null) DynamicEvent.Invoke(PaintOffScreenBackground, this, e);
		}
		/// <summary>
		///		Occurs when the off-screen image (bitmap) needs to be painted with a new layout.
		/// </summary>
		protected virtual void OnPaintOffScreenAdornments(CancelablePaintEventArgs e)
		{
			if(PaintOffScreenAdornments != null) DynamicEvent.Invoke(PaintOffScreenAdornments, this, e);
		}
		/// <summary>
		///		Occurs when a control is resized.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			ControlWidth = base.Width;
			ControlHeight = base.Height;

			NeedNewBitmaps = true;

			InvokePaintOffScreen();
		}
		/// <summary>
		///		Base control will not call base.OnPaintBackground() because it will cause the control to paint
		///		itself before the current off-screen bitmap is painted.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		/// <summary>Initializes the control when its handle is created.</summary>
		protected virtual void OnInitialize()
		{}
		/// <summary>Paints the on-screen bitmap to the control when the Paint event is thrown internally or the control is refreshed.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				lock(OnScreenSyncRoot)
				{
					if(pIsUpperLeftCornerAdjusted)
					{
						e.Graphics.DrawImage(pOnScreenBitmap,
							new Rectangle(-1, -1, ControlWidth + 1, ControlHeight + 1),
							new Rectangle(0, 0, ControlWidth, ControlHeight), GraphicsUnit.Pixel);
					}
					else e.Graphics.DrawImage(pOnScreenBitmap, 0, 0);
				}
			}
			catch(ArgumentException){}
			catch(Exception ee)
			{
				OnPaintException(ee);
			}
			finally
			{
				IsRefreshAllowed = true;
			}
		}
		/// <summary>
		///		Property that gets/sets if the upper left corner should be adjusted to take into consideration
		///		the unnecessary offset (bug) that the Pocket PC platform encourages.
		/// </summary>
		public bool IsUpperLeftCornerAdjusted
		{
			get { return pIsUpperLeftCornerAdjusted; }
			set
			{
				if(pIsUpperLeftCornerAdjusted == value) return;

				pIsUpperLeftCornerAdjusted = value;

				InvokeRefresh();
			}
		}
		/// <summary>Gets the center location.</summary>
		public Point Center
		{
			get { return new Point((int)(ControlWidth * 0.5), (int)(ControlHeight * 0.5)); }
		}
		/// <summary>Destructor bound to control through Dispose() callback.</summary>
		~DoubleBufferedControl()
		{
			Dispose(false);
		}
		/// <summary>
		///		Disposes of components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(pIsDisposed) return;
			pIsDisposed = true;
			GC.SuppressFinalize(this);

			try
			{
				IsPaintingOnSeparateThread = false;
			}
			catch{}

			if(OffScreenGraphics != null)
			{
				try
				{
					OffScreenGraphics.Dispose();
				}
				catch{}
			}

			if(pOffScreenBitmap != null)
			{
				try
				{
					pOffScreenBitmap.Dispose();
				}
				catch{}
			}

			if(pOnScreenBitmap != null)
			{
				try
				{
					pOnScreenBitmap.Dispose();
				}
				catch{}
			}

			if(PaintingWaitHandle.Handle != (IntPtr)(-1))
			{
				try
				{
					PaintingWaitHandle.Close();
				}
				catch(ObjectDisposedException)
				{}
			}

			if(RenderRequestWaitHandle.Handle != (IntPtr)(-1))
			{
				try
				{
					RenderRequestWaitHandle.Close();
				}
				catch(ObjectDisposedException)
				{}
			}

			// last order of business
			try
			{
				base.Dispose(disposing);
			}
			catch{}
		}
		#endregion
	}
}

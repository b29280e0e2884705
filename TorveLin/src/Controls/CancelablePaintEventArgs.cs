using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorveLin.Controls
{
	/// <summary>Provides a cancelable PaintEventArgs class.</summary>
	[CLSCompliant(false)]
	public sealed class CancelablePaintEventArgs : PaintEventArgs
	{
		public CancelablePaintEventArgs(Graphics graphics, Rectangle clipRectangle) : base(graphics, clipRectangle)
		{}
		private bool pCanceled;
		/// <summary>Gets or sets a flag specifying if the painting procedure should be canceled.</summary>
		public bool Canceled
		{
			get {return pCanceled;}
			set {pCanceled = value;}
		}
	}
}

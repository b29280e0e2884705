using System;

namespace TorveLin.Controls
{
	/// <summary>Represents a method that handles a cancelable paint event.</summary>
	[CLSCompliant(false)]
	public delegate void CancelablePaintEventHandler(object sender, CancelablePaintEventArgs e);
}

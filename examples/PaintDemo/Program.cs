/*
 * Opens a 300 by 230 form filled by a control whose PaintOffScreen handler draws a circle, a
 * rectangle, a line and a caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorveLin.Controls;

namespace PaintDemo
{
    /// <summary>A double-buffered control that paints text and shapes off screen.</summary>
    internal sealed class ShapesControl : DoubleBufferedControl
    {
        public ShapesControl()
        {
            // Subscribing in the constructor routes every off-screen paint through OnPaintShapes.
            PaintOffScreen += OnPaintShapes;
        }

        private void OnPaintShapes(object sender, CancelablePaintEventArgs e)
        {
            e.Graphics.FillEllipse(Brushes.SteelBlue, 20, 20, 120, 120);
            e.Graphics.FillRectangle(Brushes.Orange, 160, 40, 100, 80);
            e.Graphics.DrawLine(new Pen(Color.DarkGreen, 4), 20, 170, 280, 170);
            // The using block disposes the font once the caption is drawn.
            using (Font font = new Font(FontFamily.GenericSansSerif, 14))
                e.Graphics.DrawString("Painted off screen", font, Brushes.Black, 20, 190);
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the message
        /// loop.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Form form = new Form();
            form.Text = "DoubleBufferedControl";
            form.ClientSize = new Size(300, 230);
            ShapesControl control = new ShapesControl();
            // The control matches the client size so that it covers the whole form.
            control.Size = new Size(300, 230);
            form.Controls.Add(control);
            Application.Run(form);
        }
    }
}

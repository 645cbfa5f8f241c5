/*
 * A Panel that draws only through its own paint code, inside WM_PAINT, into an off-screen buffer,
 * which reduces flicker on redraw.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace TalsaZo.UI
{
    public class DoubleBufferedPanel : Panel
    {
        private IContainer components = null;


        public DoubleBufferedPanel()
            : base()
        {
            base.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
            true);
        }

        /// <summary>
        /// The component container is disposed only when it exists and disposal is explicit.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}

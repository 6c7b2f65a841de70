// Stand-in for Microsoft.WindowsCE.Forms, the handheld's forms extras. The on-screen keyboard is a
// device that a desktop has not got: this panel is never shown, so it takes no room on the screen.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
  public class InputPanel
  {
    /// <summary>Never raised: the panel is never shown.</summary>
    public event EventHandler EnabledChanged;

    public bool Enabled { get; set; }

    public Rectangle Bounds
    {
      get { return Rectangle.Empty; }
    }
  }

  public class DocumentListEventArgs : EventArgs
  {
    public string Path { get; set; }
  }
}

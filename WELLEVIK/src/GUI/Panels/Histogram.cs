/*
 * Paints a histogram bitmap shared through Static and registers itself as Static.HistogramPanel so
 * other code can reach it. On resize it disposes that bitmap and, if an HDR image is loaded,
 * rebuilds it from the pinned thumbnail buffer through Static.UpdateHistogram; painting just draws
 * whatever bitmap currently exists.
 */
using System;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
  public class Histogram : Control
  {
    public Histogram()
    {
      InitializeComponent();

      Static.HistogramPanel = this;
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
      // Once an HDR image is loaded, background painting is skipped outside the designer.
      if (DesignMode || Static.HDR == null)
        base.OnPaintBackground(pevent);
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      if (Static.HistogramBitmap == null)
        return;

      e.Graphics.DrawImage(Static.HistogramBitmap, 0, 0);

      base.OnPaint(e);
    }
    protected override unsafe void OnResize(EventArgs e)
    {
      try
      {
        // The rebuild runs only when a bitmap already existed; with none, resizing rebuilds
        // nothing.
        if (Static.HistogramBitmap != null)
        {
          Static.HistogramBitmap.Dispose();
          Static.HistogramBitmap = null;

          if (Static.HDR != null)
          {
            // fixed pins the ThumbnailBuffer field so its address can be passed as BufferHDR**.
            fixed (BufferHDR** ptr = &Static.HDR.ThumbnailBuffer)
              Static.UpdateHistogram(ptr, Static.HDR.ThumbnailBitmap.Size);
          }
        }
      }
      catch
      {
      }

      base.OnResize(e);
    }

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
      components = new System.ComponentModel.Container();
    }

    #region Private
    private System.ComponentModel.IContainer components = null;
    #endregion
  }
}

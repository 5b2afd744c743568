/*
 * Keeps an undo/redo list of parameter snapshots in a list box, each row holding clones of the
 * current and copy parameters. Rows come from Parameters.ParametersChangedEvent and
 * Static.ParameterChangedEvent; adding while an earlier row is selected first drops every later
 * row. Hovering a row applies its parameters as a preview, leaving restores the selected row, and
 * Undo/Redo step the selection by one and apply it. Static.CurrentParameters follows the selected
 * row.
 */
using System;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
  public partial class History : DevExpress.XtraEditors.XtraUserControl
  {
    /// <summary>
    /// Row whose parameters were last applied by hover or selection; -1 lets the next hover over
    /// any row apply again.
    /// </summary>
    private int index = -1;
    /// <summary>
    /// Set while Static_ParameterChangedEvent edits the list, so the selection changes it causes do
    /// not update index.
    /// </summary>
    private bool _Lock = false;

    public History()
    {
      InitializeComponent();

      Static.History = this;
      Static.ParameterChangedEvent += new Static.ParameterEventHandler(Static_ParameterChangedEvent);

      Parameters.ParametersChangedEvent += new EventHandler(Parameters_ParametersChangedEvent);
    }
    public void Undo()
    {
      // A SelectedIndex of 0 is the oldest row and -1 means an empty list, so neither can step
      // back.
      if (_ListBox.SelectedIndex > 0)
      {
        _ListBox.SelectedIndex -= 1;
        Static.CurrentParameters = ((Item)_ListBox.Items[_ListBox.SelectedIndex]).Parameter;

        Item item = (Item)_ListBox.Items[_ListBox.SelectedIndex];
        Parameters.SetValues(item.Parameter, item.CopyParameter);

        if (!_Lock && _ListBox.ItemCount > 1)
        {
          if (index != _ListBox.SelectedIndex)
          {
            index = _ListBox.SelectedIndex;
          }
        }
      }
    }
    public void Redo()
    {
      // With 3 rows and row 1 selected, this moves to row 2; at row 2 nothing happens.
      if (_ListBox.ItemCount > 0 && _ListBox.SelectedIndex < _ListBox.ItemCount - 1)
      {
        _ListBox.SelectedIndex += 1;
        Static.CurrentParameters = ((Item)_ListBox.Items[_ListBox.SelectedIndex]).Parameter;

        Item item = (Item)_ListBox.Items[_ListBox.SelectedIndex];
        Parameters.SetValues(item.Parameter, item.CopyParameter);

        if (!_Lock && _ListBox.ItemCount > 1)
        {
          if (index != _ListBox.SelectedIndex)
          {
            index = _ListBox.SelectedIndex;
          }
        }
      }
    }
    void Parameters_ParametersChangedEvent(object sender, EventArgs e)
    {
      // Nothing is recorded while Parameters.History is set or before an HDR image exists.
      if (!Parameters.History && Static.HDR != null)
      {
        if (_ListBox.ItemCount > 0) 
        {
          Item item = (Item)_ListBox.Items[_ListBox.SelectedIndex];
          // No duplicate row: with the same label, one is added only if the selected row is Modify
          // and the current parameters are not.
          if (item.Text == Language.Current.PresetLabel + ": " + Parameters.Current.ToString() && (Parameters.Current.Modify || !item.Parameter.Modify))
            return;
        }
        else if (SeriesProcess.IsRunning && !SeriesProcess.Pause && SeriesProcess.Parameters != null)
        {
          _ListBox.Items.Add(new Item() { Text = Language.Current.PresetLabel + ": (" + Language.Current.SeriesLabel.ToLower() + ")", Parameter = SeriesProcess.Parameters.Clone(), CopyParameter =  SeriesProcess.Parameters.Clone()});
          _ListBox.SelectedIndex = _ListBox.ItemCount - 1;

          return;
        }

        // Truncates the redo tail: with 5 rows and row 2 selected, rows 4 and 3 go, and the new
        // row lands at index 3.
        if (_ListBox.SelectedIndex < _ListBox.ItemCount - 1)
        {
          _ListBox.Items.BeginUpdate();
          for (int i = _ListBox.ItemCount - 1; i > _ListBox.SelectedIndex; --i)
            _ListBox.Items.RemoveAt(i);
          _ListBox.Items.EndUpdate();
        }

        // Clones keep later edits to the live parameters from changing stored rows.
        _ListBox.Items.Add(new Item() { Text = Language.Current.PresetLabel + ": " + Parameters.Current.ToString(), Parameter = Parameters.Current.Clone(), CopyParameter = Parameters.CurrentCopy.Clone() });
        _ListBox.SelectedIndex = _ListBox.ItemCount - 1;
      }
    }
    void Static_ParameterChangedEvent(string text)
    {
      // Held for the whole handler so SelectedIndexChanged leaves index alone during these edits;
      // null text clears the list.
      _Lock = true;

      if (text != null)
      {
        // "-" or a nonzero mask number reapplies the selected row instead of adding one.
        if (text != "-" && ((Mask.Current.Number == 0)))
        {
           if (_ListBox.SelectedIndex < _ListBox.ItemCount - 1)
          {
            _ListBox.Items.BeginUpdate();
            for (int i = _ListBox.ItemCount - 1; i > _ListBox.SelectedIndex; --i)
              _ListBox.Items.RemoveAt(i);
            _ListBox.Items.EndUpdate();
          }

          _ListBox.Items.Add(new Item() { Text = text, Parameter = Parameters.Current.Clone(), CopyParameter = Parameters.CurrentCopy.Clone() });
          _ListBox.SelectedIndex = _ListBox.ItemCount - 1;
        }
        else if (_ListBox.SelectedIndex != -1)
        {
          // An empty list has no selected row to reapply.
          Item item = (Item)_ListBox.Items[_ListBox.SelectedIndex];
          Parameters.SetValues(item.Parameter, item.CopyParameter);
        }
      }
      else _ListBox.Items.Clear();

      _Lock = false;
    }

    /// <summary>
    /// ToString returns Text, so the list box shows the label.
    /// </summary>
    class Item
    {
      public string Text;
      public Parameters Parameter;
      public Parameters CopyParameter;

      public override string ToString()
      {
        return Text;
      }
    }

    private void _ListBox_MouseMove(object sender, MouseEventArgs e)
    {
      int i = _ListBox.IndexFromPoint(e.Location);
      // IndexFromPoint gives -1 off any row; acting only on entering a new row avoids reapplying
      // on every mouse move.
      if (i != -1 && index != i)
      {
        _ListBox.Refresh();

        Item item = (Item)_ListBox.Items[i];

        // Outside the base image, the current parameters go to Static.SetSourceParameters before
        // the hovered row is applied.
        if (Mask.Current != Mask.BaseImage)
          Static.SetSourceParameters(Parameters.Current);

        Parameters.SetValues(item.Parameter, item.CopyParameter);

        index = i;
      }
    }
    private void _ListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_ListBox.SelectedIndex != -1)
        Static.CurrentParameters = ((Item)_ListBox.Items[_ListBox.SelectedIndex]).Parameter;
      else
        Static.CurrentParameters = null;

      // index only follows the selection when unlocked and with more than one row.
      if (!_Lock && _ListBox.SelectedIndex != -1 && _ListBox.ItemCount > 1)
      {
        if (index != _ListBox.SelectedIndex)
        {
          index = _ListBox.SelectedIndex;
        }
      }
    }

    private void _ListBox_MouseLeave(object sender, EventArgs e)
    {
      // Cleared so hovering the same row again previews it again.
      index = -1;

      if (_ListBox.SelectedIndex != -1)
      {
        Item item = (Item)_ListBox.Items[_ListBox.SelectedIndex];
        Parameters.SetValues(item.Parameter, item.CopyParameter);

        if (Mask.Current != Mask.BaseImage)
          Static.SetSourceParameters(Mask.Current.Parameters);
      }
    }
    private void _ListBox_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
    {
      // Rows after the selection, the redo tail, are greyed out.
      if (e.Index > _ListBox.SelectedIndex)
        e.Appearance.ForeColor = System.Drawing.Color.FromArgb(255, 80, 80, 80);
    }
  }
}

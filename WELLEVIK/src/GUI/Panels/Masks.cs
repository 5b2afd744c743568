/*
 * Shows the base image and the local masks as a vertical stack of rows inside a scrollable black
 * panel. It offers a right-click popup menu and a toolbar to create, copy, clear, delete and
 * invert masks and to pick the painting tools. Add, UpdateMasks and the resize handler share one
 * row formula, a 4-pixel margin plus the row height, to place children and size the panel. Events
 * from Static, Mask, Parameters and Language drive button states, captions and rebuilding of the
 * list. The base image must be the first child, because layout and reset code read Controls[0] and
 * the last child.
 */
namespace WELLEVIK.GUI.Panels
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using DevExpress.Utils;
  using DevExpress.XtraEditors;

  public class Masks: XtraUserControl
  {
    /// <summary>
    /// Holds the Mask rows; every loop in this class casts each child to Mask, so adding any other
    /// control type would make those loops throw InvalidCastException.
    /// </summary>
    private DevExpress.XtraEditors.PanelControl _FlowLayout;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Saved tool check states, restored when a local mask becomes current again. The tools start
    /// disabled, so on the first local-mask selection brush, intelligent selection and show
    /// selection come back checked and the bucket does not.
    /// </summary>
    private bool _PaintBrushChecked = true;
    private bool _IntelligentToolChecked = true;
    private bool _SelectionAreaChecked = true;

    public Masks()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // The base image must be added before the language handler runs below, because that handler
      // calls UpdateMasks, which reads the height of the last child and fails on an empty panel.
      this.Add(Mask.BaseImage);
      _LanguageDataBind.DataSource = Language.CurrentDataBind;
      Language.LanguageChangedEvent += new EventHandler(Language_LanguageChangedEvent);
      // Called directly once so captions, tooltips and layout match the current language before
      // any change event arrives.
      Language_LanguageChangedEvent(null, null);

      // Sets the field to the opposite of the saved setting so the Thumbnails setter below sees a
      // change and always runs its full body once at startup, even when the saved value matches
      // the field's default of false.
      _Thumbnails = !Settings.Default.MThumbnails;
      Thumbnails = Settings.Default.MThumbnails;

      Static.ParameterChangedEvent += new Static.ParameterEventHandler(Static_ParameterChangedEvent);
      Mask.MaskChangedEvent += new EventHandler(Mask_MaskChangedEvent);
      Static.HDRChangedEvent += new EventHandler(Static_HDRChangedEvent);
      Parameters.LocalMasksChangedEvent += new Parameters.ParameterEventHandler(Parameters_LocalMasksChangedEvent);
    }

    #region Properties

    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem barButtonItem1;
    private DevExpress.XtraBars.BarButtonItem barButtonItem2;
    private DevExpress.XtraBars.PopupMenu _PopupMenu;
    private DevExpress.XtraBars.BarButtonItem _NewMaskItem;
    private DevExpress.XtraBars.BarButtonItem _DeleteMaskItem;
    private DevExpress.XtraBars.BarButtonItem _UpdateMaskItem;
    private DevExpress.XtraBars.BarButtonItem _ClearMaskItem;
    private System.Windows.Forms.BindingSource _LanguageDataBind;
    private DevExpress.XtraBars.BarDockControl barDockControl3;
    private DevExpress.XtraBars.BarDockControl barDockControl4;
    private DevExpress.XtraBars.BarDockControl barDockControl2;
    private DevExpress.XtraBars.BarDockControl barDockControl1;
    private DevExpress.XtraBars.BarManager barManager2;
    private DevExpress.XtraBars.Bar bar2;
    private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
    private DevExpress.XtraBars.BarButtonItem _NewMaskItemB;
    private DevExpress.XtraBars.BarButtonItem _ClearMaskItemB;
    private DevExpress.XtraBars.BarButtonItem _DeleteMaskItemB;
    private DevExpress.XtraBars.BarCheckItem _ThumbnailsItemB;
    private DevExpress.XtraBars.BarCheckItem _PaintBrush;
    private DevExpress.XtraBars.BarCheckItem _PaintBucket;
    private DevExpress.XtraBars.BarCheckItem _IntelligentSelection;
    private DevExpress.XtraBars.BarCheckItem _ShowSelection;
    private DevExpress.XtraBars.BarButtonItem _InvertMask;
    private DevExpress.XtraBars.BarButtonItem _CopyMaskItemB;
    private DevExpress.XtraBars.BarButtonItem _CopyMaskItem;

    /// <summary>
    /// Defaults to false, so the bucket is not checked when the tools are first enabled.
    /// </summary>
    private bool _PaintBucketChecked;

    /// <summary>
    /// Backing field for Thumbnails; the setter compares against it, which is why the constructor
    /// first seeds it with the opposite value.
    /// </summary>
    private bool _Thumbnails;
    [Browsable(false)]
    [ReadOnly(true)]
    public bool Thumbnails
    {
      get { return _Thumbnails; }
      set { 
        // The setter does nothing unless the value changes, which ends the loop with the checkbox
        // handler that writes back into this property.
        if (_Thumbnails != value) {
          _Thumbnails = value;
          Mask.Thumbnails = value;
          Settings.Default.MThumbnails = value;
          // Each child resizes first, then the layout pass repositions rows to the new height.
          foreach (Mask Child in _FlowLayout.Controls) { Child.ImageResize(); }
          _FlowLayout_Resize(null, null);
          _FlowLayout.Refresh();
          if (_ThumbnailsItemB.Checked != value) { _ThumbnailsItemB.Checked = value; }
        }
      }
    }

    #endregion Properties
    #region Event Handlers

    /// <summary>
    /// Appends one row per entry in parameters.LocalMasks through Add(Mask), which also registers
    /// each in Parameters.Masks. Existing rows stay, and the button states are then recomputed from
    /// the new row count.
    /// </summary>
    private void Parameters_LocalMasksChangedEvent(Parameters parameters)
    {
      foreach (Parameters P in parameters.LocalMasks)
      {
        Add(new Mask(P));
      }
      // Ten panel entries means the base image plus nine local masks, the most that slot numbers 1
      // to 9 allow.
      _NewMaskItem.Enabled = _NewMaskItemB.Enabled = (_FlowLayout.Controls.Count < 10);
      // Copying needs a local mask as the source and a free slot for the copy.
      _CopyMaskItem.Enabled = _CopyMaskItemB.Enabled = (Mask.Current.Number > 0) && (_FlowLayout.Controls.Count < 10);
    }

    /// <summary>
    /// A new image allows creation only when one is loaded. Copy stays off until the next mask
    /// change recomputes it from the current mask.
    /// </summary>
    private void Static_HDRChangedEvent(object sender, EventArgs e)
    {
      _NewMaskItemB.Enabled = (Static.HDR != null);
      _NewMaskItem.Enabled = (Static.HDR != null);
      _CopyMaskItem.Enabled = _CopyMaskItemB.Enabled = false;
    }

    /// <summary>
    /// Number 0 is the base image; any other number is a local mask, which the painting tools act
    /// on.
    /// </summary>
    private void Mask_MaskChangedEvent(object sender, EventArgs e)
    {
      _CopyMaskItem.Enabled = _CopyMaskItemB.Enabled = (Mask.Current.Number > 0) && (_FlowLayout.Controls.Count < 10);

      if (Mask.Current.Number == 0)
      {
        //Configure menu buttons for no mask selected condition.
        _ClearMaskItemB.Enabled = false;
        _DeleteMaskItemB.Enabled = false;

        //Save state of tool item buttons and disable them.
        if (_PaintBrush.Enabled)
        {
          _PaintBrushChecked = _PaintBrush.Checked;
          _PaintBucketChecked = _PaintBucket.Checked;
          _IntelligentToolChecked = _IntelligentSelection.Checked;
          _SelectionAreaChecked = _ShowSelection.Checked;

          // Group index 0 takes brush and bucket out of their radio group, so both can be
          // unchecked together while no local mask is selected.
          _PaintBrush.GroupIndex = 0;
          _PaintBucket.GroupIndex = 0;
          _PaintBrush.Checked = false;
          _PaintBucket.Checked = false;
          _IntelligentSelection.Checked = false;
          _ShowSelection.Checked = false;

          _PaintBrush.Enabled = false;
          _PaintBucket.Enabled = false;
          _InvertMask.Enabled = false;
          _IntelligentSelection.Enabled = false;
          _ShowSelection.Enabled = false;
        }

      }
      else 
      {
        //Configure menu buttons for new local mask condition.
        _ClearMaskItemB.Enabled = true;
        _DeleteMaskItemB.Enabled = true;

        //Restore state of tool item buttons and enable them.
        if (!_PaintBrush.Enabled)
        {
          _PaintBrush.Enabled = true;
          _PaintBucket.Enabled = true;
          _InvertMask.Enabled = true;
          _IntelligentSelection.Enabled = true;
          _ShowSelection.Enabled = true;

          // Restoring group 1 makes brush and bucket exclusive again before their saved checked
          // states are put back.
          _PaintBrush.GroupIndex = 1;
          _PaintBucket.GroupIndex = 1;
          // Only true states are written back; setting a check item to false would not restore
          // anything, and inside the group checking one already clears the other.
          if (_PaintBrushChecked) { _PaintBrush.Checked = _PaintBrushChecked; }
          if (_PaintBucketChecked) { _PaintBucket.Checked = _PaintBucketChecked; }
          if (_IntelligentToolChecked) { _IntelligentSelection.Checked = _IntelligentToolChecked; }
          if (_SelectionAreaChecked) { _ShowSelection.Checked = _SelectionAreaChecked; }
        }
      }
    }

    /// <summary>
    /// Only a null name triggers a full reset. Local rows are removed, the remaining row is re-laid
    /// out, and the base image is selected. Any other name is ignored here.
    /// </summary>
    private void Static_ParameterChangedEvent(string name)
    {
      if (name == null)
      {
        Clear();
        UpdateMasks();

        //Select base image
        Mask.Current = (Mask)_FlowLayout.Controls[0];
      }
    }

    /// <summary>
    /// Popup items get plain captions and toolbar items get tooltips, both from the current
    /// language. The method ends by re-laying out the rows.
    /// </summary>
    private void Language_LanguageChangedEvent(object sender, EventArgs e)
    {
      _NewMaskItem.Caption = Language.Current.NewMaskLabel;
      _CopyMaskItem.Caption = Language.Current.CopyMaskLabel;
      _ClearMaskItem.Caption = Language.Current.ClearMaskLabel;
      _DeleteMaskItem.Caption = Language.Current.DeleteMaskLabel;

      SuperToolTipSetupArgs Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.NewMaskLabel;
      Setup.Contents.Text = Language.Current.NewMaskTip;
      // A tooltip is created only when the item has none, so later language changes reuse the
      // existing one.
      _NewMaskItemB.SuperTip = _NewMaskItemB.SuperTip ?? new SuperToolTip();
      _NewMaskItemB.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.CopyMaskLabel;
      Setup.Contents.Text = Language.Current.CopyMaskTip;
      _CopyMaskItemB.SuperTip = _CopyMaskItemB.SuperTip ?? new SuperToolTip();
      _CopyMaskItemB.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.ClearMaskLabel;
      Setup.Contents.Text = Language.Current.ClearMaskTip;
      _ClearMaskItemB.SuperTip = _ClearMaskItemB.SuperTip ?? new SuperToolTip();
      _ClearMaskItemB.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.DeleteMaskLabel;
      Setup.Contents.Text = Language.Current.DeleteMaskTip;
      _DeleteMaskItemB.SuperTip = _DeleteMaskItemB.SuperTip ?? new SuperToolTip();
      _DeleteMaskItemB.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.BrushLabel;
      Setup.Contents.Text = Language.Current.BrushTip;
      _PaintBrush.SuperTip = _PaintBrush.SuperTip ?? new SuperToolTip();
      _PaintBrush.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.PaintBucketLabel;
      Setup.Contents.Text = Language.Current.PaintBucketTip;
      _PaintBucket.SuperTip = _PaintBucket.SuperTip ?? new SuperToolTip();
      _PaintBucket.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.InvertMaskLabel;
      Setup.Contents.Text = Language.Current.InvertMaskTip;
      _InvertMask.SuperTip = _InvertMask.SuperTip ?? new SuperToolTip();
      _InvertMask.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.IntelligentSelectionLabel;
      Setup.Contents.Text = Language.Current.IntelligentSelectionTip;
      _IntelligentSelection.SuperTip = _IntelligentSelection.SuperTip ?? new SuperToolTip();
      _IntelligentSelection.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.ShowSelectionLabel;
      Setup.Contents.Text = Language.Current.ShowSelectionTip;
      _ShowSelection.SuperTip = _ShowSelection.SuperTip ?? new SuperToolTip();
      _ShowSelection.SuperTip.Setup(Setup);

      Setup = new SuperToolTipSetupArgs();
      Setup.Title.Text = Language.Current.ThumbnailsLabel;
      Setup.Contents.Text = Language.Current.ThumbnailsTip;
      _ThumbnailsItemB.SuperTip = _ThumbnailsItemB.SuperTip ?? new SuperToolTip();
      _ThumbnailsItemB.SuperTip.Setup(Setup);

      UpdateMasks();
    }

    #endregion Event Handlers
    #region Public Methods

    /// <summary>
    /// Removes and disposes every local mask row and unhooks its mouse handler, leaving only the
    /// base image. It then points the source parameters back at the base image. It does not change
    /// the current mask; the parameter-changed handler selects the base image afterwards.
    /// </summary>
    public void Clear()
    {
      // The children are copied to a list first because removing controls while looping over
      // Controls would change the collection during the loop.
      List<Mask> Children = new List<Mask>();
      foreach (Mask Child in _FlowLayout.Controls)
      {
        Children.Add(Child);
      }
      // The mask parameter list is emptied before the loop; only masks numbered above 0 are
      // removed, so the base image stays in the panel.
      Parameters.Masks.Clear();
      foreach (Mask M in Children)
      {
        if (M.Number > 0)
        {
          _FlowLayout.Controls.Remove(M);
          M.Clear();
          // Removing with a new delegate works because delegates compare by target and method, so
          // this detaches the handler that Add attached.
          M.MouseDown -= new MouseEventHandler(Mask_MouseDown);
          M.Dispose();
        }
      }
      // With only the base image left, creation depends only on an image being loaded.
      _NewMaskItem.Enabled = _NewMaskItemB.Enabled = (Static.HDR != null);
      Static.SetSourceParameters(Mask.BaseImage.Parameters);
    }

    /// <summary>
    /// Re-stacks every child using its own height and resizes the panel to fit the last one. Unlike
    /// Add, it does not force a shared height.
    /// </summary>
    private void UpdateMasks()
    {
      int Index = 0;
      Mask Last = null;
      foreach (Mask Child in _FlowLayout.Controls)
      {
        // Rows are stacked with a 4-pixel margin: with a height of 60, row 2 starts at 2 * 64 + 4
        // = 132.
        Child.Location = new Point(4, Index++ * (Child.Height + 4) + 4);
        Last = Child;
      }
      // Throws if the panel holds no masks, because Last stays null; the constructor always adds
      // the base image first, so at least one child is expected here.
      _FlowLayout.Height = Index * (Last.Height + 4) + 4;
    }

    /// <summary>
    /// Sizes, places and registers one row. The width leaves 4 pixels on each side, so a client
    /// width of 207 gives a row 199 wide at x = 4.
    /// </summary>
    public void Add(Mask mask)
    {
      // This handler gives selection and the popup menu; Clear and delete detach it again.
      mask.MouseDown += new MouseEventHandler(Mask_MouseDown);
      mask.Width = _FlowLayout.ClientSize.Width - 8;
      mask.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      // Every row copies the height of the first child, so the position arithmetic can assume one
      // shared height.
      if (_FlowLayout.Controls.Count > 0) { mask.Height = _FlowLayout.Controls[0].Height; }
      // The row count before insertion is the new row's index. With two rows of height 50, the new
      // row sits at 2 * 54 + 4 = 112, and the panel then grows to 3 * 54 + 4 = 166.
      mask.Location = new Point(4, _FlowLayout.Controls.Count * (mask.Height + 4) + 4);
      _FlowLayout.Controls.Add(mask);
      _FlowLayout.Height = _FlowLayout.Controls.Count * (mask.Height + 4) + 4;
      // The base image, numbered 0, is shown but never added to the mask parameter list.
      if (mask.Number > 0) { Parameters.Masks.Add(mask.Parameters); }
    }

    /// <summary>
    /// Returns the created row so callers can use it after it has become current.
    /// </summary>
    public Mask Add(Parameters parameters)
    {
      Mask M = new Mask(parameters);
      Add(M);
      // Adding by parameters also makes the new mask current, which raises the mask-changed
      // handling that enables the tools.
      Mask.Current = M;
      return M;
    }

    #endregion
    #region EventHandlers

    /// <summary>
    /// Runs on every panel resize and is called directly by the Thumbnails setter after the rows
    /// change height. Setting the height at the end raises Resize again, but the second pass
    /// computes the same height, so the chain stops there.
    /// </summary>
    private void _FlowLayout_Resize(object sender, EventArgs e)
    {
      int Index = 0;
      List<Mask> Children = new List<Mask>();
      foreach (Mask Child in _FlowLayout.Controls)
      {
        Children.Add(Child);
      }
      foreach (Mask Child in Children)
      {
        Child.Width = _FlowLayout.ClientSize.Width - 8;
        // The position formula matches UpdateMasks and Add so that all three lay out rows
        // identically.
        Child.Location = new Point(4, Index++ * (Child.Height + 4) + 4);
      }
      if (_FlowLayout.Controls.Count > 0)
      {
        _FlowLayout.Height = _FlowLayout.Controls.Count * (_FlowLayout.Controls[0].Height + 4) + 4;
      }
      else
      {
        // With no children only the 4-pixel top margin remains.
        _FlowLayout.Height = 4;
      }
    }

    /// <summary>
    /// Clears the whole surface to opaque black before any child rows draw over it.
    /// </summary>
    private void _FlowLayout_Paint(object sender, PaintEventArgs e)
    {
      // This handler is also attached to the control's own Paint event, so both surfaces are
      // painted opaque black.
      e.Graphics.Clear(Color.FromArgb(255,0,0,0));
    }

    /// <summary>
    /// Only right clicks on the empty scroll area are handled. Every item except New is hidden, and
    /// each mask right-click sets visibility again for its own case.
    /// </summary>
    private void xtraScrollableControl1_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        // A right click on empty space shows only the New item, since there is no mask to act on.
        _UpdateMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        _DeleteMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        _ClearMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        _CopyMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        _PopupMenu.ShowPopup(xtraScrollableControl1.PointToScreen(e.Location));
      }
    }

    /// <summary>
    /// The sender is always a Mask, because only Add attaches this handler.
    /// </summary>
    private void Mask_MouseDown(object sender, MouseEventArgs e)
    {
      Mask M = (Mask)sender;
      // Any click, left or right, selects the mask before the menu appears, so menu actions work
      // on the clicked mask.
      Mask.Current = M;
      if (e.Button == MouseButtons.Right)
      {
        // The clicked mask is stored in the Delete item's tag, which both the Delete and Clear
        // handlers read.
        _DeleteMaskItem.Tag = M;
        // The base image can't be cleared, deleted or copied, so only New remains in its menu.
        if (M.Number == 0)
        {
          _ClearMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
          _DeleteMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
          _CopyMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        }
        else
        {
          _ClearMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          _DeleteMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          _CopyMaskItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
        }
        _PopupMenu.ShowPopup(M.PointToScreen(e.Location));
      }
    }

    /// <summary>
    /// Picks the lowest free slot from 1 to 9 and a display number one above the highest in use.
    /// With masks in slots 1 and 3 whose MaskNumberV values are 1 and 4, the new mask gets slot 2
    /// and MaskNumberV 5.
    /// </summary>
    private void _NewMaskItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      //Check for existing current local masks (mask range is 1-9; mask 0 is the base image).
      bool[] Exists = new bool[10];
      int Index = 0;
      foreach (Parameters P in Parameters.Masks) 
      {
        // MaskNumber is used directly as an index into a ten-slot array, so it must stay in the
        // range 0 to 9 or this throws.
        Exists[P.MaskNumber] = true;
        // Index tracks the highest MaskNumberV in use, so the new mask gets one more than that,
        // separate from the slot number chosen below.
        if (P.MaskNumberV > Index) { Index = P.MaskNumberV; }
      }
      // If all slots 1 to 9 are taken, Number stays 0, the base image number; the New buttons are
      // disabled at ten panel entries to keep this from being reached.
      int Number = 0;
      for (int i = 1; i < 10; i++) 
      {
        if (!Exists[i])
        {
          Number = i;
          break;
        }
      }
      Parameters New = new Parameters(Number, Index+1);
      // Add(Parameters) also makes the new row current, so the source parameters set next and the
      // tool states match the new mask.
      Add(New);
      Static.SetSourceParameters(New);
      // Nine local masks plus the base image fill the panel, so New turns off at ten rows.
      _NewMaskItem.Enabled = _NewMaskItemB.Enabled = (_FlowLayout.Controls.Count < 10);
    }

    /// <summary>
    /// Copies the current mask's data into a freshly created mask. It reuses the New handler so
    /// slot choice and registration follow the same rules.
    /// </summary>
    private void _CopyMaskItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      int Number = Mask.Current.Number;

      //Set up wait cursor.
      Cursor OldCursor = Cursor;
      Cursor = Cursors.WaitCursor;

      // Creating the new mask makes it current, so Number must be read before this call;
      // afterwards Mask.Current.Number is the copy target.
      _NewMaskItem_ItemClick(null, null);
      // Selecting a local mask enables the copy buttons again even while there is no image.
      if (Static.HDR != null) { Static.HDR.CopyMask(Number, Mask.Current.Number); }

      //Restore original cursor
      Cursor = OldCursor;
    }

    /// <summary>
    /// Removes the row stored in the Delete item's tag and resizes the panel. Rows below the
    /// deleted one keep their positions until a later layout pass.
    /// </summary>
    private void _DeleteMaskItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      Mask M = (Mask)_DeleteMaskItem.Tag;
      _FlowLayout.Controls.Remove(M);
      M.Clear();
      M.MouseDown -= new MouseEventHandler(Mask_MouseDown);
      // Mirrors the resize handler's height rule; an empty panel keeps only the 4-pixel margin.
      if (_FlowLayout.Controls.Count > 0)
      {
        _FlowLayout.Height = _FlowLayout.Controls.Count * (_FlowLayout.Controls[0].Height + 4) + 4;
      }
      else
      {
        _FlowLayout.Height = 4;
      }
      // The toolbar Clear and Delete buttons are disabled even when a different mask stays
      // current; the next mask-change event turns them back on.
      _ClearMaskItemB.Enabled = false;
      _DeleteMaskItemB.Enabled = false;

      if (M == Mask.Current) 
      { 
        // When the deleted mask was current, selection and source parameters fall back to the base
        // image so nothing points at the disposed mask.
        Mask.Current = Mask.BaseImage;
        Static.SetSourceParameters(Mask.BaseImage.Parameters);
      }
      // Disposal comes after the current mask has been moved off this row.
      M.Dispose();
      _NewMaskItem.Enabled = _NewMaskItemB.Enabled = (_FlowLayout.Controls.Count < 10);
      _CopyMaskItem.Enabled = _CopyMaskItemB.Enabled = (Mask.Current.Number > 0) && (_FlowLayout.Controls.Count < 10);
      // Runs after Dispose and still reads M.Parameters and M.Number, so those values must stay
      // readable on a disposed mask.
      Parameters.Masks.Remove(M.Parameters);
      // Clears the deleted slot's mask data in the image so a later mask that reuses this slot
      // number does not inherit it.
      if (Static.HDR != null) { Static.HDR.ClearMask(M.Number); }
    }

    private void _DeleteMaskItemB_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      // The toolbar buttons act on the current mask, so the tag is set to it before the shared
      // handler runs.
      _DeleteMaskItem.Tag = Mask.Current;
      _DeleteMaskItem_ItemClick(null, null);
    }

    private void _ClearMaskItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      // Clear shares its target with Delete through _DeleteMaskItem.Tag, which the right-click
      // handler or the toolbar handler sets first.
      Mask M = (Mask)_DeleteMaskItem.Tag;
      // Clears the row first, then the image data for the same slot number, then signals a
      // parameter change so dependent views update; the last two steps run only when an image is
      // loaded.
      M.Clear();
      if (Static.HDR != null) 
      { 
        Static.HDR.ClearMask(M.Number);
        Parameters.Current.Changed();
      }
    }

    /// <summary>
    /// Sets the shared tag to the current mask, then runs the same clear as the popup item.
    /// </summary>
    private void _ClearMaskItemB_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      _DeleteMaskItem.Tag = Mask.Current;
      _ClearMaskItem_ItemClick(null, null);
    }

    /// <summary>
    /// Routes the toolbar check into the property, whose change test prevents the handler from
    /// calling itself again without end.
    /// </summary>
    private void _ThumbnailsItemB_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      Thumbnails = _ThumbnailsItemB.Checked;
    }


    private void _PaintBrush_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      // The handler fires on uncheck too, so only the item that became checked sets the tool.
      if (_PaintBrush.Checked)
      {
        Mask.CurrentTool = Mask.Tools.Brush;
        Static.Cursor = Static.GenericToolCursor;
      }
    }

    /// <summary>
    /// Like the brush handler, this acts only when the item becomes checked; inside the radio group
    /// the other item's uncheck is ignored.
    /// </summary>
    private void _PaintBucket_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      if (_PaintBucket.Checked)
      {
        Mask.CurrentTool = Mask.Tools.Fill;
        Static.Cursor = Static.FillToolCursor;
      }
    }

    /// <summary>
    /// Mirrors both check and uncheck into the static flag, so, unlike the brush and bucket
    /// handlers, it needs no Checked test.
    /// </summary>
    private void _IntelligentMask_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      Mask.IntelligentTool = _IntelligentSelection.Checked;
    }

    private void _SelectionArea_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      Mask.SelectionArea = _ShowSelection.Checked;
    }

    /// <summary>
    /// Inverts the current mask's slot in the image and redraws the image panel under a wait
    /// cursor. The button is disabled while the base image is current, so the number is expected to
    /// be a local slot.
    /// </summary>
    private void _InvertMask_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      if (Static.HDR != null) 
      {
        Cursor OldCursor = Cursor;
        Cursor = Cursors.WaitCursor;
        Static.HDR.InvertMask(Mask.Current.Number);
        Static.ImagePanel.Refresh();
        Cursor = OldCursor;
      }
    }

    #endregion EventHandlers
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Masks));
      DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip7 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem7 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip8 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem8 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip9 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem9 = new DevExpress.Utils.ToolTipTitleItem();
      DevExpress.Utils.SuperToolTip superToolTip10 = new DevExpress.Utils.SuperToolTip();
      DevExpress.Utils.ToolTipTitleItem toolTipTitleItem10 = new DevExpress.Utils.ToolTipTitleItem();
      this._FlowLayout = new DevExpress.XtraEditors.PanelControl();
      this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
      this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
      this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this._NewMaskItem = new DevExpress.XtraBars.BarButtonItem();
      this._DeleteMaskItem = new DevExpress.XtraBars.BarButtonItem();
      this._UpdateMaskItem = new DevExpress.XtraBars.BarButtonItem();
      this._ClearMaskItem = new DevExpress.XtraBars.BarButtonItem();
      this._CopyMaskItem = new DevExpress.XtraBars.BarButtonItem();
      this._PopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this._LanguageDataBind = new System.Windows.Forms.BindingSource(this.components);
      this.barManager2 = new DevExpress.XtraBars.BarManager(this.components);
      this.bar2 = new DevExpress.XtraBars.Bar();
      this._NewMaskItemB = new DevExpress.XtraBars.BarButtonItem();
      this._CopyMaskItemB = new DevExpress.XtraBars.BarButtonItem();
      this._ClearMaskItemB = new DevExpress.XtraBars.BarButtonItem();
      this._DeleteMaskItemB = new DevExpress.XtraBars.BarButtonItem();
      this._PaintBrush = new DevExpress.XtraBars.BarCheckItem();
      this._PaintBucket = new DevExpress.XtraBars.BarCheckItem();
      this._InvertMask = new DevExpress.XtraBars.BarButtonItem();
      this._IntelligentSelection = new DevExpress.XtraBars.BarCheckItem();
      this._ShowSelection = new DevExpress.XtraBars.BarCheckItem();
      this._ThumbnailsItemB = new DevExpress.XtraBars.BarCheckItem();
      this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
      this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
      this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
      ((System.ComponentModel.ISupportInitialize)(this._FlowLayout)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._PopupMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager2)).BeginInit();
      this.xtraScrollableControl1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _FlowLayout
      // 
      this._FlowLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._FlowLayout.Appearance.BackColor = System.Drawing.Color.Black;
      this._FlowLayout.Appearance.Options.UseBackColor = true;
      this._FlowLayout.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this._FlowLayout.Location = new System.Drawing.Point(0, 0);
      this._FlowLayout.Name = "_FlowLayout";
      this._FlowLayout.Size = new System.Drawing.Size(207, 458);
      this._FlowLayout.TabIndex = 0;
      this._FlowLayout.Paint += new System.Windows.Forms.PaintEventHandler(this._FlowLayout_Paint);
      this._FlowLayout.Resize += new System.EventHandler(this._FlowLayout_Resize);
      // 
      // barButtonItem2
      // 
      this.barButtonItem2.Caption = "New preset";
      this.barButtonItem2.Glyph = global::WELLEVIK.Properties.Resources.New_16;
      this.barButtonItem2.Id = 1;
      this.barButtonItem2.Name = "barButtonItem2";
      // 
      // barButtonItem1
      // 
      this.barButtonItem1.Caption = "Delete preset";
      this.barButtonItem1.Glyph = global::WELLEVIK.Properties.Resources.Delete_16;
      this.barButtonItem1.Id = 0;
      this.barButtonItem1.Name = "barButtonItem1";
      // 
      // barManager1
      // 
      this.barManager1.AllowCustomization = false;
      this.barManager1.DockControls.Add(this.barDockControlTop);
      this.barManager1.DockControls.Add(this.barDockControlBottom);
      this.barManager1.DockControls.Add(this.barDockControlLeft);
      this.barManager1.DockControls.Add(this.barDockControlRight);
      this.barManager1.Form = this;
      this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barButtonItem2,
            this._NewMaskItem,
            this._DeleteMaskItem,
            this._UpdateMaskItem,
            this._ClearMaskItem,
            this._CopyMaskItem});
      this.barManager1.MaxItemId = 7;
      // 
      // _NewMaskItem
      // 
      this._NewMaskItem.Caption = "Create new mask";
      this._NewMaskItem.Glyph = global::WELLEVIK.Properties.Resources.New_16;
      this._NewMaskItem.Id = 2;
      this._NewMaskItem.Name = "_NewMaskItem";
      this._NewMaskItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._NewMaskItem_ItemClick);
      // 
      // _DeleteMaskItem
      // 
      this._DeleteMaskItem.Caption = "Delete mask";
      this._DeleteMaskItem.Glyph = global::WELLEVIK.Properties.Resources.Delete_16;
      this._DeleteMaskItem.Id = 3;
      this._DeleteMaskItem.Name = "_DeleteMaskItem";
      this._DeleteMaskItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._DeleteMaskItem_ItemClick);
      // 
      // _UpdateMaskItem
      // 
      this._UpdateMaskItem.Caption = "Update preset";
      this._UpdateMaskItem.Glyph = global::WELLEVIK.Properties.Resources.Save_16;
      this._UpdateMaskItem.Id = 4;
      this._UpdateMaskItem.Name = "_UpdateMaskItem";
      // 
      // _ClearMaskItem
      // 
      this._ClearMaskItem.Caption = "Clear mask";
      this._ClearMaskItem.Glyph = global::WELLEVIK.Properties.Resources.Reload_16;
      this._ClearMaskItem.Id = 5;
      this._ClearMaskItem.Name = "_ClearMaskItem";
      this._ClearMaskItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._ClearMaskItem_ItemClick);
      // 
      // _CopyMaskItem
      // 
      this._CopyMaskItem.Caption = "Copy mask";
      this._CopyMaskItem.Glyph = global::WELLEVIK.Properties.Resources.Copy_16;
      this._CopyMaskItem.Id = 6;
      this._CopyMaskItem.Name = "_CopyMaskItem";
      this._CopyMaskItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._CopyMaskItem_ItemClick);
      // 
      // _PopupMenu
      // 
      this._PopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this._NewMaskItem),
            new DevExpress.XtraBars.LinkPersistInfo(this._CopyMaskItem),
            new DevExpress.XtraBars.LinkPersistInfo(this._ClearMaskItem),
            new DevExpress.XtraBars.LinkPersistInfo(this._DeleteMaskItem, true)});
      this._PopupMenu.Manager = this.barManager1;
      this._PopupMenu.Name = "_PopupMenu";
      // 
      // _LanguageDataBind
      // 
      this._LanguageDataBind.DataSource = typeof(WELLEVIK.Language);
      // 
      // barManager2
      // 
      this.barManager2.AllowCustomization = false;
      this.barManager2.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
      this.barManager2.DockControls.Add(this.barDockControl1);
      this.barManager2.DockControls.Add(this.barDockControl2);
      this.barManager2.DockControls.Add(this.barDockControl3);
      this.barManager2.DockControls.Add(this.barDockControl4);
      this.barManager2.Form = this;
      this.barManager2.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this._NewMaskItemB,
            this._ClearMaskItemB,
            this._DeleteMaskItemB,
            this._ThumbnailsItemB,
            this._PaintBrush,
            this._PaintBucket,
            this._IntelligentSelection,
            this._ShowSelection,
            this._InvertMask,
            this._CopyMaskItemB});
      this.barManager2.MainMenu = this.bar2;
      this.barManager2.MaxItemId = 13;
      // 
      // bar2
      // 
      this.bar2.BarItemHorzIndent = 3;
      this.bar2.BarName = "Main menu";
      this.bar2.DockCol = 0;
      this.bar2.DockRow = 0;
      this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this._NewMaskItemB),
            new DevExpress.XtraBars.LinkPersistInfo(this._CopyMaskItemB),
            new DevExpress.XtraBars.LinkPersistInfo(this._ClearMaskItemB),
            new DevExpress.XtraBars.LinkPersistInfo(this._DeleteMaskItemB),
            new DevExpress.XtraBars.LinkPersistInfo(this._PaintBrush, true),
            new DevExpress.XtraBars.LinkPersistInfo(this._PaintBucket),
            new DevExpress.XtraBars.LinkPersistInfo(this._InvertMask),
            new DevExpress.XtraBars.LinkPersistInfo(this._IntelligentSelection, true),
            new DevExpress.XtraBars.LinkPersistInfo(this._ShowSelection),
            new DevExpress.XtraBars.LinkPersistInfo(this._ThumbnailsItemB)});
      this.bar2.OptionsBar.AllowQuickCustomization = false;
      this.bar2.OptionsBar.DisableClose = true;
      this.bar2.OptionsBar.DisableCustomization = true;
      this.bar2.OptionsBar.DrawDragBorder = false;
      this.bar2.OptionsBar.MultiLine = true;
      this.bar2.OptionsBar.UseWholeRow = true;
      this.bar2.Text = "Main menu";
      // 
      // _NewMaskItemB
      // 
      this._NewMaskItemB.Glyph = ((System.Drawing.Image)(resources.GetObject("_NewMaskItemB.Glyph")));
      this._NewMaskItemB.Id = 0;
      this._NewMaskItemB.Name = "_NewMaskItemB";
      this._NewMaskItemB.SuperTip = superToolTip1;
      toolTipTitleItem1.Text = "New mask";
      superToolTip1.Items.Add(toolTipTitleItem1);
      superToolTip1.OwnerAllowHtmlText = false;
      this._NewMaskItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._NewMaskItem_ItemClick);
      // 
      // _CopyMaskItemB
      // 
      this._CopyMaskItemB.Glyph = global::WELLEVIK.Properties.Resources.Copy_16;
      this._CopyMaskItemB.Id = 12;
      this._CopyMaskItemB.Name = "_CopyMaskItemB";
      this._CopyMaskItemB.SuperTip = superToolTip2;
      toolTipTitleItem2.Text = "Copy mask";
      superToolTip2.Items.Add(toolTipTitleItem2);
      superToolTip2.OwnerAllowHtmlText = false;
      this._CopyMaskItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._CopyMaskItem_ItemClick);
      // 
      // _ClearMaskItemB
      // 
      this._ClearMaskItemB.Enabled = false;
      this._ClearMaskItemB.Glyph = global::WELLEVIK.Properties.Resources.Reload_16;
      this._ClearMaskItemB.Id = 2;
      this._ClearMaskItemB.Name = "_ClearMaskItemB";
      this._ClearMaskItemB.SuperTip = superToolTip3;
      toolTipTitleItem3.Text = "Restore from default";
      superToolTip3.Items.Add(toolTipTitleItem3);
      superToolTip3.OwnerAllowHtmlText = false;
      this._ClearMaskItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._ClearMaskItemB_ItemClick);
      // 
      // _DeleteMaskItemB
      // 
      this._DeleteMaskItemB.Enabled = false;
      this._DeleteMaskItemB.Glyph = global::WELLEVIK.Properties.Resources.Delete_16;
      this._DeleteMaskItemB.Id = 3;
      this._DeleteMaskItemB.Name = "_DeleteMaskItemB";
      this._DeleteMaskItemB.SuperTip = superToolTip4;
      toolTipTitleItem4.Text = "Delete mask";
      superToolTip4.Items.Add(toolTipTitleItem4);
      superToolTip4.OwnerAllowHtmlText = false;
      this._DeleteMaskItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._DeleteMaskItemB_ItemClick);
      // 
      // _PaintBrush
      // 
      this._PaintBrush.Enabled = false;
      this._PaintBrush.Glyph = global::WELLEVIK.Properties.Resources.PaintBrush_16;
      this._PaintBrush.Id = 7;
      this._PaintBrush.Name = "_PaintBrush";
      this._PaintBrush.SuperTip = superToolTip5;
      toolTipTitleItem5.Text = "Brush";
      superToolTip5.Items.Add(toolTipTitleItem5);
      superToolTip5.OwnerAllowHtmlText = false;
      this._PaintBrush.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._PaintBrush_CheckedChanged);
      // 
      // _PaintBucket
      // 
      this._PaintBucket.Enabled = false;
      this._PaintBucket.Glyph = global::WELLEVIK.Properties.Resources.PaintBucket_16;
      this._PaintBucket.Id = 8;
      this._PaintBucket.Name = "_PaintBucket";
      this._PaintBucket.SuperTip = superToolTip6;
      toolTipTitleItem6.Text = "Paint Bucket";
      superToolTip6.Items.Add(toolTipTitleItem6);
      superToolTip6.OwnerAllowHtmlText = false;
      this._PaintBucket.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._PaintBucket_CheckedChanged);
      // 
      // _InvertMask
      // 
      this._InvertMask.Enabled = false;
      this._InvertMask.Glyph = global::WELLEVIK.Properties.Resources.Invert_16;
      this._InvertMask.Id = 11;
      this._InvertMask.Name = "_InvertMask";
      this._InvertMask.SuperTip = superToolTip7;
      toolTipTitleItem7.Text = "Invert mask";
      superToolTip7.Items.Add(toolTipTitleItem7);
      superToolTip7.OwnerAllowHtmlText = false;
      this._InvertMask.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._InvertMask_ItemClick);
      // 
      // _IntelligentSelection
      // 
      this._IntelligentSelection.Enabled = false;
      this._IntelligentSelection.Glyph = global::WELLEVIK.Properties.Resources.Star_16;
      this._IntelligentSelection.Id = 9;
      this._IntelligentSelection.Name = "_IntelligentSelection";
      this._IntelligentSelection.SuperTip = superToolTip8;
      toolTipTitleItem8.Text = "Intelligent selection";
      superToolTip8.Items.Add(toolTipTitleItem8);
      superToolTip8.OwnerAllowHtmlText = false;
      this._IntelligentSelection.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._IntelligentMask_CheckedChanged);
      // 
      // _ShowSelection
      // 
      this._ShowSelection.Enabled = false;
      this._ShowSelection.Glyph = global::WELLEVIK.Properties.Resources.Select_16;
      this._ShowSelection.Id = 10;
      this._ShowSelection.Name = "_ShowSelection";
      this._ShowSelection.SuperTip = superToolTip9;
      toolTipTitleItem9.Text = "Show selection";
      superToolTip9.Items.Add(toolTipTitleItem9);
      superToolTip9.OwnerAllowHtmlText = false;
      this._ShowSelection.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._SelectionArea_CheckedChanged);
      // 
      // _ThumbnailsItemB
      // 
      this._ThumbnailsItemB.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
      this._ThumbnailsItemB.Checked = true;
      this._ThumbnailsItemB.Glyph = global::WELLEVIK.Properties.Resources.Image_16;
      this._ThumbnailsItemB.Id = 6;
      this._ThumbnailsItemB.Name = "_ThumbnailsItemB";
      this._ThumbnailsItemB.SuperTip = superToolTip10;
      toolTipTitleItem10.Text = "Thumbnails";
      superToolTip10.Items.Add(toolTipTitleItem10);
      superToolTip10.OwnerAllowHtmlText = false;
      this._ThumbnailsItemB.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this._ThumbnailsItemB.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._ThumbnailsItemB_CheckedChanged);
      // 
      // xtraScrollableControl1
      // 
      this.xtraScrollableControl1.Appearance.BackColor = System.Drawing.Color.Black;
      this.xtraScrollableControl1.Appearance.Options.UseBackColor = true;
      this.xtraScrollableControl1.Controls.Add(this._FlowLayout);
      this.xtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.xtraScrollableControl1.Location = new System.Drawing.Point(0, 60);
      this.xtraScrollableControl1.Name = "xtraScrollableControl1";
      this.xtraScrollableControl1.Size = new System.Drawing.Size(207, 458);
      this.xtraScrollableControl1.TabIndex = 8;
      this.xtraScrollableControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.xtraScrollableControl1_MouseDown);
      // 
      // Masks
      // 
      this.Appearance.BackColor = System.Drawing.Color.Black;
      this.Appearance.Options.UseBackColor = true;
      this.CausesValidation = false;
      this.Controls.Add(this.xtraScrollableControl1);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.Controls.Add(this.barDockControl3);
      this.Controls.Add(this.barDockControl4);
      this.Controls.Add(this.barDockControl2);
      this.Controls.Add(this.barDockControl1);
      this.Name = "Masks";
      this.Size = new System.Drawing.Size(207, 518);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this._FlowLayout_Paint);
      ((System.ComponentModel.ISupportInitialize)(this._FlowLayout)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._PopupMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager2)).EndInit();
      this.xtraScrollableControl1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion Component Designer generated code
  }
}

/*
 * Shows the image in Static.HDR inside a scrollable, zoomable viewport with two custom scroll
 * bars, and turns mouse and key input into panning, zooming, white-balance picking and mask
 * painting. VirtualSize is the scaled image size; ControlsUpdate derives each bar's enabled state,
 * range and visibility from it, and ScrollPosition reads and clamps the bar values. The zoom paths
 * (UpdateZoom, SetWindowScale, SetNativeScale) change Zoom first, then VirtualSize, then
 * ScrollPosition, so clamping uses the new ranges. Handlers pick a mode from Static.WBCheck,
 * Static.MaskStatus and the _Space flag. Both constructors subscribe to static Parameters, Static
 * and Language events that set repaint flags and invalidate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
    public partial class ScrollableControl : UserControl
    {
        /// <summary>
        /// Bars requested by the caller. A requested bar stays visible while disabled, and its
        /// thickness is taken out of ClientSize.
        /// </summary>
        ScrollBars _ScrollBars = ScrollBars.Both;
        /// <summary>
        /// Full size of the scrolled content in pixels. The bars' Maximum values are copied from
        /// it, and a length of 0 disables that bar.
        /// </summary>
        Size _VirtualSize = new Size();
        Bitmap _VisualBitmap = null;
        /// <summary>
        /// Only Left and Right enter ScrollClientSize. They narrow the width that decides whether
        /// horizontal scrolling is needed.
        /// </summary>
        public Padding Margins = new Padding(0, 0, 0, 0);
        /// <summary>
        /// Point of the last mouse press. Moving more than one pixel away from it sets _LockZoom,
        /// so the release does not toggle the zoom.
        /// </summary>
        Point _Location = new Point();
        bool _Resize = false;
        /// <summary>
        /// Re-entrancy guard for _Scroll_VisibleChanged. OnSizeChanged can change a bar's Visible
        /// again, which would raise the same handler.
        /// </summary>
        bool _SizeUpdating = false;
        /// <summary>
        /// Screen centre of the brush ring drawn by DrawControlPoints. (-1000, -1000) places the
        /// 90-pixel ring fully off-screen after the mouse leaves.
        /// </summary>
        Point _MaskScreenPoint = new Point(-1000, -1000);
        /// <summary>
        /// True for a left-button mask action and false for a right-button one. It is passed as the
        /// last argument of SetMask and FillMask.
        /// </summary>
        bool _Avers = true;
        /// <summary>
        /// Screen rectangle of the drawn image. Mouse positions are mapped to image pixels only
        /// while it is non-null and contains the cursor.
        /// </summary>
        Rectangle? _Rectangle = null;

        /// <summary>
        /// InitializeComponent runs first because Initialize reads the bar sizes. The static events
        /// keep a reference to this control for as long as they hold the handlers.
        /// </summary>
        public ScrollableControl()
        {
            InitializeComponent();

            Initialize();
            // Both parameter events share one handler, which sets _ParametersChanged and
            // invalidates.
            Parameters.Current.ParameterChanged += new EventHandler(Current_ParameterChanged);
            Parameters.ParametersChangedEvent += new EventHandler(Current_ParameterChanged);
            Static.ThumbnailPaintEvent += new PaintEventHandler(Thumbnail_Paint);
            Static.HDRChangedEvent += new EventHandler(HDRChanged);
            Static.MaskStatusChangedEvent += new EventHandler(Static_MaskStatusChangedEvent);
            Static.FocusedParametersChangedEvent += new EventHandler(Static_FocusedParametersChangedEvent);
            Static.WBCheckEvent += new EventHandler(Static_WBCheckEvent);
            Language.LanguageChangedEvent += new EventHandler(Language_LanguageChangedEvent);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the control is also added to the given
        /// container. A null container throws before any event is subscribed.
        /// </summary>
        public ScrollableControl(IContainer container)
        {
            InitializeComponent();
            container.Add(this);

            Initialize();
            Parameters.Current.ParameterChanged += new EventHandler(Current_ParameterChanged);
            Parameters.ParametersChangedEvent += new EventHandler(Current_ParameterChanged);
            Static.ThumbnailPaintEvent += new PaintEventHandler(Thumbnail_Paint);
            Static.HDRChangedEvent += new EventHandler(HDRChanged);
            Static.MaskStatusChangedEvent += new EventHandler(Static_MaskStatusChangedEvent);
            Static.FocusedParametersChangedEvent += new EventHandler(Static_FocusedParametersChangedEvent);
            Static.WBCheckEvent += new EventHandler(Static_WBCheckEvent);
            Language.LanguageChangedEvent += new EventHandler(Language_LanguageChangedEvent);
        }

        /// <summary>
        /// Picks the cursor for the current mode. It is the color picker while WB checking is on.
        /// When it is off, a mask with a nonzero Number gives the brush cursor for the Brush tool
        /// and the fill cursor for any other tool; otherwise the cursor is the default arrow.
        /// </summary>
        void Static_WBCheckEvent(object sender, EventArgs e)
        {
            if (!Static.WBCheck)
            {
                if (GUI.Panels.Mask.Current.Number != 0)
                {
                    if (GUI.Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush)
                    {
                        if (this.Cursor != Static.GenericToolCursor)
                            this.Cursor = Static.GenericToolCursor;
                    }
                    else
                    {
                        if (this.Cursor != Static.FillToolCursor)
                            this.Cursor = Static.FillToolCursor;
                    }
                }
                else
                    this.Cursor = Cursors.Default;
            }
            else
                this.Cursor = Static.ColorPicker;
        }

        /// <summary>
        /// Hides the mask overlay once and repaints when the focused parameters change. Nothing
        /// happens if the overlay is already hidden.
        /// </summary>
        void Static_FocusedParametersChangedEvent(object sender, EventArgs e)
        {
            if (Static.MaskVisible)
            {
                Static.MaskVisible = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Clears the drag start and the active brush point, so neither a pan nor a stroke carries
        /// over a mask-mode change.
        /// </summary>
        void Static_MaskStatusChangedEvent(object sender, EventArgs e)
        {
            _MouseLocation = null;
            _MaskPoint = null;
        }

        void Language_LanguageChangedEvent(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// A new image turns off WB picking, fits the zoom to the window and sets VirtualSize to
        /// the scaled image size rounded to the nearest pixel. Example: width 1001 at scale 0.5
        /// gives 500.5 + 0.5 = 501. With no image, VirtualSize is 0, which disables both bars.
        /// </summary>
        void HDRChanged(object sender, EventArgs e)
        {
            if (Static.WBCheck)
            {
                Static.WBCheck = false;
            }
            if (Static.HDR != null)
            {
                Zoom.UpdateSize(Static.HDR.Size, ClientSize);
                Zoom.SetWindowScale();
                VirtualSize = new Size(
                (int)(Static.HDR.Size.Width * Zoom.Scale + 0.5),
                (int)(Static.HDR.Size.Height * Zoom.Scale + 0.5));
            }
            else
                VirtualSize = new Size(0, 0);
            
            // With the stored image rectangle cleared, mask painting and color sampling ignore
            // mouse positions while it stays null.
            _Rectangle = null;
            InvalidateChanged();
        }

        /// <summary>
        /// These three read-only properties hide the inherited auto-scroll members of the same
        /// names and always return null. Scrolling here comes from VirtualSize and the two custom
        /// bars.
        /// </summary>
        [Category("Layout")]
        public bool? AutoScroll { get { return null; } }

        [Category("Layout")]
        public bool? AutoScrollMargin { get { return null; } }

        [Category("Layout")]
        public bool? AutoScrollMinSize { get { return null; } }

        /// <summary>
        /// Rescales the bars on change. Assigning the current size does nothing, so ControlsUpdate
        /// is skipped.
        /// </summary>
        [Category("Layout")]
        public Size VirtualSize
        {
            get { return _VirtualSize; }
            set
            {
                if (_VirtualSize != value)
                {
                    // The old lengths are captured before the assignment because the rescale ratio
                    // needs them. Doubles avoid integer division.
                    double current_width = _VirtualSize.Width;
                    double current_height = _VirtualSize.Height;
                    _VirtualSize = value;
                    // The bars are recomputed before their values are rescaled, so Maximum and
                    // LargeChange already match the new length. Each value is then multiplied by
                    // new/old, keeping the same relative spot in view. Example: value 300 with
                    // width 1000 going to 2000 gives 600. An old length of 0 skips the rescale.
                    ControlsUpdate();
                    if (current_width > 0)
                        _ScrollX.Value = (int)(_ScrollX.Value * (double)_VirtualSize.Width / current_width);
                    if (current_height > 0)
                        _ScrollY.Value = (int)(_ScrollY.Value * (double)_VirtualSize.Height / current_height);
                    // LargeChange is the viewport length plus 1, so this limit is the virtual
                    // length minus the viewport. Example: 2000 - 801 + 1 = 1200. A disabled bar
                    // keeps an old LargeChange and stays at 0.
                    if (_ScrollX.Enabled && _ScrollX.Value > VirtualSize.Width - _ScrollX.LargeChange + 1)
                        _ScrollX.Value = VirtualSize.Width - _ScrollX.LargeChange + 1;
                    if (_ScrollY.Enabled && _ScrollY.Value > VirtualSize.Height - _ScrollY.LargeChange + 1)
                        _ScrollY.Value = VirtualSize.Height - _ScrollY.LargeChange + 1;
                }
            }
        }

        /// <summary>
        /// The getter returns the two bar values. The setter changes only enabled bars whose value
        /// differs, and clamps each value to the range Minimum to Maximum minus ClientSize.
        /// Example: Maximum 2000, client width 800, request 1500 gives 1200.
        /// </summary>
        [Category("Layout")]
        public Point ScrollPosition
        {
            get { return new Point(_ScrollX.Value, _ScrollY.Value); }
            set
            {
                if (_ScrollX.Enabled && _ScrollX.Value != value.X)
                {
                    if (value.X < _ScrollX.Minimum)
                        _ScrollX.Value = _ScrollX.Minimum;
                    else
                        if (value.X > _ScrollX.Maximum - ClientSize.Width)
                        _ScrollX.Value = _ScrollX.Maximum - ClientSize.Width;
                    else
                        _ScrollX.Value = value.X;
                }
                // A requested Y of -1 leaves the vertical position as it is.
                if (_ScrollY.Enabled && _ScrollY.Value != value.Y && value.Y != -1)
                {
                    if (value.Y < _ScrollY.Minimum)
                        _ScrollY.Value = _ScrollY.Minimum;
                    else
                        if (value.Y > _ScrollY.Maximum - ClientSize.Height)
                            _ScrollY.Value = _ScrollY.Maximum - ClientSize.Height;
                        else
                            _ScrollY.Value = value.Y;
                }
            }
        }

        /// <summary>
        /// Hides the base ClientSize. A bar's thickness is subtracted whenever that bar is enabled
        /// or requested, whatever its Visible state. Example: 102x102 with Both and 17-pixel bars
        /// gives 85x85.
        /// </summary>
        [Category("Layout")]
        public new Size ClientSize
        {
            get
            {
                Size result = base.ClientSize;
                if (_ScrollX.Enabled || ((_ScrollBars & ScrollBars.Horizontal) == ScrollBars.Horizontal))
                    result.Height = result.Height - _ScrollX.Size.Height;
                if (_ScrollY.Enabled || ((_ScrollBars & ScrollBars.Vertical) == ScrollBars.Vertical))
                    result.Width = result.Width - _ScrollY.Size.Width;
                return result;
            }
        }

        /// <summary>
        /// Viewport used to decide whether scrolling is needed. It is ClientSize narrowed by the
        /// left and right margins, with the height unchanged. Subclasses may override it.
        /// </summary>
        [Browsable(false)]
        protected virtual Size ScrollClientSize { get { return new Size(ClientSize.Width - Margins.Left - Margins.Right, ClientSize.Height); } }

        /// <summary>
        /// A new value recomputes the bars and repaints. Assigning the current value does nothing.
        /// </summary>
        [Category("Behavior")]
        public ScrollBars ScrollBars
        {
            get { return _ScrollBars; }
            set
            {
                if (_ScrollBars != value)
                {
                    _ScrollBars = value;
                    ControlsUpdate();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Creates the shared drawing objects and turns on double buffering. The bold font is
        /// client width / 13 points with a minimum of 10, for example 20 at width 260;
        /// OnSizeChanged recreates it. The bars stay hidden until ControlsUpdate decides otherwise.
        /// </summary>
        void Initialize()
        {
            _Font = new Font("Tahoma", Math.Max(ClientSize.Width / 13, 10), FontStyle.Bold);
            _Sf = new StringFormat(StringFormatFlags.NoWrap);
            _Sf.LineAlignment = StringAlignment.Center;
            _Sf.Alignment = StringAlignment.Center;
            _Brush2 = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            _Font2 = new Font("Tahoma", 9, FontStyle.Regular);
            DoubleBuffered = true;

            // Makes the corner panel as wide as the vertical bar and as tall as the horizontal
            // one, so it fills the gap where they meet.
            _EmptyPanel.Width = _ScrollY.Width;
            _EmptyPanel.Height = _ScrollX.Height;

            _ScrollX.Visible = false;
            _ScrollY.Visible = false;
            _EmptyPanel.Visible = false;
        }

        /// <summary>
        /// For each axis, enables the bar only when the viewport is positive and shorter than the
        /// content. Maximum becomes the content length, LargeChange the viewport plus 1, and
        /// SmallChange one fifth (horizontal) or one sixth (vertical) of the client length.
        /// Example: virtual width 2000, viewport 800 gives Maximum 2000, LargeChange 801 and
        /// SmallChange 160.
        /// </summary>
        void ControlsUpdate()
        {
            bool x = false, y = false;

            if ((ScrollClientSize.Width > 0) && (_VirtualSize.Width > ScrollClientSize.Width))
            {
                _ScrollX.Enabled = true;
                _ScrollX.Maximum = _VirtualSize.Width;
                _ScrollX.SmallChange = ClientSize.Width / 5;
                _ScrollX.LargeChange = ScrollClientSize.Width + 1;
                // Pulls the value back after the content shrank, to Maximum minus the full client
                // width. Example: Maximum 1200, client 800, value 700 gives 400.
                if (_ScrollX.Value > _ScrollX.Maximum - ClientSize.Width)
                    _ScrollX.Value = _ScrollX.Maximum - ClientSize.Width;
            }
            else
            {
                // The value is zeroed before disabling, so a disabled axis reports 0 through
                // ScrollPosition.
                _ScrollX.Value = 0;
                _ScrollX.Enabled = false;
                x = false;
            }

            // Changing Visible raises _Scroll_VisibleChanged, which reruns OnSizeChanged and this
            // method once more, because ClientSize depends on the bars.
            if (_ScrollX.Enabled || ((_ScrollBars & ScrollBars.Horizontal) == ScrollBars.Horizontal))
            {
                _ScrollX.Visible = true;
                x = true;
            }
            else
            {
                _ScrollX.Visible = false;
                x = false;
            }

            if ((ScrollClientSize.Height > 0) && (_VirtualSize.Height > ScrollClientSize.Height))
            {
                _ScrollY.Enabled = true;
                _ScrollY.Maximum = _VirtualSize.Height;
                _ScrollY.SmallChange = ClientSize.Height / 6;
                _ScrollY.LargeChange = ScrollClientSize.Height + 1;
                if (_ScrollY.Value > _ScrollY.Maximum - ClientSize.Height)
                    _ScrollY.Value = _ScrollY.Maximum - ClientSize.Height;
            }
            else
            {
                _ScrollY.Value = 0;
                _ScrollY.Enabled = false;
                y = false;
            }

            if (_ScrollY.Enabled || ((_ScrollBars & ScrollBars.Vertical) == ScrollBars.Vertical))
            {
                _ScrollY.Visible = true;
                y = true;
            }
            else
            {
                _ScrollY.Visible = false;
                y = false;
            }
            
            // The corner panel is shown only when both bars are visible.
            if( x && y)
                _EmptyPanel.Visible = true;
            else
                _EmptyPanel.Visible = false;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Recreates the bold font for the new width and disposes the old one. With a non-null e
        /// and an image, Zoom gets the new sizes. When Zoom.Position is 0, one UpdateZoom(-1) step
        /// is applied. In window-fit mode VirtualSize becomes 0, which disables the bars.
        /// ControlsUpdate then recomputes the bars for the new viewport.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (_Font != null)
                _Font.Dispose();
            _Font = new Font("Tahoma", Math.Max(ClientSize.Width / 13, 10), FontStyle.Bold);

            if ((e != null) && (ScrollClientSize.Width >= 0))
            {
                if (Static.HDR != null)
                {
                    Zoom.UpdateSize(Static.HDR.Size, this.ClientSize);
                    if (Zoom.Position == 0)
                        UpdateZoom(-1);
                    if (Zoom.IsWindow)
                        VirtualSize = new Size(0, 0);
                }
                ControlsUpdate();
            }
            this.Invalidate();
        }

        /// <summary>
        /// Zooms one or more steps around the centre of the viewport.
        /// </summary>
        public void UpdateZoom(int delta)
        {
            UpdateZoom(ClientSize.Width / 2, ClientSize.Height / 2, delta);
        }

        /// <summary>
        /// Calls Zoom.UpdateScale(delta) |delta| times, then keeps the image pixel under (x, y) at
        /// the same screen point. If the image was at least as long as the client at the old scale,
        /// the content coordinate is x plus the scroll. Otherwise the image was centred, so the
        /// centring offset is subtracted. Example: client 800, image 500 at scale 1 gives offset
        /// 150. x = 400 maps to pixel 250; at scale 2 the new scroll is 500 - 400 = 100. A delta of
        /// 0 changes no scale.
        /// </summary>
        public void UpdateZoom(int x, int y, int delta)
        {
            if (Static.HDR == null)
                return;
            float oldZoomScale = Zoom.Scale;
            for (int i = 0; i < Math.Abs(delta); i++)
                Zoom.UpdateScale(delta);

            int newScrollPositionX;
            int newScrollPositionY;
            if (ClientSize.Width <= (Static.HDR.Size.Width * oldZoomScale))
                newScrollPositionX = (int)(((x + ScrollPosition.X) / oldZoomScale) * Zoom.Scale - x + 0.5f);
            else
                newScrollPositionX = (int)(((x - (ClientSize.Width - Static.HDR.Size.Width * oldZoomScale) / 2) / oldZoomScale) * Zoom.Scale - x + 0.5f);
            if (ClientSize.Height <= (Static.HDR.Size.Height * oldZoomScale))
                newScrollPositionY = (int)(((y + ScrollPosition.Y) / oldZoomScale) * Zoom.Scale - y + 0.5f);
            else
                newScrollPositionY = (int)(((y - (ClientSize.Height - Static.HDR.Size.Height * oldZoomScale) / 2) / oldZoomScale) * Zoom.Scale - y + 0.5f);
            Point newScrollPosition = new Point(newScrollPositionX, newScrollPositionY);

            // VirtualSize is set before ScrollPosition so the new position is clamped against the
            // new bar ranges.
            VirtualSize = new Size((int)(Static.HDR.Size.Width * Zoom.Scale + 0.5f), (int)(Static.HDR.Size.Height * Zoom.Scale + 0.5f));
            ScrollPosition = newScrollPosition;
            _Resize = true;
            this.Invalidate();
        }

        /// <summary>
        /// Each wheel event is one zoom step at the cursor: +1 for a positive Delta, -1 otherwise.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            UpdateZoom(e.X, e.Y, (e.Delta > 0) ? 1 : -1);
        }

        /// <summary>
        /// A bar that appears or disappears changes ClientSize, so the size logic is rerun. The
        /// flag stops the nested call from running it again.
        /// </summary>
        void _Scroll_VisibleChanged(object sender, EventArgs e)
        {
            if (_SizeUpdating)
                return;
            _SizeUpdating = true;
            OnSizeChanged(new EventArgs());
            _SizeUpdating = false;
        }

        /// <summary>
        /// Raised with this control as sender when the user moves a bar. The control repaints after
        /// each one.
        /// </summary>
        public event ScrollEventHandler OnScrollX;
        public event ScrollEventHandler OnScrollY;

        void _ScrollX_Scroll(object sender, ScrollEventArgs e)
        {
            if (OnScrollX != null)
                OnScrollX(this, e);
            Invalidate();
        }

        void _ScrollY_Scroll(object sender, ScrollEventArgs e)
        {
            if (OnScrollY != null)
                OnScrollY(this, e);
            Invalidate();
        }

        /// <summary>
        /// Press point of a drag pan. It is null when no pan is active.
        /// </summary>
        Point? _MouseLocation = null;
        /// <summary>
        /// Scroll position captured at the press. Pan offsets are measured from it.
        /// </summary>
        Point? _ScrollPosition = null;
        /// <summary>
        /// Last image pixel of the current brush stroke, with the color sampled when the stroke
        /// began. It is null between strokes.
        /// </summary>
        MaskPoint _MaskPoint = null;
        /// <summary>
        /// Set when a press is used by another mode or the mouse moved. It blocks the click-to-zoom
        /// toggle on release.
        /// </summary>
        bool _LockZoom = false;
        Font _Font = null;
        StringFormat _Sf = null;
        SolidBrush _Brush2 = null;
        Font _Font2 = null;
        int px = 0;
        int py = 0;
        int sx = 0;
        int sy = 0;

        /// <summary>
        /// Chooses the press action. Without an image, only a non-left press can end WB picking. In
        /// WB mode, a left press with a sampled color applies the white balance, and any other
        /// button leaves the mode. In mask mode without Space, left or right starts a brush stroke
        /// or a fill. Otherwise a right press shows Parameters.Original until OnMouseUp.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            _LockZoom = false;
            _Location = e.Location;

            // Ends any earlier stroke before a new action is chosen.
            _MaskPoint = null;

            if (Static.HDR == null)
            {
                if (Static.WBCheck && e.Button != MouseButtons.Left)
                    Static.WBCheck = false;
                return;
            }



            // Drag start and scroll are saved before the mode branches, so Space-held panning in
            // mask mode has a start point.
            _MouseLocation = e.Location;
            _ScrollPosition = ScrollPosition;
            if (Static.WBCheck)
            {
                _LockZoom = true;
                if (e.Button == MouseButtons.Left)
                {
                    if (Static.CurrentColor != null)
                    {
                        Static.WhiteBalanceChanged();
                        return;
                    }
                }
                else if (e.Button != MouseButtons.Left)
                {
                    Static.WBCheck = false;
                    return;
                }
            }
            else if ((Static.MaskStatus) && (_Space == false))
            {
                _LockZoom = true;
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    if (e.Button == MouseButtons.Left)
                        _Avers = true;
                    else
                        _Avers = false;
                    if ((_Rectangle != null) && (_VisualBitmap != null) && _Rectangle.Value.Contains(e.Location))
                    {
                        float scale;
                        if (Static.HDR != null)
                            scale = Zoom.Scale >= 1 ? Zoom.Scale : 1 * Static.HDR.ScaleCorrection;
                        else
                            scale = Zoom.Scale > 1 ? Zoom.Scale : 1;
                        // Maps the screen point to an image pixel as (screen - rectangle origin +
                        // scroll) / scale. Example: click (250, 130), rectangle at (50, 30),
                        // scroll (100, 0), scale 2 gives (150, 50).
                        int x = (int)((e.X - _Rectangle.Value.X + ScrollPosition.X) / scale);
                        int y = (int)((e.Y - _Rectangle.Value.Y + ScrollPosition.Y) / scale);
                        ColorRGB color = Static.HDR.GetMaskColor(x, y);
                        if (GUI.Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush)
                        {
                            _MaskPoint = new MaskPoint(x, y, color);
                            _MaskScreenPoint = e.Location;
                            if (Static.HDR != null)
                            {
                                // Brush size in image pixels is 60 divided by the scale. Example:
                                // Zoom.Scale 2 gives 30. The stroke starts with a single dot at
                                // the press point.
                                int size = (int)((Zoom.Scale >= 1) ?
                                    60 / Zoom.Scale : 60 / Static.HDR.ScaleCorrection);
                                Static.HDR.SetMask(
                                    _MaskPoint.X,
                                    _MaskPoint.Y,
                                    _MaskPoint.X,
                                    _MaskPoint.Y,
                                    _MaskPoint.Color.R,
                                    _MaskPoint.Color.G,
                                    _MaskPoint.Color.B,
                                    size,
                                    Parameters.Source.MaskNumber,
                                    GUI.Panels.Mask.IntelligentTool,
                                    _Avers);
                            }
                        }
                        else
                        {
                            // The current cursor is saved so it can be restored after the wait
                            // cursor is shown during FillMask.
                            Cursor cursor = this.Cursor;
                            this.Cursor = Cursors.WaitCursor;
                            Static.HDR.FillMask(
                                color.R,
                                color.G,
                                color.B,
                                Parameters.Source.MaskNumber,
                                GUI.Panels.Mask.IntelligentTool,
                                _Avers);
                            _MaskPoint = null;
                            this.Cursor = cursor;
                        }
                        MaskRefresh();
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                _LockZoom = true;
                Parameters.Original = true;
                _ParametersChanged = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Moves the brush ring and locks zoom after more than one pixel of travel. Over the image
        /// it samples colors; outside it clears them, keeping CurrentColor while Freeze is on. It
        /// takes focus so keys reach the control. It then either pans or extends a brush stroke.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            _MaskScreenPoint = e.Location;

            if ((Math.Abs(e.Location.X - _Location.X) > 1) || (Math.Abs(e.Location.Y - _Location.Y) > 1))
                _LockZoom = true;

            if ((_Rectangle != null) && (_VisualBitmap != null) && _Rectangle.Value.Contains(e.Location))
            {
                
                // Hover sampling divides the offset from the rectangle origin by Zoom.Scale, or by
                // 1 when the zoom is at most 1.
                float scale = Zoom.Scale > 1 ? Zoom.Scale : 1;

                if (Static.WBCheck)
                    Static.CurrentWhiteColor = Static.HDR.GetWhiteColor((int)((e.X - _Rectangle.Value.X) / scale), (int)((e.Y - _Rectangle.Value.Y) / scale));
                if (!Static.Freeze)
                    Static.CurrentColor = Static.HDR.GetColor((int)((e.X - _Rectangle.Value.X) / scale), (int)((e.Y - _Rectangle.Value.Y) / scale));
            }
            else
            {
                if (!Static.Freeze)
                    Static.CurrentColor = null;
                Static.CurrentWhiteColor = null;
            }

            if (!Focused)
                Focus();
            
            if (Static.WBCheck)
                return;

            if (Static.HDR == null)
                return;

            if ((!Static.MaskStatus) || (_Space == true))
            {
                // && binds tighter than ||. The pan stops when no drag was started, or when the
                // content fits on both axes.
                if ((_MouseLocation == null) || (_VirtualSize.Width <= ScrollClientSize.Width) && (_VirtualSize.Height <= ScrollClientSize.Height))
                    return;
                if (this.Cursor != Cursors.NoMove2D)
                    this.Cursor = Cursors.NoMove2D;
                // New scroll = scroll at press minus mouse travel. Example: press x 300, scroll
                // 500, mouse now at 250 gives 550. Content follows the cursor.
                Point newScrollPosition = new Point(_ScrollPosition.Value.X - e.X + _MouseLocation.Value.X, _ScrollPosition.Value.Y - e.Y + _MouseLocation.Value.Y);
                ScrollPosition = newScrollPosition;
                Invalidate();
            }
            else
            {
                if (_MaskPoint != null)
                {
                    float scale;
                    if (Static.HDR != null)
                        scale = Zoom.Scale >= 1 ? Zoom.Scale : 1 * Static.HDR.ScaleCorrection;
                    else
                        scale = Zoom.Scale > 1 ? Zoom.Scale : 1;
                    int newX = (int)((e.X - _Rectangle.Value.X + ScrollPosition.X) / scale);
                    int newY = (int)((e.Y - _Rectangle.Value.Y + ScrollPosition.Y) / scale);
                    if (Static.HDR != null)
                    {
                        if ((_MaskPoint.X != newX) || (_MaskPoint.Y != newY))
                        {
                            float SelectedSize = (int)((Zoom.Scale >= 1) ?
                                60 / Zoom.Scale : 60 / Static.HDR.ScaleCorrection);
                            int size = (int)SelectedSize;
                            // The minimum step is a sixth of the brush size, at least 1. Shorter
                            // moves paint nothing and the last point stays put.
                            float minSize = Math.Max(1, SelectedSize / 6);
                            float dx = newX - _MaskPoint.X;
                            float dy = newY - _MaskPoint.Y;
                            float rawDistance = (float)Math.Sqrt(dx * dx + dy * dy);
                            if (rawDistance >= minSize)
                            {
                                // Scales the movement to one step length, counts whole steps and
                                // moves the end point by exactly that many. Example: size 30, step
                                // 5, dx 12 gives 2 steps and an end 10 pixels on; the remaining 2
                                // pixels wait for the next move.
                                dx = dx / rawDistance * minSize;
                                dy = dy / rawDistance * minSize;
                                // For a purely vertical move dx is 0, so the step count uses dy
                                // instead.
                                int laststep = (int)((dx != 0) ? (newX - _MaskPoint.X) / dx : (newY - _MaskPoint.Y) / dy);
                                newX = (int)(_MaskPoint.X + dx * laststep);
                                newY = (int)(_MaskPoint.Y + dy * laststep);
                                Static.HDR.SetMask(
                                    _MaskPoint.X,
                                    _MaskPoint.Y,
                                    newX,
                                    newY,
                                    _MaskPoint.Color.R,
                                    _MaskPoint.Color.G,
                                    _MaskPoint.Color.B,
                                    size,
                                    Parameters.Source.MaskNumber,
                                    GUI.Panels.Mask.IntelligentTool,
                                    _Avers);
                                _MaskPoint.X = newX;
                                _MaskPoint.Y = newY;
                            }
                        }
                    }
                    else
                    {
                        _MaskPoint.X = newX;
                        _MaskPoint.Y = newY;
                    }
                }
                // Repaints synchronously on every move in mask mode, so the brush ring follows the
                // cursor.
                MaskRefresh();
            }
        }

        /// <summary>
        /// In WB or mask mode (without Space), release restores the tool cursor, ends the stroke,
        /// repaints and returns, so no zoom toggle happens. Otherwise it ends the pan and the
        /// Original preview. An unlocked left click then toggles between window fit and native
        /// scale at the click and starts the 300 ms timer.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (Static.WBCheck || ((Static.MaskStatus) && (_Space == false)))
            {
                if (Static.MaskStatus)
                {
                    if (GUI.Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush)
                    {
                        if (this.Cursor != Static.GenericToolCursor)
                            this.Cursor = Static.GenericToolCursor;
                    }
                    else
                    {
                        if (this.Cursor != Static.FillToolCursor)
                            this.Cursor = Static.FillToolCursor;
                    }
                }
                _MaskPoint = null;
                this.Invalidate();
                return;
            }

            if (_Space == false)
                Cursor = Cursors.Default;
            _MouseLocation = null;
            if (e.Button == MouseButtons.Right)
            {
                Parameters.Original = false;
                Invalidate();
            }

            // While the timer runs, a second click in quick succession cannot toggle the zoom
            // again.
            if (_LockZoom || _Timer.Enabled)
                return;

            if (e.Button == MouseButtons.Left)
            {
                if (Static.HDR != null)
                {
                    _Timer.Start();
                    if (!Zoom.IsWindow)
                        SetWindowScale();
                    else
                        SetNativeScale(e);
                }
            }
        }

        /// <summary>
        /// Same zoom toggle as a plain click, but not in mask mode. Because the first click's
        /// release already started the timer, a double click right after a toggle is ignored.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (_Timer.Enabled)
                return;

            if (e.Button == MouseButtons.Left)
            {
                if (Static.HDR != null && !Static.MaskStatus)
                {
                    _Timer.Start();
                    if (!Zoom.IsWindow)
                        SetWindowScale();
                    else
                        SetNativeScale(e);
                }
            }
        }

        /// <summary>
        /// Focus lets key handling work as soon as the pointer is over the control. The mask
        /// overlay is shown again if hidden.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Focus();
            if (!Static.MaskVisible)
            {
                Static.MaskVisible = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Clears the sampled colors (CurrentColor survives while frozen) and moves the ring
        /// off-screen before a local repaint. When a mask is selected (MaskNumber &gt; 0), the
        /// image is asked to update it.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Static.CurrentWhiteColor = null;
            if (!Static.Freeze)
                Static.CurrentColor = null;
            _MaskScreenPoint.X = -1000;
            _MaskScreenPoint.Y = -1000;
            LocalRefresh();
            if (Static.HDR != null)
                if (Parameters.Source.MaskNumber > 0)
                   Static.HDR.UpdateMask(Parameters.Source.MaskNumber);
            Invalidate();
        }

        /// <summary>
        /// Draws a 90-pixel circle around _MaskScreenPoint: a solid white outline with black
        /// 5-on/5-off dashes over it, so the ring shows on both light and dark pixels.
        /// </summary>
        void DrawControlPoints(Graphics g)
        {
            int x = _MaskScreenPoint.X;
            int y = _MaskScreenPoint.Y;
            Pen pen = new Pen(Color.White);
            Pen pen2 = new Pen(Color.Black);
            pen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            pen2.DashPattern = new float[] { 5, 5 };
            g.DrawEllipse(pen, x - 45, y - 45, 90, 90);
            g.DrawEllipse(pen2, x - 45, y - 45, 90, 90);
            pen.Dispose();
            pen2.Dispose();
        }

        /// <summary>
        /// Fit-to-window zoom. VirtualSize 0 disables both bars and resets the scroll to 0.
        /// </summary>
        public void SetWindowScale()
        {
            if (Static.HDR == null)
                return;
            Zoom.SetWindowScale();
            VirtualSize = new Size(0, 0);
            Invalidate();
        }

        /// <summary>
        /// Native scale around the viewport centre, using a synthetic left click.
        /// </summary>
        public void SetNativeScale()
        {
            SetNativeScale(new MouseEventArgs(MouseButtons.Left, 0, ClientSize.Width / 2, ClientSize.Height / 2, 0));
        }
        /// <summary>
        /// The target scroll is computed before Zoom.SetNativeScale because it needs the current
        /// scale. It uses the same anchoring as UpdateZoom with a new scale of 1. Example: scale
        /// 0.5, e.X 400, scroll 200 gives 600 / 0.5 - 400 = 800. VirtualSize becomes the exact
        /// image size.
        /// </summary>
        private void SetNativeScale(MouseEventArgs e)
        {
            if (Static.HDR == null)
                return;
            int newScrollPositionX;
            int newScrollPositionY;
            if (ClientSize.Width <= (Static.HDR.Size.Width * Zoom.Scale))
                newScrollPositionX = (int)(((e.X + ScrollPosition.X) / Zoom.Scale) - e.X + 0.5f);
            else
                newScrollPositionX = (int)(((e.X - (ClientSize.Width - Static.HDR.Size.Width * Zoom.Scale) / 2) / Zoom.Scale) - e.X + 0.5f);
            if (ClientSize.Height <= (Static.HDR.Size.Height * Zoom.Scale))
                newScrollPositionY = (int)(((e.Y + ScrollPosition.Y) / Zoom.Scale) - e.Y + 0.5f);
            else
                newScrollPositionY = (int)(((e.Y - (ClientSize.Height - Static.HDR.Size.Height * Zoom.Scale) / 2) / Zoom.Scale) - e.Y + 0.5f);
            Point newScrollPosition = new Point(newScrollPositionX, newScrollPositionY);

            Zoom.SetNativeScale();
            VirtualSize = new Size(Static.HDR.Size.Width, Static.HDR.Size.Height);
            ScrollPosition = newScrollPosition;
            Invalidate();
        }

        internal void ScrollableControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Arrow-key step is one eighth of the larger client length. Example: 800x600 gives
            // 100. ScrollPosition clamps the result.
            int delta = ClientSize.Width > ClientSize.Height ? ClientSize.Width / 8 : ClientSize.Height / 8;

            if (e.KeyCode == Keys.Right)
            {
                ScrollPosition = new Point(ScrollPosition.X + delta, ScrollPosition.Y);
                Invalidate();
            }
            else if (e.KeyCode == Keys.Left)
            {
                ScrollPosition = new Point(ScrollPosition.X - delta, ScrollPosition.Y);
                Invalidate();
            }
            else if (e.KeyCode == Keys.Down)
            {
                ScrollPosition = new Point(ScrollPosition.X, ScrollPosition.Y + delta);
                Invalidate();
            }
            else if (e.KeyCode == Keys.Up)
            {
                ScrollPosition = new Point(ScrollPosition.X, ScrollPosition.Y - delta);
                Invalidate();
            }
            else if (e.KeyCode == Keys.N)
            {
                // N shows the original image while held, and F freezes the color readout; KeyUp
                // undoes both.
                if (!Parameters.Original)
                {
                    Parameters.Original = true;
                    Invalidate();
                }
            }
            else if (e.KeyCode == Keys.F)
            {
                Static.Freeze = true;
            }
            else if (e.KeyCode == Keys.Space)
            {
                // The flag ignores key auto-repeat. Clearing _MouseLocation makes panning start
                // from the next press.
                if (_Space == false)
                {
                    _Space = true;
                    _MouseLocation = null;
                    this.Cursor = Cursors.NoMove2D;
                    LocalRefresh();
                }
            }
            else if ((e.KeyCode == Keys.Oemplus) || (e.KeyCode == Keys.Add))
            {
                UpdateZoom(1);
            }
            else if ((e.KeyCode == Keys.OemMinus) || (e.KeyCode == Keys.Subtract))
            {
                UpdateZoom(-1);
            }
            else if ((e.KeyCode == Keys.D0) || (e.KeyCode == Keys.NumPad0))
            {
                // Shift+0 fits the window; 0 alone shows native scale.
                if (e.Shift)
                    SetWindowScale();
                else
                    SetNativeScale();
            }
        }

        /// <summary>
        /// Reverses the held-key modes from KeyDown. Releasing Space restores the mask tool cursor
        /// in mask mode, or the default arrow.
        /// </summary>
        internal void ScrollableControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.N)
            {
                Parameters.Original = false;
                Invalidate();
            }
            else if (e.KeyCode == Keys.F)
            {
                Static.Freeze = false;
            }
            else if (e.KeyCode == Keys.Space)
            {
                _Space = false;
                if (Static.MaskStatus)
                {
                    if (GUI.Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush)
                    {
                        if (this.Cursor != Static.GenericToolCursor)
                            this.Cursor = Static.GenericToolCursor;
                    }
                    else
                    {
                        if (this.Cursor != Static.FillToolCursor)
                            this.Cursor = Static.FillToolCursor;
                    }
                }
                else
                    this.Cursor = Cursors.Default;
                LocalRefresh();
            }
        }

        /// <summary>
        /// Marks every key as an input key, so arrows and similar keys reach KeyDown instead of
        /// moving focus.
        /// </summary>
        void ScrollableControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            e.IsInputKey = true;
        }

        /// <summary>
        /// Draws the thumbnail letterboxed into the thumbnail panel, darkens it, then redraws it
        /// undimmed inside a clip showing the visible area. Any exception is swallowed and nothing
        /// more is drawn.
        /// </summary>
        void Thumbnail_Paint(object sender, PaintEventArgs e)
        {
            if (Static.HDR == null)
                return;

            try
            {
                float scaleW = (float)Static.ThumbnailPanel.Width / Static.HDR.ThumbnailBitmap.Width;
                float scaleH = (float)Static.ThumbnailPanel.Height / Static.HDR.ThumbnailBitmap.Height;
                Rectangle rtn;
                // The smaller ratio fits the bitmap, and the other axis is centred. Example: panel
                // 200x150, bitmap 400x200 gives ratios 0.5 and 0.75, so 200x100 drawn at y = 25.
                if (scaleW < scaleH)
                {
                    int width = (int)(Static.HDR.ThumbnailBitmap.Width * scaleW);
                    int height = (int)(Static.HDR.ThumbnailBitmap.Height * scaleW);
                    rtn = new Rectangle(
                        0,
                        (Static.ThumbnailPanel.Height - height) / 2,
                        width,
                        height);
                }
                else
                {
                    int width = (int)(Static.HDR.ThumbnailBitmap.Width * scaleH);
                    int height = (int)(Static.HDR.ThumbnailBitmap.Height * scaleH);
                    rtn = new Rectangle(
                        (Static.ThumbnailPanel.Width - width) / 2,
                        0,
                        width,
                        height);
                }
           
                e.Graphics.DrawImage(Static.HDR.ThumbnailBitmap, rtn);

                using (SolidBrush brush = new SolidBrush(Color.FromArgb(192, 92, 92, 92)))
                {
                    e.Graphics.FillRectangle(brush, rtn);
                }

                // Maps the scroll offset into thumbnail space. The highlight spans the whole
                // thumbnail on an axis where the scaled image fits the client, and client /
                // scaled-image of it otherwise.
                float x = rtn.X + ScrollPosition.X * rtn.Width / (Static.HDR.Size.Width * Zoom.Scale);
                float y = rtn.Y + ScrollPosition.Y * rtn.Height / (Static.HDR.Size.Height * Zoom.Scale);
                float width2 = rtn.Width;
                float height2 = rtn.Height;
                if (Static.HDR.Size.Width * Zoom.Scale > ClientSize.Width)
                    width2 = width2 * ClientSize.Width / (Static.HDR.Size.Width * Zoom.Scale);
                if (Static.HDR.Size.Height * Zoom.Scale > ClientSize.Height)
                    height2 = height2 * ClientSize.Height / (Static.HDR.Size.Height * Zoom.Scale);
                e.Graphics.SetClip(new RectangleF(x, y, width2, height2));
                e.Graphics.DrawImage(Static.HDR.ThumbnailBitmap, rtn);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises _Local, then repaints synchronously rather than waiting for an Invalidate.
        /// </summary>
        void LocalRefresh()
        {
            _Local = true;
            Refresh();
        }

        static int counter = 0;

        /// <summary>
        /// True while Space is held. Mouse drags then pan even in mask mode.
        /// </summary>
        bool _Space = false;
        /// <summary>
        /// These three flags are raised just before a repaint to mark what kind of change caused
        /// it.
        /// </summary>
        bool _Local = false;
        bool _Histogram = false;
        bool _ParametersChanged = false;

        /// <summary>
        /// Like LocalRefresh, but also raises _Histogram. Used after mask edits and on each mouse
        /// move in mask mode.
        /// </summary>
        void MaskRefresh()
        {
            _Local = true;
            _Histogram = true;
            Refresh();
        }

        /// <summary>
        /// Marks a parameter change and queues an asynchronous repaint.
        /// </summary>
        void InvalidateChanged()
        {
            _ParametersChanged = true;
            Invalidate();
        }

        void Current_ParameterChanged(object sender, EventArgs e)
        {
            InvalidateChanged();
        }

        /// <summary>
        /// Stops on the first tick, so the timer is a one-shot 300 ms window during which click and
        /// double-click zoom toggles are skipped.
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            _Timer.Stop();
        }
    }
}

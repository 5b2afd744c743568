/*
 * Shows one parameter as a slider with a linked number box above a chart panel, where the user
 * adds, drags, deletes and sizes points over a 0–359 horizontal range and +100 to −100 vertical
 * range. Mouse handlers on the panel change _Points, _FocusedPoint and _SelectedPoint and note the
 * kind of edit in _PointOperation. ParametersChanged records that edit as a history message at the
 * next mouse press, release or leave. The slider and number box copy each other's value, and
 * VParameterChanged records slider changes against the baseline in _Value. When
 * Parameters.Source.MaskNumber is 0, painting resamples the points into Tables and draws the
 * resulting curve.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WELLEVIK.GUI
{
    /// <summary>
    /// Предоставляет графический контрол, в котором отображается параметр.
    /// </summary>
    public partial class ParameterChartControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// The kind of chart edit made since the last record. ParametersChanged turns it into a
        /// history message and sets it back to None.
        /// </summary>
        private enum PointOperation
        {
            None, Add, Delete, Move, Radius
        }

        /// <summary>
        /// The chart's points. They are re-sorted by X after each add and move, so drawing and the
        /// neighbour spacing in the drag see them from left to right.
        /// </summary>
        private List<PointLCH> _Points = new List<PointLCH>();
        /// <summary>
        /// Snapshot that Reset restores on a right click on the slider. The Points setter refreshes
        /// it only when Parameters.History is false.
        /// </summary>
        private List<PointLCH> _CopyPoints = new List<PointLCH>();
        /// <summary>
        /// The point under the cursor, drawn in FocusedColor. FindFocusPoint keeps at most one
        /// point flagged as focused.
        /// </summary>
        private PointLCH _FocusedPoint;
        /// <summary>
        /// The point whose radius marker is drawn under the plot. Dragging, the radius strip and
        /// the mouse wheel act on this point.
        /// </summary>
        private PointLCH _SelectedPoint;
        /// <summary>
        /// Plot area inside _Panel, inset 1 px with 18 px kept at the bottom for the radius scale.
        /// For example, a client size of 198×110 gives (1, 1, 196, 92). It stays zero-width until
        /// the first paint or resize.
        /// </summary>
        private Rectangle _Rectangle = new Rectangle(0, 0, 0, 0);
        private Font _Font = new Font("Tahoma", 7.5F);
        private bool _ChartEnable;
        /// <summary>
        /// Horizontal offset of the label from its default X of 2.
        /// </summary>
        private int _LabelMargin;
        private ColorRGB? _CurrentColor = null;
        private PointOperation _PointOperation;
        /// <summary>
        /// Measures the time since the previous left release on the slider, or since construction.
        /// Two releases less than 200 ms apart reset the parameter.
        /// </summary>
        private Stopwatch _Time = Stopwatch.StartNew();
        /// <summary>
        /// True from a left press on a point, or from adding a point, until mouse up. While it is
        /// set, the Points setter and right-click delete are ignored.
        /// </summary>
        private bool _Move;
        /// <summary>
        /// True while the radius marker is being dragged in the strip below the plot.
        /// </summary>
        private bool _RadiusMove;
        /// <summary>
        /// True while the cursor is over the radius strip. The marker is then drawn black instead
        /// of grey.
        /// </summary>
        private bool _RadiusFocus;
        /// <summary>
        /// Baseline slider value that VParameterChanged compares against. After a restore to
        /// default it is set to −1000, so the next comparison always differs and records "set
        /// default".
        /// </summary>
        private int _Value;

        public ParameterChartControl()
        {
            InitializeComponent();
            // Keeps CurrentColor in step with the shared Static.CurrentColor, which the paint step
            // uses to mark the hue on the curve.
            Static.CurrentColorChangedEvent += Static_CurrentColorChangedEvent;
        }

        /// <summary>
        /// Получает или задает значение, указывающее, включен график или нет.
        /// </summary>
        public bool ChartEnabled
        {
            get { return _ChartEnable; }
            set
            {
                _ChartEnable = value;
                // Calls OnEnabledChanged even though Enabled itself is unchanged, so
                // enabled-change handling runs. Refresh then redraws the chart with the new state.
                OnEnabledChanged(null);
                Refresh();
            }
        }

        [Browsable(false)]
        public ColorRGB? CurrentColor
        {
            get
            {
                return _CurrentColor;
            }
            set
            {
                // Repaints the panel only when the colour really changes.
                if (!ColorRGB.Equals(_CurrentColor, value))
                {
                    _CurrentColor = value;
                    _Panel.Invalidate();
                }
            }
        }

        private void Static_CurrentColorChangedEvent(object sender, EventArgs e)
        {
            CurrentColor = Static.CurrentColor;
        }

        public virtual bool Lights { get; set; }

        [DefaultValue(false)]
        public string Label
        {
            get { return _Label.Text; }
            set { _Label.Text = value; }
        }

        [DefaultValue(0)]
        public int LabelMargin
        {
            get { return _LabelMargin; }
            set
            {
                if (_LabelMargin != value)
                {
                    _LabelMargin = value;
                    // Moves only the X of the label. For example, a margin of 10 places it at X 12
                    // and keeps its Y.
                    _Label.Location = new Point(_LabelMargin + 2, _Label.Location.Y);
                }
            }
        }

        [DefaultValue(0)]
        public int EditValue
        {
            // This is the slider's value. Setting it runs TrackBar_EditValueChanged, which updates
            // the number box and the data binding.
            get { return _TrackBar.Value; }
            set
            {
                if (_TrackBar.Value != value)
                {
                    _TrackBar.Value = value;
                }
            }
        }

        public int MinValue
        {
            get { return _TrackBar.Properties.Minimum; }
            set
            {
                // Applies the same bound to the slider and the number box so both accept the same
                // range.
                _TrackBar.Properties.Minimum = value;
                _TextEdit.Properties.MinValue = value;
            }
        }

        public int MaxValue
        {
            get { return _TrackBar.Properties.Maximum; }
            set
            {
                _TrackBar.Properties.Maximum = value;
                _TextEdit.Properties.MaxValue = value;
            }
        }

        [Browsable(false)]
        protected virtual Bitmap Bitmap
        {
            // The base class draws no background image; the paint step skips it while this is
            // null.
            get { return null; }
        }

        [Browsable(false)]
        protected Rectangle BitmapRegion
        {
            get { return _Rectangle; }
        }

        [Browsable(false)]
        public virtual float[] Tables
        {
            // One entry per hue degree, indexed 0–359 by the paint step. The base class returns
            // all zeros.
            get { return new float[360]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public List<PointLCH> Points
        {
            get
            {
                // In the designer this returns an empty list, so no points are serialized into
                // designer code.
                if (DesignMode)
                {
                    return new List<PointLCH>();
                }
                // Returns copies so callers cannot change the points held here.
                return PointLCH.Clone(_Points);
            }
            set
            {
                // Ignores assignments during a drag, so the point being dragged is not replaced
                // mid-move.
                if (_Move)
                {
                    return;
                }
                _Points = PointLCH.Clone(value);
                // When History is on, _CopyPoints keeps its earlier snapshot, so Reset goes back
                // to it rather than to this value.
                if (!Parameters.History)
                {
                    _CopyPoints = PointLCH.Clone(value);
                }
                // Builds each point's hit-test path for the current plot size.
                PointLCH.CreateGraphicsPath(_Points, _Rectangle.Width, _Rectangle.Height);
                // After replacing the list, the first point becomes selected. With an empty list
                // there is no selection.
                if (_Points.Count > 0)
                {
                    _SelectedPoint = _Points[0];
                    _SelectedPoint.Selected = true;
                }
                else
                {
                    _SelectedPoint = null;
                }
                // Clears the hover reference because it pointed into the replaced list.
                _FocusedPoint = null;
                if (Parameters.Source.MaskNumber == 0)
                {
                    ResamplingService.Resample(_Points, Tables);
                }
                // Redraws without raising PointsChanged, then notifies Parameters.Current
                // directly.
                Refresh(false);
                Parameters.Current.Changed();
            }
        }

        [Browsable(false)]
        protected virtual Color PointColor
        {
            get { return Color.Black; }
        }

        [Browsable(false)]
        protected virtual Color FocusedColor
        {
            get { return Color.White; }
        }

        public event EventHandler ValueChanged;
        /// <summary>
        /// Sends this control and null arguments whatever e is, then notifies Parameters.Current.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }
            Parameters.Current.Changed();
        }

        public event EventHandler PointsChanged;
        protected virtual void OnPointsChanged(EventArgs e)
        {
            if (PointsChanged != null)
            {
                PointsChanged(this, null);
            }
            Parameters.Current.Changed();
        }

        /// <summary>
        /// Goes through the Points setter, so the snapshot is cloned, reselected and resampled.
        /// Refresh(true) then raises PointsChanged.
        /// </summary>
        private void Reset()
        {
            Points = _CopyPoints;
            Refresh(true);
        }

        /// <summary>
        /// Copies into the box only when the values differ, which stops a loop with
        /// _TextEdit_ValueChanged writing back. The bound EditValue is then written to its source
        /// at once.
        /// </summary>
        private void TrackBar_EditValueChanged(object sender, EventArgs e)
        {
            if (_TextEdit.Value != _TrackBar.Value)
            {
                _TextEdit.Value = _TrackBar.Value;
                _TextEdit.Refresh();
            }
            OnValueChanged(null);
            Binding binding = DataBindings["EditValue"];
            if (binding != null)
            {
                binding.WriteValue();
            }
        }

        /// <summary>
        /// Repaints immediately. With update true it also raises PointsChanged, which marks
        /// Parameters.Current as changed.
        /// </summary>
        private void Refresh(bool update)
        {
            _Panel.Refresh();
            if (update)
            {
                OnPointsChanged(null);
            }
        }

        private void _Panel_Paint(object sender, PaintEventArgs e)
        {
            // Works out the plot area here when painting comes before any SizeChanged.
            if(_Rectangle.Width == 0)
            {
                _Rectangle = new Rectangle(1, 1, _Panel.ClientSize.Width - 2, _Panel.ClientSize.Height - 18);
            }
            Graphics graphics = e.Graphics;
            if (Bitmap != null)
            {
                graphics.DrawImage(Bitmap, _Rectangle.X, _Rectangle.Y);
            }
            Pen focusedPen = new Pen(FocusedColor);
            Pen pointPen = new Pen(PointColor);

            Brush focusedBrush = new SolidBrush(FocusedColor);
            Brush pointBrush = new SolidBrush(PointColor);

            Pen tickPen = new Pen(Color.FromArgb(255, 70, 70, 70));
            try
            {
                // Baseline of the radius scale, drawn 5 px below the plot.
                graphics.DrawLine(tickPen,
                    _Rectangle.X,
                    _Rectangle.Y + _Rectangle.Height + 5,
                    _Rectangle.X + _Rectangle.Width - 1,
                    _Rectangle.Y + _Rectangle.Height + 5);
            }
            finally
            {
                if (tickPen != null) tickPen.Dispose();
            }
            Pen radiusPen = new Pen(_RadiusFocus ? Color.Black : Color.FromArgb(255, 70, 70, 70));
            try
            {
                Brush brush = new SolidBrush(Color.FromArgb(255, 64, 64, 64));
                try
                {
                    // End labels of the radius scale: 1 at the left and 100 at the right.
                    graphics.DrawString("1", _Font, brush,
                    _Rectangle.X - 2,
                    _Rectangle.Y + _Rectangle.Height + 6);
                    graphics.DrawString("100", _Font, brush,
                        _Rectangle.X + _Rectangle.Width - 16,
                        _Rectangle.Y + _Rectangle.Height + 6);
                }
                finally
                {
                    if (brush != null) brush.Dispose();
                }
                if (_SelectedPoint != null)
                {
                    // Places the marker at an X from the radius over width − 2. For example, width
                    // 196 and radius 50 give 194·50/100 + 1 = 98. The lines below draw an upward
                    // triangle that widens from 1 to 11 px.
                    int x = ((_Rectangle.Width - 2) * _SelectedPoint.Radius / 100) + 1;
                    int y = _Rectangle.Y + _Rectangle.Height + 8;
                    graphics.DrawLine(radiusPen, x, y, x, y + 1);
                    graphics.DrawLine(radiusPen, x - 1, y + 1, x + 1, y + 1);
                    graphics.DrawLine(radiusPen, x - 2, y + 2, x + 2, y + 2);
                    graphics.DrawLine(radiusPen, x - 3, y + 3, x + 3, y + 3);
                    graphics.DrawLine(radiusPen, x - 4, y + 4, x + 4, y + 4);
                    graphics.DrawLine(radiusPen, x - 5, y + 5, x + 5, y + 5);
                }
            }
            finally
            {
                if (radiusPen != null) radiusPen.Dispose();
            }
            // Maps a plot column to a table index. For example, width 196 gives k = 359/195 ≈
            // 1.84, so column 195 reads index 359.
            float k = 359F / (_Rectangle.Width - 1);
            if (Parameters.Source.MaskNumber == 0)
            {
                ResamplingService.Resample(_Points, Tables);
                Point[] divPoints = new Point[_Rectangle.Width];
                for (int i = 0; i < divPoints.Length; i++)
                {
                    // Table value 100 maps to the top row and −100 to the bottom row. For example,
                    // with height 92 and Y 1, a value of 0 gives 1 + 45.5, which becomes row 46.
                    divPoints[i] = new Point(_Rectangle.X + i, (int)(_Rectangle.Y + ((Tables[(int)(k * i)] - 100) * (_Rectangle.Height - 1) / -200)));
                }
                graphics.DrawLines(pointPen, divPoints);
                if (_CurrentColor != null)
                {
                    // Uses the current colour's hue both as a table index and, divided by k, as
                    // the column. A 3×3 square is drawn there on the curve.
                    int hue = ColorRGBA.GetH((int)(_CurrentColor.Value.R * 65535), (int)(_CurrentColor.Value.G * 65535), (int)(_CurrentColor.Value.B * 65535));
                    var point = new Point((int)(hue / k + _Rectangle.X), (int)(_Rectangle.Y + (Tables[hue] - 100) * _Rectangle.Height / -200));
                    graphics.FillRectangle(focusedBrush, point.X - 1, point.Y - 1, 3, 3);
                }
            }
            Pen borderPen = new Pen(Color.FromArgb(255, 92, 92, 92));
            try
            {
                // Border drawn one pixel outside the plot on every side.
                graphics.DrawRectangle(borderPen, _Rectangle.X - 1, _Rectangle.Y - 1, _Rectangle.Width + 1, _Rectangle.Height + 1);
            }
            finally
            {
                if (borderPen != null) borderPen.Dispose();
            }
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            // Clips the point drawing to the plot, so dots near the edge are cut off at the
            // border.
            graphics.SetClip(_Rectangle);
            for (int i = 0; i < _Points.Count; i++)
            {
                var point = _Points[i];
                // Each point is a 5 px dot centred on its position. The selected point also gets a
                // 9 px ring.
                graphics.FillEllipse(point != null && point.Focused ? focusedBrush : pointBrush, point.GetX(_Rectangle.Width) + _Rectangle.X - 2, point.GetY(_Rectangle.Height) + _Rectangle.Y - 2, 5, 5);
                if (point.Selected)
                {
                    graphics.DrawEllipse(point != null && point.Focused ? focusedPen : pointPen, point.GetX(_Rectangle.Width) + _Rectangle.X - 4, point.GetY(_Rectangle.Height) + _Rectangle.Y - 4, 9, 9);
                }
            }
            focusedBrush.Dispose();
            pointBrush.Dispose();

            focusedPen.Dispose();
            pointPen.Dispose();
        }

        /// <summary>
        /// Hit-tests points in plot-relative coordinates, and the first hit in list order wins. If
        /// that point is already focused nothing changes. Otherwise the old focus is cleared and
        /// the new one is set. A redraw happens only when the focus actually moved or was cleared.
        /// </summary>
        private void FindFocusPoint(Point position)
        {
            PointLCH focusedPoint = null;
            for (int i = 0; i < _Points.Count; i++)
            {
                if (!_Points[i].IsVisible(position.X - _Rectangle.X, position.Y - _Rectangle.Y))
                {
                    continue;
                }
                if (_Points[i].Focused)
                {
                    return;
                }
                else
                {
                    focusedPoint = _Points[i];
                    break;
                }
            }
            if (_FocusedPoint != null)
            {
                _FocusedPoint.Focused = false;
            }
            if (focusedPoint != null)
            {
                focusedPoint.Focused = true;
                _FocusedPoint = focusedPoint;
                Refresh(false);
            }
            else
            {
                if (_FocusedPoint != null)
                {
                    _FocusedPoint = null;
                    Refresh(false);
                }
            }
        }

        /// <summary>
        /// First records any pending edit. A right click on a point deletes it, and a left click
        /// selects it and starts a drag. A left click elsewhere in the plot adds a point, and a
        /// left click in the radius strip sets the radius and starts a radius drag.
        /// </summary>
        private void _Panel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!Enabled || !ChartEnabled)
            {
                return;
            }
            ParametersChanged();
            FindFocusPoint(e.Location);
            // Checks again that the cursor is inside the focused point, since FindFocusPoint can
            // keep an earlier focus.
            if (_FocusedPoint != null && _FocusedPoint.IsVisible(e.X - _Rectangle.X, e.Y - _Rectangle.Y))
            {
                if (e.Button == MouseButtons.Right && !_Move)
                {
                    _Points.Remove(_FocusedPoint);
                    _PointOperation = PointOperation.Delete;
                    // Reselects the remaining point nearest in X to the deleted one. For example,
                    // with the deleted point at X 100 and points at 40 and 130 left, 130 wins at a
                    // distance of 30.
                    if (_FocusedPoint == _SelectedPoint)
                    {
                        if (_Points.Count > 0)
                        {
                            var points = new List<PointLCH>(_Points);
                            points.Sort((p1, p2) =>
                            {
                                return Math.Abs(p1.X - _SelectedPoint.X).CompareTo(Math.Abs(p2.X - _SelectedPoint.X));
                            });
                            _SelectedPoint = points[0];
                            _SelectedPoint.Selected = true;
                        }
                        else
                        {
                            _SelectedPoint = null;
                        }
                    }
                    _FocusedPoint = null;
                    // Runs the move handler so hover and strip state match the list after the
                    // removal.
                    _Panel_MouseMove(sender, e);
                    _RadiusMove = false;
                    Refresh(true);
                }
                else if (e.Button == MouseButtons.Left)
                {
                    if (_SelectedPoint != _FocusedPoint)
                    {
                        if (_SelectedPoint != null)
                        {
                            _SelectedPoint.Selected = false;
                        }
                        _FocusedPoint.Selected = true;
                        _SelectedPoint = _FocusedPoint;
                        Refresh(false);
                    }
                    _Move = true;
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (_Rectangle.Contains(e.Location))
                {
                    // Adds no point when one already sits in the clicked pixel column, which keeps
                    // X positions distinct.
                    for (int i = 0; i < _Points.Count; i++)
                    {
                        if (_Points[i].GetX(_Rectangle.Width) == e.X - _Rectangle.X)
                        {
                            return;
                        }
                    }
                    if (_FocusedPoint != null)
                    {
                        _FocusedPoint.Focused = false;
                    }
                    if (_SelectedPoint != null)
                    {
                        _SelectedPoint.Selected = false;
                    }
                    // Builds the point from the click in plot-relative pixels. It is focused,
                    // selected and dragged at once.
                    var point = new PointLCH(e.X - _Rectangle.X, e.Y - _Rectangle.Y, _Rectangle.Width, _Rectangle.Height);
                    point.Focused = true;
                    point.Selected = true;
                    _FocusedPoint = point;
                    _SelectedPoint = point;
                    _Move = true;
                    _Points.Add(point);
                    _PointOperation = PointOperation.Add;
                    _Points.Sort((p1, p2) =>
                        {
                            return p1.X.CompareTo(p2.X);
                        });
                    Refresh(true);
                }
                else if (_SelectedPoint != null)
                {
                    // Radius strip: the plot width, from 5 px below the plot, 16 px tall.
                    var rect = new Rectangle(
                        _Rectangle.X,
                        _Rectangle.Y + _Rectangle.Height + 9 - 4,
                        _Rectangle.Width,
                        16);
                    if (rect.Contains(e.Location))
                    {
                        // Radius from the click position, clamped to 1–100. For example, with
                        // width 196 a click at X 97 gives 98·100/194 = 50.
                        int radius = ((e.X + 1) * 100) / (_Rectangle.Width - 2);
                        if (radius < 1)
                        {
                            radius = 1;
                        }
                        else if (radius > 100)
                        {
                            radius = 100;
                        }
                        if (_SelectedPoint.Radius != radius)
                        {
                            _PointOperation = PointOperation.Radius;
                            _SelectedPoint.Radius = radius;
                            Refresh(false);
                        }
                        _RadiusMove = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves keyboard focus to the panel on hover unless the number box is being edited.
        /// </summary>
        private void _Panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_TextEdit.EditorContainsFocus && !_Panel.Focused)
            {
                _Panel.Focus();
                Static.FocusedParametersChanged();
            }
            if (!Enabled || !ChartEnabled)
            {
                return;
            }
            if (_Move)
            {
                // Clamps the cursor into the plot, then converts it to chart units. X goes to
                // 0–359 and Y goes from +100 at the top to −100 at the bottom. For example, with
                // width 196, plot column 195 gives 359.
                int px = Math.Min(Math.Max(e.X, _Rectangle.Left), _Rectangle.Right - 1) - _Rectangle.X;
                float py = Math.Min(Math.Max(e.Y, _Rectangle.Top), _Rectangle.Bottom - 1) - _Rectangle.Y;
                px = _Rectangle.Width > 1 ? (int)Math.Floor(px * 359.0 / (_Rectangle.Width - 1)) : 0;
                py = _Rectangle.Height > 1 ? py * -200F / (_Rectangle.Height - 1) + 100 : 0;
                // Keeps the dragged point at least 8 units from the others, on the side where it
                // currently lies. For example, a neighbour at 200, a selected point at 150 and px
                // 195 give 192. When it is pushed right, the loop goes on, so later neighbours can
                // still shift it.
                for (int i = 0; i < _Points.Count; i++)
                {
                    if (_Points[i].Selected)
                    {
                        continue;
                    }
                    if (Math.Abs(px - _Points[i].X) < 8)
                    {
                        if (_SelectedPoint.X < _Points[i].X)
                        {
                            px = _Points[i].X - 8;
                            break;
                        }
                        else
                        {
                            px = _Points[i].X + 8;
                        }
                    }
                }
                // Leaves an Add or Radius already pending in place, so adding a point and dragging
                // it is recorded as one add.
                if (_PointOperation == PointOperation.None)
                {
                    _PointOperation = PointOperation.Move;
                }
                _SelectedPoint.MoveTo(px, py, _Rectangle.Width, _Rectangle.Height);
                _Points.Sort((p1, p2) =>
                {
                    return p1.X.CompareTo(p2.X);
                });
                // PointsChanged is raised on every move step, not only at release.
                Refresh(true);
            }
            else if (_RadiusMove)
            {
                _PointOperation = PointOperation.Radius;
                // Same mapping and clamp as the radius click in _Panel_MouseDown.
                int radius = ((e.X + 1) * 100) / (_Rectangle.Width - 2);
                if (radius < 1)
                {
                    radius = 1;
                }
                else if (radius > 100)
                {
                    radius = 100;
                }
                if (_SelectedPoint.Radius != radius)
                {
                    _SelectedPoint.Radius = radius;
                    Refresh(true);
                }
            }
            else if (_SelectedPoint != null)
            {
                // Highlights the radius marker while the cursor is over the strip, and redraws
                // only when that state changes.
                var rect = new Rectangle(
                    _Rectangle.X,
                    _Rectangle.Y + _Rectangle.Height + 9 - 4,
                    _Rectangle.Width,
                    16);
                if (rect.Contains(e.Location))
                {
                    if (!_RadiusFocus)
                    {
                        _RadiusFocus = true;
                        Refresh(false);
                    }
                }
                else if (_RadiusFocus)
                {
                    _RadiusFocus = false;
                    Refresh(false);
                }
            }
            // Hover is updated after every branch, including during drags.
            FindFocusPoint(e.Location);
        }

        /// <summary>
        /// Posts the pending edit as history text, with " (color area)" removed from the label,
        /// then clears it. It runs at the next press, release or leave, so each gesture gives one
        /// record. For example, the label "X (color area)" with a move gives "X: move point".
        /// </summary>
        private void ParametersChanged()
        {
            switch (_PointOperation)
            {
                case PointOperation.Add:
                    Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": add point");
                    break;
                case PointOperation.Delete:
                    Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": delete point");
                    break;
                case PointOperation.Move:
                    Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": move point");
                    break;
                case PointOperation.Radius:
                    Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": radius point");
                    break;
            }
            _PointOperation = PointOperation.None;
        }

        /// <summary>
        /// Ends both drag modes after recording the gesture.
        /// </summary>
        private void _Panel_MouseUp(object sender, MouseEventArgs e)
        {
            ParametersChanged();
            _Move = false;
            _RadiusMove = false;
        }

        /// <summary>
        /// Records the edit, then clears hover and strip highlighting so nothing stays lit after
        /// leaving.
        /// </summary>
        private void _Panel_MouseLeave(object sender, EventArgs e)
        {
            ParametersChanged();
            if (_FocusedPoint != null)
            {
                _FocusedPoint.Focused = false;
                _FocusedPoint = null;
                Refresh(false);
            }
            else if (_RadiusFocus)
            {
                _RadiusFocus = false;
                Refresh(false);
            }
        }

        private void _Panel_SizeChanged(object sender, EventArgs e)
        {
            // Works out the plot area again from the new client size, with the same 1 px inset and
            // 18 px bottom strip as the paint step.
            _Rectangle = new Rectangle(1, 1, _Panel.ClientSize.Width - 2, _Panel.ClientSize.Height - 18);
            Refresh(false);
        }

        /// <summary>
        /// The step is radius/5 + 1, so large radii change faster. For example, 50 goes up to 61, 3
        /// goes down to 2, and 1 stays at 1 by the clamp. It is recorded at the next press, release
        /// or leave.
        /// </summary>
        private void _Panel_MouseWheel2(object sender, MouseEventArgs e)
        {
            if (_SelectedPoint != null)
            {
                _PointOperation = PointOperation.Radius;
                int radius = _SelectedPoint.Radius;
                int i = (radius / 5) + 1;
                radius += e.Delta > 0 ? i: -i;
                if (radius < 1)
                {
                    radius = 1;
                }
                else if (radius > 100)
                {
                    radius = 100;
                }
                _SelectedPoint.Radius = radius;
                Refresh(true);
            }
        }

        private void _Panel_MouseEnter(object sender, EventArgs e)
        {
            if (!_TextEdit.EditorContainsFocus)
            {
                _Panel.Focus();
                Static.FocusedParametersChanged();
            }
        }

        /// <summary>
        /// Set while a left press is replayed into the slider, so the replayed MouseDown returns at
        /// once.
        /// </summary>
        private bool _ReplayingMouse;
        private void _TrackBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (_ReplayingMouse)
            {
                return;
            }
            // Records any change since the baseline before a new gesture starts.
            VParameterChanged();
            if (e.Button == MouseButtons.Right)
            {
                // A right click restores the default value. It reads the property named by the
                // binding field from Parameters.CurrentCopy and restores the point snapshot, but
                // only when the value or the points differ from it.
                Binding binding = DataBindings["EditValue"];
                if (binding != null)
                {
                    string name = binding.BindingMemberInfo.BindingField;
                    if (Parameters.Source.MaskNumber == 0)
                    {
                        // The property is read as a float and truncated. For example, 12.7 becomes
                        // 12.
                        _Value = (int)(float)typeof(Parameters).GetProperty(name).GetValue(Parameters.CurrentCopy, null);
                        if (_Value != _TrackBar.Value || !PointLCH.Equals(_Points, _CopyPoints))
                        {
                            _TrackBar.Value = _Value;
                            Reset();
                            _Default = true;
                            _Value = -1000;
                        }
                    }
                    else
                    {
                        // When MaskNumber is not 0, the default is 0 and the points are left as
                        // they are.
                        _Value = 0; 
                        _TrackBar.Value = _Value;
                        _Default = true;
                        _Value = -1000;
                        return;
                    }
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                // Sets the baseline, then replays the press into the slider through SendMouse
                // inside Invoke. The guard flag is cleared after the replay.
                _Value = _TrackBar.Value;
                _ReplayingMouse = true;
                Invoke(new MethodInvoker(() =>
                {
                    _TrackBar.SendMouse(e.Location, MouseButtons.Left);
                    _ReplayingMouse = false;
                }));
            }
        }

        bool _Default;
        /// <summary>
        /// Records nothing while the slider equals the baseline. Otherwise it posts either "set
        /// default", after a right-click restore, or the new value, and then moves the baseline to
        /// the current value.
        /// </summary>
        private void VParameterChanged()
        {
            if (_Value == _TrackBar.Value)
            {
                return;
            }
            if (_Default)
            {
                Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": set default");
                _Default = false;
            }
            else
            {
                Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": " + _TrackBar.Value);
            }
            _Value = _TrackBar.Value;
        }

        private void _TrackBar_MouseEnter(object sender, EventArgs e)
        {
            if (!_TextEdit.EditorContainsFocus)
            {
                // Sets a fresh baseline on hover, so an earlier change is not recorded a second
                // time.
                _Value = _TrackBar.Value;
                ((Control)sender).Focus();
                Static.FocusedParametersChanged();
            }
        }

        /// <summary>
        /// Clears the points and zeroes the slider when either is set. _CopyPoints is saved and put
        /// back because the Points setter can overwrite it. Setting _Value too stops
        /// VParameterChanged from recording the reset a second time.
        /// </summary>
        private void ResetParameter()
        {
            if (_TrackBar.Value != 0 || Points.Count > 0)
            {
                List<PointLCH> copyPoints = _CopyPoints;
                Points = new List<PointLCH>();
                _CopyPoints = copyPoints;
                _Value = _TrackBar.Value = 0;
                Static.ParameterChanged(_Label.Text.Replace(" (color area)", "") + ": reset");
                Refresh(true);
            }
        }

        /// <summary>
        /// Two left releases less than 200 ms apart reset the parameter, otherwise the change is
        /// recorded. The stopwatch restarts at each left release.
        /// </summary>
        private void _TrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _Time.Stop();
                if (_Time.ElapsedMilliseconds < 200)
                {
                    ResetParameter();
                }
                else
                {
                    VParameterChanged();
                }
                _Time = Stopwatch.StartNew();
            }
            else
            {
                VParameterChanged();
            }
        }

        private void _TrackBar_MouseLeave(object sender, EventArgs e)
        {
            // Records a slider change when the cursor leaves it.
            VParameterChanged();
        }

        private void Parameter_MouseEnter(object sender, EventArgs e)
        {
            if (!_TextEdit.EditorContainsFocus)
            {
                // Moves keyboard focus to the slider on hover, so typed keys reach it, unless the
                // number box is being edited.
                _TrackBar.Focus();
                Static.FocusedParametersChanged();
            }
        }

        private void _TextEdit_Enter(object sender, EventArgs e)
        {
            // Baseline for VParameterChanged when the box is left, as on entering the slider.
            _Value = _TrackBar.Value;
            // Selects all the text so typing replaces the value.
            _TextEdit.SelectAll();
        }

        private void _TextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Return leaves the box by moving focus to the slider, which runs _TextEdit_Leave.
            if (e.KeyCode == Keys.Return)
            {
                _TrackBar.Focus();
            }
        }

        private void _TextEdit_Leave(object sender, EventArgs e)
        {
            // Clears the text selection.
            _TextEdit.Select(0, 0);
            // A value confirmed in the box (Return moves the focus to the slider) is recorded as a drag is; the
            // comparison reads the box's value, which takes in the typed text first.
            _TextEdit_ValueChanged(sender, e);
            VParameterChanged();
        }

        bool _KeyOutsideTextEdit;
        private void ParameterControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (!_TextEdit.EditorContainsFocus)
            {
                // Records that a key arrived while the number box did not have focus. Only then do
                // Return or digits redirect input to it.
                _KeyOutsideTextEdit = true;
            }
            // Return on the slider, after a key has come in while the box was unfocused, moves
            // editing into the number box.
            if (e.KeyCode == Keys.Return && _KeyOutsideTextEdit)
            {
                _TextEdit.Focus();
                _TextEdit.SelectAll();
            }
        }

        private void _TrackBar_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A digit or minus typed on the slider moves focus to the box and selects its
            // contents, so the forwarded character replaces them.
            if ((e.KeyChar >= '0' && e.KeyChar <= '9') | e.KeyChar == '-')
            {
                if (_KeyOutsideTextEdit)
                {
                    _TextEdit.Focus();
                    _TextEdit.SelectAll();
                    _TextEdit.SendKey(new KeyPressEventArgs(e.KeyChar));
                }
            }
            // Cleared after every key press, so the next key must pass PreviewKeyDown again before
            // it redirects input.
            _KeyOutsideTextEdit = false;
        }

        private void _TextEdit_ValueChanged(object sender, EventArgs e)
        {
            // Copies the box value to the slider only when they differ, which matches the check in
            // TrackBar_EditValueChanged. The decimal is cast to int.
            if (_TrackBar.Value != _TextEdit.Value)
            {
                _TrackBar.Value = (int)_TextEdit.Value;
            }
        }
    }
}

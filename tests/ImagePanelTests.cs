/*
 * Drives the image panel through xUnit facts, each run inside Window.Run. Open saves a generated
 * picture as a PNG, builds it with Master, publishes it through Static, resets the mask and
 * parameter state, and fits the zoom to the panel. Each fact renders the panel with Render, feeds
 * it synthetic mouse and key events through Panel's wrappers, renders again, and compares pixels
 * located by At. At maps image coordinates to view coordinates from Zoom.Scale and the scroll
 * position, and Pixel, Sum and Near turn the readings into tolerant comparisons. Dispose resets
 * Window and frees the Master and panel on the window thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WELLEVIK;
using WELLEVIK.GUI;
using WELLEVIK.GUI.Panels;
using Xunit;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The image panel at work (jobs 16, 17, 19, 23, 25, 26, 33): an image built by Master is shown in a
    /// ScrollableControl, which is painted into a bitmap and read before and after each job. The tests run on the
    /// window thread, which owns the controls the panel shares with the main windows (the base image's mask tile).
    /// </summary>
    public class ImagePanelTests : IDisposable
    {
        /// <summary>
        /// The image panel, painted and handled as the window would do it.
        /// </summary>
        class Panel : WELLEVIK.GUI.ScrollableControl
        {
            /// <summary>
            /// Paints off screen by calling OnPaint directly, with a clip rectangle covering the
            /// whole control, so a fact can read the result at once without waiting for a paint
            /// message; the caller owns the returned bitmap.
            /// </summary>
            public Bitmap Render()
            {
                // 24-bit RGB has no alpha, so GetPixel reads back exactly the opaque colours that
                // were drawn.
                Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The bitmap is cleared to BackColor before painting, so margins the panel
                    // leaves unpainted show that colour; the fitted-image fact checks this with a
                    // tolerance of zero.
                    g.Clear(BackColor);
                    OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, Width, Height)));
                }
                return bitmap;
            }

            /// <summary>
            /// These wrappers raise the protected handlers directly, with a click count of 1 for
            /// presses and releases and 0 for moves.
            /// </summary>
            public void Down(MouseButtons button, Point p) { OnMouseDown(new MouseEventArgs(button, 1, p.X, p.Y, 0)); }
            /// <summary>
            /// Declared new because Control already has members named Move, KeyDown and KeyUp; the
            /// wrappers hide them only within this class.
            /// </summary>
            public new void Move(MouseButtons button, Point p) { OnMouseMove(new MouseEventArgs(button, 0, p.X, p.Y, 0)); }
            public void Up(MouseButtons button, Point p) { OnMouseUp(new MouseEventArgs(button, 1, p.X, p.Y, 0)); }
            /// <summary>
            /// A delta of 120 is one wheel notch in Windows Forms, and the zoom fact uses exactly
            /// that value.
            /// </summary>
            public void Wheel(Point p, int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, delta)); }
            public new void KeyDown(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public new void KeyUp(Keys key) { OnKeyUp(new KeyEventArgs(key)); }
        }

        /// <summary>
        /// The three scene colours are far apart, so a per-channel tolerance of 3 or a sum gap of
        /// 60 tells them apart after rendering; Warm's red is 80 above its blue (190 against 110),
        /// which the white balance fact relies on.
        /// </summary>
        static readonly Color Grey = Color.FromArgb(110, 110, 110);
        static readonly Color Blue = Color.FromArgb(40, 80, 200);
        static readonly Color Warm = Color.FromArgb(190, 150, 110);

        readonly string _Dir = CoreTests.TempDir();
        Master _Master;
        Panel _Panel;

        public void Dispose()
        {
            // Window.Reset runs outside Window.Run, and the disposals then run on the window
            // thread. Either field may be null if a fact failed before Open or never called it.
            Window.Reset();
            Window.Run(() =>
            {
                if (_Master != null)
                    _Master.Dispose();
                if (_Panel != null)
                    _Panel.Dispose();
            });
        }

        /// <summary>
        /// 400 x 300: the left half grey, the right half blue above and a warm grey below.
        /// </summary>
        static Bitmap Scene()
        {
            // Column 200 is the boundary: x 0..199 is grey, and x 200..399 is blue for y 0..149
            // and warm for y 150..299. The usual probe points (100,150), (300,75) and (300,225)
            // each sit well inside one region.
            Bitmap bitmap = new Bitmap(400, 300, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Grey);
                using (SolidBrush blue = new SolidBrush(Blue), warm = new SolidBrush(Warm))
                {
                    g.FillRectangle(blue, 200, 0, 200, 150);
                    g.FillRectangle(warm, 200, 150, 200, 150);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Builds the image with Master, as opening a file does, and shows it fitted in a panel of the
        /// given size, with the given preset.
        /// </summary>
        void Open(Bitmap image, Size panel, Parameters preset)
        {
            // The image goes through a real PNG file so that Master loads it the way it loads a
            // user's file. The bitmap is disposed right after saving, so callers must not use it
            // after Open.
            string file = Path.Combine(_Dir, "image.png");
            image.Save(file, ImageFormat.Png);
            image.Dispose();
            _Master = new Master(new[] { file }, 1, false, false, false, ColorSpace.sRGB, 0, null, ProcessPriorityClass.Normal);
            // CreateHDR must run before GetHDR reads the result, so this order has to be kept.
            _Master.CreateHDR(null);
            _Panel = new Panel { Size = panel };
            // Static and Mask hold global state shared by every fact, so the panel, mask
            // visibility and current mask are reset here; otherwise a mask left by an earlier fact
            // would carry over.
            Static.ImagePanel = _Panel;
            Static.MaskVisible = false;
            if (Mask.Current != Mask.BaseImage)
                Mask.Current = Mask.BaseImage;
            // Parameters.Current becomes the source again before SetValues applies the preset.
            Static.SetSourceParameters(Parameters.Current);
            Parameters.SetValues(preset);
            // Static.HDR has to be assigned before Zoom.UpdateSize reads its Size.
            Static.HDR = _Master.GetHDR();
            // Other tests' panels also follow the new image; this panel's size decides the zoom.
            Zoom.UpdateSize(Static.HDR.Size, _Panel.ClientSize);
            // This selects the fit scale, so every fact starts fitted; the zoom fact asserts
            // Zoom.IsWindow at this point.
            _Panel.SetWindowScale();
        }

        /// <summary>
        /// Where an image pixel is drawn: centred on an axis where the image is smaller than the view,
        /// otherwise moved by the scroll position.
        /// </summary>
        Point At(float x, float y)
        {
            // Example: for a scale of 0.5 with a 360 x 200 client area, the 400 x 300 image spans
            // 200 x 150. That gives x0 = (360-200)/2 = 80 and y0 = 25, so image point (100,150)
            // lands at (130,100).
            float s = Zoom.Scale;
            Size client = _Panel.ClientSize, size = Static.HDR.Size;
            float x0 = client.Width > size.Width * s ? (client.Width - size.Width * s) / 2 : -_Panel.ScrollPosition.X;
            float y0 = client.Height > size.Height * s ? (client.Height - size.Height * s) / 2 : -_Panel.ScrollPosition.Y;
            // The cast truncates, so a point can land up to one pixel before its exact position;
            // probes therefore stay clear of colour boundaries.
            return new Point((int)(x0 + x * s), (int)(y0 + y * s));
        }

        Color Pixel(Bitmap bitmap, float x, float y)
        {
            Point p = At(x, y);
            // GetPixel throws ArgumentOutOfRangeException if the point lies outside the bitmap,
            // for example for image coordinates scrolled out of view.
            return bitmap.GetPixel(p.X, p.Y);
        }

        /// <summary>
        /// The sum ranges from 0 to 765, so the rise of 60 used as the threshold for "brighter"
        /// averages 20 levels per channel.
        /// </summary>
        internal static int Sum(Color c) { return c.R + c.G + c.B; }

        static void Near(Color expected, Color actual, int tolerance)
        {
            // Each channel is checked separately, so a shift in one channel fails even when the
            // others match; alpha is not compared.
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance,
                "expected about " + expected + ", got " + actual);
        }

        /// <summary>
        /// A new local mask being edited, as selecting its tile makes it.
        /// </summary>
        static Parameters NewMask()
        {
            // The mask is appended to Parameters.Masks and made the source parameters, so later
            // Brightness and Changed calls on it affect only the masked area, as the brush and
            // fill facts show.
            Parameters mask = new Parameters(1, 1);
            Parameters.Masks.Add(mask);
            Static.SetSourceParameters(mask);
            Static.MaskStatus = true;
            return mask;
        }

        [Fact]
        public void ImageIsDrawnFittedAndCentredWithItsColours()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                Bitmap view = _Panel.Render();

                // Each probe is at the centre of a region, so scaling and truncation in At cannot
                // reach a boundary; a tolerance of 3 absorbs resampling.
                Near(Grey, Pixel(view, 100, 150), 3);
                Near(Blue, Pixel(view, 300, 75), 3);
                Near(Warm, Pixel(view, 300, 225), 3);
                // The image is narrower than the view at fit: the margins keep the background.
                Near(_Panel.BackColor, view.GetPixel(At(0, 150).X - 3, 100), 0);
            });
        }

        [Fact]
        public void NoImageShowsTheNameAndTheRegisteredUser()
        {
            Window.Run(() =>
            {
                // With Static.HDR null the panel has no image. The two renders differ only in
                // Program.User, which is set back to null afterwards so later facts see no user.
                _Panel = new Panel { Size = new Size(360, 200) };
                Static.HDR = null;
                Program.User = null;
                Bitmap unregistered = _Panel.Render();
                Program.User = "Ann";
                Bitmap registered = _Panel.Render();
                Program.User = null;

                // Counts pixels that are near white in the registered render (sum over 600) but
                // not in the unregistered one. More than 20 such pixels means text appeared that
                // is absent without a user.
                int white = 0;
                for (int y = 0; y < 200; y++)
                    for (int x = 0; x < 360; x++)
                        if (Sum(registered.GetPixel(x, y)) > 600 && Sum(unregistered.GetPixel(x, y)) < 600)
                            white++;
                Assert.True(white > 20, "the user's name is drawn in white");
            });
        }

        [Fact]
        public void SliderBrighteningRendersTheImageBrighter()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                Bitmap before = _Panel.Render();
                // The Brightness slider as the Light panel binds it.
                ParameterControl slider = new ParameterControl { BindingContext = new BindingContext(), MinValue = -100, MaxValue = 100 };
                // With formatting on and OnPropertyChanged, the binding writes the slider's value
                // into Parameters.Current.Brightness when EditValue changes.
                slider.DataBindings.Add(new Binding("EditValue", Parameters.Current, "Brightness", true, DataSourceUpdateMode.OnPropertyChanged));
                slider.CreateControl();

                // No Changed call follows, so the brighter render shows that the bound write alone
                // reaches the preview.
                slider.EditValue = 40;
                Bitmap after = _Panel.Render();

                Assert.Equal(40f, Parameters.Current.Brightness);
                // Both the grey region and the warm region must gain more than 60 in channel sum.
                Assert.True(Sum(Pixel(after, 100, 150)) > Sum(Pixel(before, 100, 150)) + 60);
                Assert.True(Sum(Pixel(after, 300, 225)) > Sum(Pixel(before, 300, 225)) + 60);
            });
        }

        [Fact]
        public void CurvePointLiftsTheMidtonesAndKeepsTheEnds()
        {
            Window.Run(() =>
            {
                Bitmap image = Scene();
                // A white 50 x 50 square at the top left gives a tone at the top end of the curve,
                // which must stay white.
                using (Graphics g = Graphics.FromImage(image))
                    g.FillRectangle(Brushes.White, 0, 0, 50, 50);
                Open(image, new Size(360, 200), Parameters.Neutral);
                Bitmap before = _Panel.Render();

                // The curve through (0,0), (0.5,0.75) and (1,1) raises mid tones toward 0.75 and
                // leaves both ends where they are. Changed follows replacing the list, so the new
                // curve is applied before the render.
                Parameters.Current.CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(0.5f, 0.75f), new PointC(1, 1) };
                Parameters.Current.Changed();
                Bitmap after = _Panel.Render();

                Assert.True(Pixel(after, 100, 150).R > Pixel(before, 100, 150).R + 30);
                Near(Color.White, Pixel(after, 20, 20), 2);
            });
        }

        [Fact]
        public void BrushStrokeChangesOnlyThePaintedPixels()
        {
            Window.Run(() =>
            {
                // At 100%, so the brush is 60 image pixels wide on each side of the stroke.
                Open(Scene(), new Size(800, 600), Parameters.Neutral);
                Parameters mask = NewMask();
                Mask.CurrentTool = Mask.Tools.Brush;
                Mask.IntelligentTool = false;
                // Brightness 80 on the mask is what makes painted pixels visibly brighter, while
                // unpainted pixels must stay exactly equal.
                mask.Brightness = 80;
                mask.Changed();
                Bitmap before = _Panel.Render();

                // The stroke runs along y 60 from x 40 to x 160 in steps of 10. With 60 pixels of
                // brush on each side it covers (100,60), but not y 250, which is 190 lower, in
                // either half.
                _Panel.Down(MouseButtons.Left, At(40, 60));
                for (int x = 50; x <= 160; x += 10)
                    _Panel.Move(MouseButtons.Left, At(x, 60));
                _Panel.Up(MouseButtons.Left, At(160, 60));
                Bitmap after = _Panel.Render();

                Assert.True(Sum(Pixel(after, 100, 60)) > Sum(Pixel(before, 100, 60)) + 60, "painted");
                // These use exact equality rather than Near, because pixels outside the stroke
                // must be untouched.
                Assert.Equal(Pixel(before, 100, 250), Pixel(after, 100, 250));
                Assert.Equal(Pixel(before, 300, 250), Pixel(after, 300, 250));
                // Erasing with the right button takes the stroke away again.
                _Panel.Down(MouseButtons.Right, At(40, 60));
                for (int x = 50; x <= 160; x += 10)
                    _Panel.Move(MouseButtons.Right, At(x, 60));
                _Panel.Up(MouseButtons.Right, At(160, 60));
                // After the right button erases along the same path, the probe must match the
                // original exactly.
                Assert.Equal(Pixel(before, 100, 60), Pixel(_Panel.Render(), 100, 60));
            });
        }

        [Fact]
        public void IntelligentFillInvertAndClearMoveTheMaskedArea()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                Parameters mask = NewMask();
                Mask.CurrentTool = Mask.Tools.Fill;
                Mask.IntelligentTool = true;
                mask.Brightness = 80;
                mask.Changed();
                Bitmap before = _Panel.Render();

                // The bucket on the grey half selects the pixels of that colour only.
                _Panel.Down(MouseButtons.Left, At(100, 150));
                _Panel.Up(MouseButtons.Left, At(100, 150));
                Bitmap filled = _Panel.Render();
                Assert.True(Sum(Pixel(filled, 100, 150)) > Sum(Pixel(before, 100, 150)) + 60);
                // Both right-hand regions differ in colour from the clicked grey, so they must
                // stay exactly as before.
                Assert.Equal(Pixel(before, 300, 75), Pixel(filled, 300, 75));
                Assert.Equal(Pixel(before, 300, 225), Pixel(filled, 300, 225));

                // Invert (the Masks panel's button) swaps the areas.
                Static.HDR.InvertMask(1);
                _Panel.Refresh();
                Bitmap inverted = _Panel.Render();
                Assert.Equal(Pixel(before, 100, 150), Pixel(inverted, 100, 150));
                Assert.True(Sum(Pixel(inverted, 300, 225)) > Sum(Pixel(before, 300, 225)) + 60);

                // Clear (the Masks panel's button) leaves the base image.
                Static.HDR.ClearMask(1);
                // After ClearMask, Changed is called before rendering, whereas the inversion is
                // followed by Refresh.
                Parameters.Current.Changed();
                Bitmap cleared = _Panel.Render();
                Assert.Equal(Pixel(before, 100, 150), Pixel(cleared, 100, 150));
                Assert.Equal(Pixel(before, 300, 225), Pixel(cleared, 300, 225));
            });
        }

        [Fact]
        public void ShowSelectionTintsTheMaskedAreaWhileThePointerIsOverTheImage()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                NewMask();
                // The mask is filled while tinting is still off, so the plain render shows the
                // masked area without the tint.
                Static.HDR.FillMask(0, 0, 0, 1, false, true);
                Bitmap plain = _Panel.Render();

                Static.MaskVisible = true;
                Mask.SelectionArea = true;
                Bitmap shown = _Panel.Render();
                // SelectionArea is set back right after the render so the tint does not reach
                // later facts through Mask's shared state.
                Mask.SelectionArea = false;

                // On the grey probe the tint raises red by more than 40 and lowers green.
                Assert.True(Pixel(shown, 100, 150).R > Pixel(plain, 100, 150).R + 40);
                Assert.True(Pixel(shown, 100, 150).G < Pixel(plain, 100, 150).G);
            });
        }

        [Fact]
        public void ZoomStepsFitNativeWheelAndKeys()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                // fit is recorded before any key press, so later steps can be compared with it
                // exactly.
                float fit = Zoom.Scale;
                Assert.True(fit < 1 && Zoom.IsWindow);

                // At 100% the virtual size equals the image size of 400 x 300.
                _Panel.KeyDown(Keys.D0);
                Assert.Equal(1f, Zoom.Scale);
                Assert.Equal(new Size(400, 300), _Panel.VirtualSize);
                _Panel.KeyDown(Keys.D0 | Keys.Shift);
                Assert.Equal(fit, Zoom.Scale);
                // Fit lies between the steps 4/9 and 2/3 of the ladder.
                _Panel.KeyDown(Keys.Oemplus);
                Assert.Equal(2 / 3f, Zoom.Scale, 4);
                // One wheel notch up from 2/3 reaches 1. OemMinus and Subtract then each step
                // down, from 1 to 2/3 and from 2/3 to fit, so fit stays its own rung.
                _Panel.Wheel(At(200, 150), 120);
                Assert.Equal(1f, Zoom.Scale, 4);
                _Panel.KeyDown(Keys.OemMinus);
                _Panel.KeyDown(Keys.Subtract);
                Assert.Equal(fit, Zoom.Scale);
                // The ladder stops at both ends.
                for (int i = 0; i < 20; i++)
                    _Panel.UpdateZoom(1);
                Assert.Equal(Zoom.Maximum, Zoom.Scale);
                for (int i = 0; i < 40; i++)
                    _Panel.UpdateZoom(-1);
                Assert.Equal(Zoom.Minimum, Zoom.Scale);

                // At 100% a pixel of the image covers one pixel of the view, at 150% one and a half.
                _Panel.SetNativeScale();
                _Panel.ScrollPosition = new Point(100, 0);
                Bitmap native = _Panel.Render();
                Near(Grey, native.GetPixel(At(199, 10).X, At(199, 10).Y), 3);
                Near(Blue, native.GetPixel(At(201, 10).X, At(201, 10).Y), 3);

                // A fit that is a step of the ladder (2/3) is that step; when a larger view shortens the ladder, the
                // top step stays the top.
                Zoom.UpdateSize(new Size(600, 450), new Size(400, 300));
                Zoom.SetWindowScale();
                Assert.Equal(2 / 3f, Zoom.Scale, 4);
                for (int i = 0; i < 20; i++)
                    Zoom.UpdateScale(1);
                Zoom.UpdateSize(new Size(600, 450), new Size(1200, 900));
                Zoom.UpdateScale(1);
                Assert.Equal(Zoom.Maximum, Zoom.Scale);
            });
        }

        [Fact]
        public void PanningIsClampedAtTheImageEdges()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                // At 100% the image is larger than the client area on both axes, so At uses the
                // scroll position and the view can pan.
                _Panel.SetNativeScale();
                Size client = _Panel.ClientSize;

                // A drag past the image's top-left corner stops at it.
                _Panel.ScrollPosition = new Point(50, 50);
                // Dragging 200 pixels down and right moves the view toward the top left; from
                // (50,50) this would go negative and is clamped to (0,0).
                _Panel.Down(MouseButtons.Left, new Point(100, 100));
                _Panel.Move(MouseButtons.Left, new Point(300, 300));
                _Panel.Up(MouseButtons.Left, new Point(300, 300));
                Assert.Equal(new Point(0, 0), _Panel.ScrollPosition);
                Near(Grey, _Panel.Render().GetPixel(1, 1), 3);

                // Keys and a far position stop at the bottom-right corner.
                for (int i = 0; i < 10; i++)
                {
                    _Panel.KeyDown(Keys.Right);
                    _Panel.KeyDown(Keys.Down);
                }
                // The largest scroll position is the image size minus the client size on each
                // axis, for example 400 - 360 = 40 across when the client area is 360 wide.
                Assert.Equal(new Point(400 - client.Width, 300 - client.Height), _Panel.ScrollPosition);
                _Panel.ScrollPosition = new Point(5000, 5000);
                Assert.Equal(new Point(400 - client.Width, 300 - client.Height), _Panel.ScrollPosition);
                Near(Warm, _Panel.Render().GetPixel(client.Width - 2, client.Height - 2), 3);
            });
        }

        [Fact]
        public void BeforeAfterWithNAndTheRightButton()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Default);
                Parameters.Current.Brightness = 40;
                Parameters.Current.Changed();
                Bitmap edited = _Panel.Render();

                // Holding N shows the unedited image and releasing it restores the edit. A right
                // button press without an edited mask does the same until it is released.
                _Panel.KeyDown(Keys.N);
                Bitmap original = _Panel.Render();
                _Panel.KeyUp(Keys.N);
                Bitmap back = _Panel.Render();
                _Panel.Down(MouseButtons.Right, At(100, 150));
                Bitmap pressed = _Panel.Render();
                _Panel.Up(MouseButtons.Right, At(100, 150));

                Near(Grey, Pixel(original, 100, 150), 3);
                Assert.True(Sum(Pixel(edited, 100, 150)) > Sum(Pixel(original, 100, 150)) + 60);
                Assert.Equal(Pixel(edited, 100, 150), Pixel(back, 100, 150));
                Assert.Equal(Pixel(original, 100, 150), Pixel(pressed, 100, 150));
                Assert.Equal(Pixel(edited, 100, 150), Pixel(_Panel.Render(), 100, 150));
            });
        }

        [Fact]
        public void ColourProbeFollowsThePointerUnlessFrozen()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                _Panel.Render();

                // Moving with no button pressed samples the colour under the pointer into
                // Static.CurrentColor, a nullable ColorRGB whose channels run from 0 to 1.
                _Panel.Move(MouseButtons.None, At(300, 75));
                ColorRGB blue = Static.CurrentColor.Value;
                Assert.True(blue.B > blue.R + 0.4f);
                // While F is held, the probe keeps the last colour even when the pointer moves
                // over the grey half.
                _Panel.KeyDown(Keys.F);
                _Panel.Move(MouseButtons.None, At(100, 150));
                Assert.Equal(blue.B, Static.CurrentColor.Value.B);
                _Panel.KeyUp(Keys.F);
                _Panel.Move(MouseButtons.None, At(100, 150));
                ColorRGB grey = Static.CurrentColor.Value;
                // 110 / 255 is the grey level as a fraction, compared to one decimal place.
                Assert.Equal(110 / 255f, grey.G, 1);
                Assert.Equal(grey.R, grey.B, 2);
                // Outside the image there is nothing to read.
                _Panel.Move(MouseButtons.None, new Point(2, 2));
                Assert.Null(Static.CurrentColor);
            });
        }

        [Fact]
        public void WhiteBalanceFromAPickedGreyMakesItNeutral()
        {
            Window.Run(() =>
            {
                Open(Scene(), new Size(360, 200), Parameters.Neutral);
                Bitmap before = _Panel.Render();
                // WBCheck arms the white balance picker. The click on the warm region takes that
                // colour as the neutral reference and clears the flag.
                Static.WBCheck = true;

                _Panel.Move(MouseButtons.None, At(300, 225));
                Assert.NotNull(Static.CurrentWhiteColor);
                _Panel.Down(MouseButtons.Left, At(300, 225));
                _Panel.Up(MouseButtons.Left, At(300, 225));
                Color after = Pixel(_Panel.Render(), 300, 225);

                Assert.False(Static.WBCheck);
                // The warm region starts with red far above blue. After balancing, all three
                // channels must agree within 3.
                Assert.True(Pixel(before, 300, 225).R - Pixel(before, 300, 225).B > 60);
                Assert.True(Math.Abs(after.R - after.B) <= 3 && Math.Abs(after.G - after.B) <= 3, "neutral: " + after);
            });
        }

        /// <summary>
        /// The histogram panel's picture (Static.UpdateHistogram into HistogramBitmap, redrawn with the preview): its
        /// tallest column is the rendered dark grey that fills three quarters of the image, wherever Brightness
        /// takes it.
        /// </summary>
        [Fact]
        public void HistogramShowsTheRenderedTones()
        {
            Window.Run(() =>
            {
                // Three quarters of the image is dark grey at level 40 and one quarter is white,
                // so the dark level's column dominates the histogram.
                Bitmap image = new Bitmap(400, 300, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.FromArgb(40, 40, 40));
                    g.FillRectangle(Brushes.White, 0, 0, 100, 300);
                }
                using (Histogram panel = new Histogram { Size = new Size(256, 100) })
                {
                    Open(image, new Size(360, 200), Parameters.Neutral);
                    // HistogramBitmap is cleared before the render, so Peak reads only a picture
                    // drawn after it.
                    Static.HistogramBitmap = null;
                    // The green level of the rendered dark grey is the expected peak column,
                    // within 2 levels either way.
                    int dark = Pixel(_Panel.Render(), 300, 150).G;
                    Assert.InRange(Peak(), dark - 2, dark + 2);

                    Parameters.Current.Brightness = 60;
                    Parameters.Current.Changed();
                    int brighter = Pixel(_Panel.Render(), 300, 150).G;
                    Assert.True(brighter > dark + 20);
                    Assert.InRange(Peak(), brighter - 2, brighter + 2);
                }
            });
        }

        /// <summary>
        /// The column of the histogram picture with the most drawn pixels, between the clipped ends (one column
        /// per level, the panel being 256 pixels wide).
        /// </summary>
        static int Peak()
        {
            Bitmap histogram = Static.HistogramBitmap;
            int background = Static.HistogramPanel.BackColor.ToArgb();
            // Skips the first and last columns, scores every other column by the count of pixels
            // that differ from the panel background, and returns the lowest column with the
            // highest score, because OrderByDescending keeps ties in their original order.
            return Enumerable.Range(1, histogram.Width - 2).OrderByDescending(x => Enumerable.Range(0, histogram.Height).Count(y => histogram.GetPixel(x, y).ToArgb() != background)).First();
        }
    }
}

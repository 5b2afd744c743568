/*
 * Drives the window's editing panels through their own private handlers and checks the shared
 * static state and the history list afterwards. The shared state includes Parameters.Current,
 * Parameters.Source, Preset.Current, Mask.Current and Static. Get and Call from Window reach
 * private fields and methods. Each test opens a generated scene through Window.Show, which passes
 * the form and a dialogs object. Its Names and Files queues must be filled before the handler that
 * asks for them, and its Prompts and Boxes record what was shown. Dispose resets the window after
 * every test, so the static state a test leaves behind does not reach the next one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using WELLEVIK.GUI;
using WELLEVIK.GUI.Panels;
using Xunit;
using static WELLEVIK.Tests.Window;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The panels' jobs through their own controls and handlers, in a main window with an image open: presets
    /// (apply, hover preview, thumbnails, new, export and import), history (undo, redo), sliders, white balance,
    /// curves, masks, the navigator and the dock size limits. ImagePanelTests check the rendered pixels.
    /// </summary>
    public class PanelTests : IDisposable
    {
        /// <summary>
        /// One left and one right click, both at (10, 10), shared by every test; only the button
        /// differs between them.
        /// </summary>
        private static readonly MouseEventArgs Left = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);
        private static readonly MouseEventArgs Right = new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0);

        public void Dispose()
        {
            // xUnit makes a new instance for each test and disposes it afterwards, so this reset
            // runs after every test. It matters here because tests leave global state behind, for
            // example Static.HDR set to null or a mask selected.
            Window.Reset();
        }

        /// <summary>
        /// A 2400x1600 picture of coloured squares.
        /// </summary>
        private static string Scene()
        {
            // Every call writes the same scene.jpg in CoreTests.TempDir(), so opening a second
            // Scene() in one test reopens an identical picture.
            string file = Path.Combine(CoreTests.TempDir(), "scene.jpg");
            // The loops draw 12 columns by 8 rows of 200-pixel squares. Red grows with x, green
            // with y, and blue cycles with x + y. For example, the square at (1200, 800) gets R =
            // 1200*255/2400 = 127, G = 800*255/1600 = 127 and B = 2000/10 % 200 + 40 = 40, a dull
            // yellow. The square at (0, 1400) gets 0, 223 and 180, a cyan. The tests sample these
            // two squares.
            using (Bitmap bitmap = new Bitmap(2400, 1600, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    for (int y = 0; y < 1600; y += 200)
                        for (int x = 0; x < 2400; x += 200)
                            using (Brush brush = new SolidBrush(Color.FromArgb(x * 255 / 2400, y * 255 / 1600, (x + y) / 10 % 200 + 40)))
                                g.FillRectangle(brush, x, y, 200, 200);
                // JPEG is lossy, so pixels come back near their fill colours rather than exactly
                // on them; the tests compare against an earlier preview or with margins, never
                // against the fill values.
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        private static List<string> HistoryTexts(MainForm form)
        {
            // The History panel shows its entries in the private _ListBox; each item's ToString is
            // the text the user sees.
            ListBoxControl list = Get<ListBoxControl>(Get<History>(form, "history1"), "_ListBox");
            // Entries come back oldest first: the preset applied on opening is at index 0 and the
            // latest edit is Last().
            return Enumerable.Range(0, list.ItemCount).Select(i => list.Items[i].ToString()).ToList();
        }

        private static int HistorySelection(MainForm form)
        {
            // The selected row marks the current step: undoing back to the start selects 0, and a
            // redo moves it on by one.
            return Get<ListBoxControl>(Get<History>(form, "history1"), "_ListBox").SelectedIndex;
        }

        private static List<string> SavedPresetNames()
        {
            // The application keeps its presets in the user's roaming application data folder,
            // outside the temp folder. A preset a test saves stays there unless the test deletes
            // it again, as the preset tests do.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BRIVAVIK-HDR/Presets2.xml";
            // The whole file is read as a List<Parameters> and only the names are kept;
            // File.OpenRead throws if the application has not written the file yet.
            using (FileStream stream = File.OpenRead(file))
                return ((List<Parameters>)new XmlSerializer(typeof(List<Parameters>)).Deserialize(stream)).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// The slider or chart control of a panel bound to the named parameter.
        /// </summary>
        private static ParameterChartControl Bound(Control panel, string parameter)
        {
            // Only the panel's direct children are searched, and the control is matched by the
            // field its EditValue binding points to. Single throws if no control, or more than
            // one, is bound to that parameter.
            return panel.Controls.OfType<ParameterChartControl>().Single(c => c.DataBindings["EditValue"].BindingMemberInfo.BindingField == parameter);
        }

        /// <summary>
        /// Drags a slider to value as the user does: the pointer enters, the value changes, the button is released.
        /// </summary>
        private static void Slide(ParameterChartControl control, int value)
        {
            // The change is bracketed by the enter and release handlers as a real drag is. The
            // history entries the tests expect, such as "Contrast: 40", come from sliders moved
            // this way.
            TrackBarControl track = Get<TrackBarControl>(control, "_TrackBar");
            Call(control, "_TrackBar_MouseEnter", track, EventArgs.Empty);
            control.EditValue = value;
            Call(control, "_TrackBar_MouseUp", track, Left);
        }

        private static void KeyDown(MainForm form, Keys keys)
        {
            // OnKeyDown is protected, so it is invoked through Call. Control+Z undoes one step and
            // Control+Shift+Z redoes one.
            Call(form, "OnKeyDown", new KeyEventArgs(keys));
        }

        [Fact]
        public void PresetRowClickAppliesThePresetAndShowsItsThumbnail()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Presets presets = Get<Presets>(form, "_PresetsPanel");
                // Thumbnails are switched on before the click, so every row renders its look on
                // the opened scene.
                presets.Thumbnails = true;
                Preset dramatic = presets.GetPreset(Parameters.Dramatic);

                // A left click on the row applies the preset, makes it current and appends a
                // history entry.
                Call(dramatic, "OnMouseClick", Left);

                Assert.Same(dramatic, Preset.Current);
                Assert.Equal("Dramatic", Parameters.Current.Name);
                Assert.Equal(Parameters.Dramatic.Microdetails, Parameters.Current.Microdetails);
                // A preset entry reads as the preset label, a colon and the preset's own label.
                Assert.Equal(Language.Current.PresetLabel + ": " + Language.Current.DramaticPresetLabel, HistoryTexts(form).Last());

                // Every row got its look on the opened image; a landscape thumbnail sets the row's height.
                System.Drawing.Image thumbnail = Get<System.Drawing.Image>(dramatic, "_Image");
                // The scene is 2400x1600, so a 160-wide thumbnail is 160*1600/2400 = 106.67 high,
                // which rounds to 106 or 107.
                Assert.Equal(160, thumbnail.Width);
                Assert.InRange(thumbnail.Height, 106, 107);
                // The row height follows the thumbnail's aspect. For example, a grandparent 196
                // wide and a thumbnail 160x107 give (196 - 36) * 107 / 160 + 24 = 131.
                Assert.Equal((dramatic.Parent.Parent.Width - 36) * thumbnail.Height / thumbnail.Width + 24, dramatic.Height);
                foreach (Preset row in Get<Control>(presets, "_FlowLayout").Controls)
                    Assert.NotNull(Get<System.Drawing.Image>(row, "_Image"));

                presets.Thumbnails = false;
                // With thumbnails off, each row shrinks back to a 16-pixel text line.
                Assert.Equal(16, dramatic.Height);
            });
        }

        [Fact]
        public void PresetHoverPreviewsWithoutHistoryAndEndsOnLeaveOrOnAMaskTile()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Presets presets = Get<Presets>(form, "_PresetsPanel");
                Preset night = presets.GetPreset(Parameters.Night);
                // The entry count is taken first, so the final check proves that neither the
                // preview nor its end added history.
                int entries = HistoryTexts(form).Count;

                // Entering the row applies the preset at once as a preview; Preset.Previewing
                // tells the preview apart from a click.
                Call(night, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal("Night", Parameters.Current.Name);
                Assert.True(Preset.Previewing);
                Call(night, "OnMouseLeave", EventArgs.Empty);
                // The messages are pumped before the checks, so the return to the previous values
                // after the mouse leaves has happened by then.
                Pump(300);
                Assert.Equal("Default", Parameters.Current.Name);
                Assert.False(Preset.Previewing);

                // Moving straight onto a mask tile ends the preview before the tile previews its mask.
                Call(night, "OnMouseEnter", EventArgs.Empty);
                Call(night, "OnMouseLeave", EventArgs.Empty);
                // There is no pump here: entering a mask tile must end the hover preview by
                // itself, at once.
                Call(Mask.BaseImage, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal("Default", Parameters.Current.Name);
                Assert.Equal(entries, HistoryTexts(form).Count);
            });
        }

        [Fact]
        public void NewPresetIsNamedInTheDialogRefusedOnATakenNameSavedAndDeleted()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Presets presets = Get<Presets>(form, "_PresetsPanel");
                // A GUID makes the name unique against presets left in the user's file, so the
                // test never finds an earlier one.
                string name = "Look " + Guid.NewGuid().ToString("N");
                // The new preset takes the current values, so contrast is moved to 35 first to see
                // it carried over.
                Slide(Bound(Get<LightPanel>(form, "light1"), "Contrast"), 35);
                // The dialog is answered twice in order. "DRAMATIC" is refused because the
                // built-in Dramatic already has that name, and the GUID name is then accepted.
                dialogs.Names.Enqueue("DRAMATIC");
                dialogs.Names.Enqueue(name);

                Call(presets, "_NewPresetItem_ItemClick", null, null);

                // Two prompts and one message box carrying the new-preset label: the refused name
                // shows a box and asks again.
                Assert.Equal(2, dialogs.Prompts);
                Assert.Equal(new[] { Language.Current.NewPresetLabel }, dialogs.Boxes);
                Parameters created = Parameters.PresetsList.Single(p => p.Name == name);
                Assert.True(created.User);
                Assert.Equal(35, created.Contrast);
                Assert.Same(presets.GetPreset(created), Preset.Current);
                Assert.Contains(name, SavedPresetNames());

                // The delete handler reads the preset to remove from the item's Tag, so the Tag is
                // set as the row's menu would set it.
                Get<BarButtonItem>(presets, "_DeletePresetItem").Tag = Preset.Current;
                Call(presets, "_DeletePresetItem_ItemClick", null, null);
                Assert.Null(presets.GetPreset(created));
                Assert.DoesNotContain(name, SavedPresetNames());
            });
        }

        [Fact]
        public void ExportedPresetImportsUnderAFreeName()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Presets presets = Get<Presets>(form, "_PresetsPanel");
                // The export is named after its file, so Night.prs gives the name "Night" whatever
                // preset is current.
                string file = Path.Combine(CoreTests.TempDir(), "Night.prs");
                Call(presets.GetPreset(Parameters.Night), "OnMouseClick", Left);
                // Night is applied first and Black is then moved, so the export holds values that
                // differ from the built-in Night.
                Slide(Bound(Get<LightPanel>(form, "light1"), "Black"), 7);
                dialogs.Files.Enqueue(file);

                Call(presets, "_ExportPresetItem_ItemClick", null, null);

                // The export holds the current values, named after the file.
                Parameters exported = Parameters.Deserialize(file);
                Assert.Equal("Night", exported.Name);
                Assert.Equal(7, exported.Black);
                Assert.True(exported.User);

                // "Night" is taken by the built-in preset: the imports become "Night 1" and "Night 2".
                dialogs.Files.Enqueue(file);
                Call(presets, "_ImportPresetItem_ItemClick", null, null);
                dialogs.Files.Enqueue(file);
                Call(presets, "_ImportPresetItem_ItemClick", null, null);
                Parameters first = Parameters.PresetsList.Single(p => p.Name == "Night 1");
                Parameters second = Parameters.PresetsList.Single(p => p.Name == "Night 2");
                Assert.Equal(7, first.Black);
                // The latest import becomes the current parameters and its row the current preset.
                Assert.Equal("Night 2", Parameters.Current.Name);
                Assert.Same(presets.GetPreset(second), Preset.Current);
                Assert.Subset(new HashSet<string>(SavedPresetNames()), new HashSet<string> { "Night 1", "Night 2" });
                // Renaming on import shows no message box.
                Assert.Empty(dialogs.Boxes);

                // Both imports are deleted again so they don't stay in the user's presets file.
                foreach (Parameters imported in new[] { first, second })
                {
                    Get<BarButtonItem>(presets, "_DeletePresetItem").Tag = presets.GetPreset(imported);
                    Call(presets, "_DeletePresetItem_ItemClick", null, null);
                }
            });
        }

        /// <summary>
        /// Update stores the current values in the highlighted built-in preset (which may then be restored);
        /// Restore brings back its defaults.
        /// </summary>
        [Fact]
        public void UpdatedPresetKeepsTheNewValuesUntilRestored()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Presets presets = Get<Presets>(form, "_PresetsPanel");
                BarButtonItem restore = Get<BarButtonItem>(presets, "_RestorePresetItemB");
                // The built-in values are kept before any change, to be compared after Restore.
                float contrast = Parameters.Dramatic.Contrast, highlights = Parameters.Dramatic.Highlights;
                Call(presets.GetPreset(Parameters.Dramatic), "OnMouseClick", Left);
                Slide(Bound(Get<LightPanel>(form, "light1"), "Contrast"), 35);
                // Restore stays disabled while Dramatic holds its built-in values.
                Assert.False(restore.Enabled);

                Call(presets, "_UpdatePresetItemB_ItemClick", null, null);

                Parameters updated = Parameters.PresetsList.Single(p => p.Name == "Dramatic");
                Assert.Equal(35, updated.Contrast);
                // Modify marks a built-in preset that holds stored values; it is what enables
                // Restore.
                Assert.True(updated.Modify);
                Assert.Same(presets.GetPreset(updated), Preset.Current);
                Assert.True(restore.Enabled);

                Call(presets, "_RestorePresetItemB_ItemClick", null, null);

                Parameters restored = Parameters.PresetsList.Single(p => p.Name == "Dramatic");
                // Restore brings back every value, not only the edited one: Highlights was never
                // touched and must still match.
                Assert.Equal(new[] { contrast, highlights }, new[] { restored.Contrast, restored.Highlights });
                Assert.False(restored.Modify);
                // Restoring also reapplies the preset, so the current parameters change along with
                // the stored preset.
                Assert.Equal(new[] { contrast, highlights }, new[] { Parameters.Current.Contrast, Parameters.Current.Highlights });
                Assert.False(restore.Enabled);
            });
        }

        [Fact]
        public void UndoAndRedoStepThroughTheHistoryAndANewEditDropsTheRedoSteps()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                LightPanel light = Get<LightPanel>(form, "light1");
                Slide(Bound(light, "Contrast"), 40);
                Slide(Bound(light, "Black"), 5);
                // Opening the image recorded the Default preset, and each slide adds one entry
                // after it.
                Assert.Equal(new[] { Language.Current.PresetLabel + ": " + Language.Current.DefaultPresetLabel, "Contrast: 40", "Black: 5" }, HistoryTexts(form));

                // One undo takes back only the latest step: Black returns to the default while
                // Contrast keeps 40.
                KeyDown(form, Keys.Control | Keys.Z);
                Assert.Equal(40, Parameters.Current.Contrast);
                Assert.Equal(Parameters.Default.Black, Parameters.Current.Black);
                KeyDown(form, Keys.Control | Keys.Z);
                Assert.Equal(0, Parameters.Current.Contrast);
                // Undo also moves the bound slider, not just the parameter value.
                Assert.Equal(0, Bound(light, "Contrast").EditValue);
                Assert.Equal(0, HistorySelection(form));

                KeyDown(form, Keys.Control | Keys.Shift | Keys.Z);
                Assert.Equal(40, Parameters.Current.Contrast);
                Assert.Equal(40, Bound(light, "Contrast").EditValue);
                Assert.Equal(1, HistorySelection(form));

                // The selection sits at index 1 after the redo, so this edit replaces the "Black:
                // 5" step that followed it.
                Slide(Bound(light, "Sharpening"), 60);
                Assert.Equal(new[] { Language.Current.PresetLabel + ": " + Language.Current.DefaultPresetLabel, "Contrast: 40", "Sharpening: 60" }, HistoryTexts(form));
                // With the redo steps dropped, redo has nothing to apply and Black stays at the
                // default.
                KeyDown(form, Keys.Control | Keys.Shift | Keys.Z);
                Assert.Equal(Parameters.Default.Black, Parameters.Current.Black);

                // An emptied history has no entry for "-" to reapply, and the next edit is recorded.
                Static.ParameterChanged(null);
                Static.ParameterChanged("-");
                Slide(Bound(light, "Highlights"), 20);
                // Only the new edit is listed; no preset entry comes back before it.
                Assert.Equal(new[] { "Highlights: 20" }, HistoryTexts(form));
            });
        }

        [Fact]
        public void SlidersEditTheSourceParametersAndSetDefaultGoesBackToThePreset()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                LightPanel light = Get<LightPanel>(form, "light1");
                ParameterChartControl contrast = Bound(light, "Contrast");
                ParameterChartControl saturation = Bound(Get<ColorPanel>(form, "colorPanel1"), "ColorSaturation");

                // Setting EditValue writes straight through the binding to Parameters.Current,
                // with no drag.
                contrast.EditValue = 25;
                saturation.EditValue = -60;
                Assert.Equal(25, Parameters.Current.Contrast);
                Assert.Equal(-60, Parameters.Current.ColorSaturation);

                // A right click on the slider puts the preset's value back.
                TrackBarControl track = Get<TrackBarControl>(contrast, "_TrackBar");
                // A right press and release on the track puts back the value of the preset in use,
                // here Default.
                Call(contrast, "_TrackBar_MouseDown", track, Right);
                Call(contrast, "_TrackBar_MouseUp", track, Right);
                Assert.Equal(Parameters.Default.Contrast, Parameters.Current.Contrast);
                Assert.Equal("Contrast: set default", HistoryTexts(form).Last());

                // A number typed into the box and confirmed with Return is recorded as a drag is, so Save has it.
                ParameterChartControl brightness = Bound(light, "Brightness");
                SpinEdit box = Get<SpinEdit>(brightness, "_TextEdit");
                // Focus and SelectAll make the typed digits replace the box's value, so "4" then
                // "0" give 40 and not a longer number.
                box.Focus();
                box.SelectAll();
                box.SendKey(new KeyPressEventArgs('4'));
                box.SendKey(new KeyPressEventArgs('0'));
                // Return confirms the typed value, and the confirmation is what records the
                // history entry.
                Call(brightness, "_TextEdit_KeyDown", box, new KeyEventArgs(Keys.Return));
                Assert.Equal("Brightness: 40", HistoryTexts(form).Last());
                Assert.Equal(40, Static.CurrentParameters.Brightness);
                // One character typed into the box's own text box, as the keyboard types it (WM_CHAR), counts too.
                box.Focus();
                box.SelectAll();
                // The SpinEdit hosts exactly one inner TextBox, which receives the keyboard's
                // character messages.
                TextBox text = box.Controls.OfType<TextBox>().Single();
                // The character goes straight into the text box's WndProc, as Windows delivers a
                // typed key, with no KeyPress raised by the test.
                Call(text, "WndProc", Message.Create(text.Handle, 0x0102, (IntPtr)'7', IntPtr.Zero));
                Call(brightness, "_TextEdit_KeyDown", box, new KeyEventArgs(Keys.Return));
                Assert.Equal("Brightness: 7", HistoryTexts(form).Last());
                Assert.Equal(7, Static.CurrentParameters.Brightness);

                // With a local mask selected the sliders edit the mask; the hue charts are off.
                Call(Get<Masks>(form, "_MasksPanel"), "_NewMaskItem_ItemClick", null, null);
                // A new mask becomes Parameters.Source, and its number is 1 because the base image
                // holds 0.
                Parameters mask = Parameters.Source;
                Assert.Equal(1, mask.MaskNumber);
                // The same slider now writes to the mask, and the base parameters keep their
                // default contrast.
                contrast.EditValue = -30;
                Assert.Equal(-30, mask.Contrast);
                Assert.Equal(Parameters.Default.Contrast, Parameters.Current.Contrast);
                // Brightness and hue charts, and the whole vignette panel, are disabled while a
                // mask is edited.
                Assert.False(((BrightnessControl)Bound(light, "Brightness")).ChartEnabled);
                Assert.False(Bound(Get<ColorPanel>(form, "colorPanel1"), "ColorHue").ChartEnabled);
                Assert.False(Get<VignettePanel>(form, "vignettePanel1").Enabled);

                // Clicking the base image tile makes the current parameters the source again, and
                // the sliders show their values.
                Call(Mask.BaseImage, "OnMouseClick", Left);
                Assert.Same(Parameters.Current, Parameters.Source);
                Assert.Equal(Parameters.Default.Contrast, contrast.EditValue);
                Assert.True(((BrightnessControl)Bound(light, "Brightness")).ChartEnabled);
            });
        }

        /// <summary>
        /// The colour of an image pixel in the preview, painted as the image panel paints it, with the image fitted.
        /// </summary>
        private static Color Preview(MainForm form, int x, int y)
        {
            // The preview is painted into an offscreen bitmap of the panel's size by calling
            // OnPaint directly, so no visible window is needed.
            WELLEVIK.GUI.ScrollableControl view = Get<WELLEVIK.GUI.ScrollableControl>(form, "_ImagePanel");
            using (Bitmap bitmap = new Bitmap(view.Width, view.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    Call(view, "OnPaint", new PaintEventArgs(g, view.ClientRectangle));
                // A fitted image is centred, so a pixel lands at (client size - image size *
                // scale) / 2 + coordinate * scale. For example, width 800, scale 0.25 and x = 1300
                // give (800 - 600) / 2 + 325 = 425.
                float s = Zoom.Scale;
                return bitmap.GetPixel((int)((view.ClientSize.Width - Static.HDR.Size.Width * s) / 2 + x * s),
                    (int)((view.ClientSize.Height - Static.HDR.Size.Height * s) / 2 + y * s));
            }
        }

        [Fact]
        public void ColorPanelHueSliderTurnsTheColoursOfThePreview()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                // A yellow square: turned toward green, red falls and blue rises.
                Color before = Preview(form, 1300, 900), cyan = Preview(form, 100, 1500);
                ParameterChartControl hue = Bound(Get<ColorPanel>(form, "colorPanel1"), "ColorHue");
                Slide(hue, 60);
                Color after = Preview(form, 1300, 900);

                Assert.Equal("Hue: 60", HistoryTexts(form).Last());
                // A hue turn of 60 must cut red by more than 30 and raise blue by more than 20 on
                // the yellow square.
                Assert.True(after.R < before.R - 30 && after.B > before.B + 20, before + " became " + after);

                // A point raised on the chart at the yellow's hue (60) turns the yellow alone; undo takes it off the chart.
                KeyDown(form, Keys.Control | Keys.Z);
                Control chart = Get<Control>(hue, "_Panel");
                Rectangle area = Get<Rectangle>(hue, "_Rectangle");
                // The chart maps hues 0 to 359 across the area's width, and area.Y is the top of
                // the chart, so the press raises hue 60 as far as it goes. For example, a width of
                // 360 puts hue 60 at area.X + 60.
                MouseEventArgs top = new MouseEventArgs(MouseButtons.Left, 1, area.X + 60 * (area.Width - 1) / 359, area.Y, 0);
                Call(hue, "_Panel_MouseDown", chart, top);
                Call(hue, "_Panel_MouseUp", chart, top);
                after = Preview(form, 1300, 900);

                Assert.Equal("Hue: add point", HistoryTexts(form).Last());
                Assert.True(Math.Abs(after.R - before.R) + Math.Abs(after.G - before.G) > 30, before + " became " + after);
                // Cyan lies far from hue 60, so its pixel must be exactly unchanged.
                Assert.Equal(cyan, Preview(form, 100, 1500));
                KeyDown(form, Keys.Control | Keys.Z);
                Assert.Empty(hue.Points);
                // Undoing the point brings back the exact original preview.
                Assert.Equal(before, Preview(form, 1300, 900));

                // A chart with the default table draws its curve over all 360 hues.
                using (ParameterChartControl plain = new ParameterChartControl { Size = new Size(200, 120) })
                using (Bitmap bitmap = new Bitmap(200, 120))
                using (Graphics g = Graphics.FromImage(bitmap))
                    Call(plain, "_Panel_Paint", null, new PaintEventArgs(g, new Rectangle(0, 0, 200, 120)));
            });
        }

        [Fact]
        public void VignetteAmountDarkensTheCornersAndKeepsTheCentre()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                // The corner pixel sits in the square at (2200, 1400) and the centre pixel in the
                // yellow square.
                Color corner = Preview(form, 2380, 1580), centre = Preview(form, 1300, 900);
                Slide(Bound(Get<VignettePanel>(form, "vignettePanel1"), "VignetteAmount"), -80);

                Color darker = Preview(form, 2380, 1580);
                // An amount of -80 must more than halve the corner's summed R, G and B.
                Assert.True(darker.R + darker.G + darker.B < (corner.R + corner.G + corner.B) / 2, corner + " became " + darker);
                // The centre must match exactly, so the vignette leaves the middle of the image
                // untouched.
                Assert.Equal(centre, Preview(form, 1300, 900));
            });
        }

        [Fact]
        public void MaskTilesAreAddedSelectedForPaintingAndDeleted()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Masks masks = Get<Masks>(form, "_MasksPanel");
                Control tiles = Get<Control>(masks, "_FlowLayout");

                Call(masks, "_NewMaskItem_ItemClick", null, null);
                Call(masks, "_NewMaskItem_ItemClick", null, null);
                // Tile 0 is the base image, so the second new mask is the third tile.
                Mask second = (Mask)tiles.Controls[2];
                Assert.Equal(new[] { 0, 1, 2 }, tiles.Controls.Cast<Mask>().Select(m => m.Number).ToArray());
                // Parameters.Masks holds only the local masks, not the base image.
                Assert.Equal(2, Parameters.Masks.Count);
                Assert.Same(second, Mask.Current);
                Assert.Same(second.Parameters, Parameters.Source);

                // A click on a tile, the current one too, turns painting on; the base image turns it off.
                Call(second, "OnMouseClick", Left);
                Assert.True(Static.MaskStatus);
                Call(Mask.BaseImage, "OnMouseClick", Left);
                Assert.False(Static.MaskStatus);
                Assert.Same(Parameters.Current, Parameters.Source);

                Call(second, "OnMouseClick", Left);
                // The delete acts on the selected tile, and selection falls back to the base
                // image.
                Call(masks, "_DeleteMaskItemB_ItemClick", null, null);
                Assert.Equal(2, tiles.Controls.Count);
                Assert.Single(Parameters.Masks);
                Assert.Same(Mask.BaseImage, Mask.Current);
                Assert.Same(Parameters.Current, Parameters.Source);

                // A new image starts again with the base image alone.
                Window.Open(form, Scene());
                Assert.Single(tiles.Controls);
                Assert.Empty(Parameters.Masks);

                // A cleared tile keeps no image to size itself by when thumbnails are turned on.
                Call(masks, "_NewMaskItem_ItemClick", null, null);
                Mask tile = (Mask)tiles.Controls[1];
                // The tile is given an image first, so the clear below has one to remove.
                tile.UpdateImage(new Bitmap(30, 20), false);
                masks.Thumbnails = false;
                Call(masks, "_ClearMaskItemB_ItemClick", null, null);
                // Turning thumbnails back on after the clear sizes the tile with no image; this
                // must not throw.
                masks.Thumbnails = true;

                // With no image, a selected tile is still copied.
                Static.HDR = null;
                Call(tile, "OnMouseClick", Left);
                Call(masks, "_CopyMaskItem_ItemClick", null, null);
                // The tiles are now the base image, the selected mask and its copy.
                Assert.Equal(3, tiles.Controls.Count);
            });
        }

        [Fact]
        public void WhiteBalanceClickStartsThePickerAndDoubleClickResetsIt()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                ColorPanel color = Get<ColorPanel>(form, "colorPanel1");
                Label whiteBalance = Get<Label>(color, "_WhiteBalance");
                Label lights = Get<Label>(color, "_LightsWhiteBalance");

                // Clicking the highlights label starts the picker for the highlights balance;
                // clicking the main label switches it to the main balance.
                Call(lights, "OnClick", EventArgs.Empty);
                Assert.True(Static.WBCheck);
                Assert.True(Static.Lights);
                Call(whiteBalance, "OnClick", EventArgs.Empty);
                Assert.False(Static.Lights);

                // One channel of each balance is set away from 1, to see which one a reset
                // touches.
                Parameters.Current.WhiteBalanceR = Parameters.Current.LightsWhiteBalanceB = 0.5f;
                // A double click stops the picker and resets only the balance of its own label,
                // back to 1.
                Call(lights, "OnDoubleClick", EventArgs.Empty);
                Assert.False(Static.WBCheck);
                Assert.Equal(1, Parameters.Current.LightsWhiteBalanceB);
                Assert.Equal(0.5f, Parameters.Current.WhiteBalanceR);
                Call(whiteBalance, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal(1, Parameters.Current.WhiteBalanceR);
                // The reset of the main balance is recorded in the history.
                Assert.Equal(Language.Current.WhiteBalanceLabel + ": reset", HistoryTexts(form).Last());
            });
        }

        [Fact]
        public void CurvePointsEditTheCurveTableOfTheChosenChannel()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                Curves curves = Get<Curves>(form, "curves1");
                Control chart = Get<Control>(curves, "_Chart");
                // The drawing area is the client area less one pixel on every side, so at() adds 1
                // to turn area coordinates into control coordinates.
                int w = chart.ClientSize.Width - 2, h = chart.ClientSize.Height - 2;
                Func<MouseButtons, int, int, MouseEventArgs> at = (button, x, y) => new MouseEventArgs(button, 1, x + 1, y + 1, 0);

                // A point added in the middle column and dragged up raises the midtones.
                Call(curves, "_Chart_MouseDown", chart, at(MouseButtons.Left, w / 2, h / 2));
                Call(curves, "_Chart_MouseMove", chart, at(MouseButtons.Left, w / 2, h / 4));
                Call(curves, "_Chart_MouseUp", chart, at(MouseButtons.Left, w / 2, h / 4));
                // Two end points plus the added one make three.
                Assert.Equal(3, Parameters.Current.CurvePoints.Count);
                Assert.Equal(Language.Current.CurvesLabel + ": add point", HistoryTexts(form).Last());
                ImageParameters image = Parameters.Current.ImageParameters;
                // The master table's middle entry rises to between 45000 and 52000 once the
                // midtone point is raised.
                Assert.InRange(Parameters.SCurveTable[32768], 45000, 52000);
                // The red table, whose channel was not edited, holds -1 at index 0.
                Assert.Equal(-1, Parameters.SCurveTableR[0]);

                // The end points stay; an inner point goes with a right click.
                Call(curves, "_Chart_MouseDown", chart, at(MouseButtons.Right, 0, h - 1));
                Assert.Equal(3, Parameters.Current.CurvePoints.Count);
                Call(curves, "_Chart_MouseDown", chart, at(MouseButtons.Right, w / 2, h / 4));
                Call(curves, "_Chart_MouseUp", chart, at(MouseButtons.Right, w / 2, h / 4));
                Assert.Equal(2, Parameters.Current.CurvePoints.Count);
                Assert.Equal(Language.Current.CurvesLabel + ": delete point", HistoryTexts(form).Last());

                // The red channel has its own points; undo brings the master point back.
                KeyDown(form, Keys.Control | Keys.Z);
                Assert.Equal(3, Parameters.Current.CurvePoints.Count);
                // Channel index 1 edits the red points, leaving the master curve alone.
                Get<ComboBox>(curves, "_Channel").SelectedIndex = 1;
                Call(curves, "_Chart_MouseDown", chart, at(MouseButtons.Left, w / 4, h / 2));
                Call(curves, "_Chart_MouseUp", chart, at(MouseButtons.Left, w / 4, h / 2));
                Assert.Equal(3, Parameters.Current.CurvePointsR.Count);
                image = Parameters.Current.ImageParameters;
                // A point added on the line keeps its place and raises the curve around it, so the
                // red table at a quarter of its range goes above the identity.
                Assert.True(Parameters.SCurveTableR[16384] > 16384);

                // Passing true resets every channel, and each keeps only its two end points.
                Call(curves, "Reset", true);
                Assert.All(new[] { Parameters.Current.CurvePoints, Parameters.Current.CurvePointsR }, points => Assert.Equal(2, points.Count));
                Assert.Equal(Language.Current.CurvesLabel + ": " + Language.Current.ResetAllChannelsLabel, HistoryTexts(form).Last());
            });
        }

        [Fact]
        public void NavigatorClickScrollsTheZoomedView()
        {
            Window.Show(Scene(), (form, dialogs) =>
            {
                WELLEVIK.GUI.ScrollableControl view = Get<WELLEVIK.GUI.ScrollableControl>(form, "_ImagePanel");
                WELLEVIK.GUI.Panels.Image navigator = Get<WELLEVIK.GUI.Panels.Image>(form, "image1");
                // The navigator panel registers itself as Static.ThumbnailPanel.
                Assert.Same(navigator, Static.ThumbnailPanel);
                // The D0 key zooms the view until the image is wider than the window, so it can
                // scroll.
                Call(view, "ScrollableControl_KeyDown", view, new KeyEventArgs(Keys.D0));
                Assert.True(view.VirtualSize.Width > view.ClientSize.Width);

                // Pressing at the navigator's bottom-right corner scrolls as far right as the view
                // can go.
                Call(navigator, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, navigator.Width - 1, navigator.Height - 1, 0));
                Assert.Equal(view.VirtualSize.Width - view.ClientSize.Width, view.ScrollPosition.X);
                Call(navigator, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, navigator.Width / 2, navigator.Height / 2, 0));
                // Dragging to the middle scrolls to half the range, allowing 2 pixels for
                // rounding.
                Assert.InRange(view.ScrollPosition.X, (view.VirtualSize.Width - view.ClientSize.Width) / 2 - 2, (view.VirtualSize.Width - view.ClientSize.Width) / 2 + 2);
                Point centre = view.ScrollPosition;
                // A move with no button held must not scroll.
                Call(navigator, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                Assert.Equal(centre, view.ScrollPosition);
            });
        }

        [Fact]
        public void UpdatePanelsKeepsDockedAndFloatingPanelsWithinTheirMaxSize()
        {
            // No image is opened: the dock limits do not depend on one.
            Window.Show(null, (form, dialogs) =>
            {
                WELLEVIK.GUI.Panels.DockManager manager = Get<WELLEVIK.GUI.Panels.DockManager>(form, "_DockManager");
                WELLEVIK.GUI.Panels.DockPanel light = Get<WELLEVIK.GUI.Panels.DockPanel>(form, "LightPanel");
                WELLEVIK.GUI.Panels.DockPanel curves = Get<WELLEVIK.GUI.Panels.DockPanel>(form, "CurvesPanel");

                // Both panels are made larger than their limits before UpdatePanels runs.
                light.Height = 700;
                curves.FloatForm.ClientSize = new Size(300, 300);
                manager.UpdatePanels();

                // UpdatePanels clamps the docked light panel to 560 and the floating curves window
                // to 200x225.
                Assert.Equal(560, light.Height);
                Assert.Equal(new Size(200, 225), curves.FloatForm.ClientSize);
                // The presets panel is still given some height after the clamping.
                Assert.True(Get<WELLEVIK.GUI.Panels.DockPanel>(form, "PresetsPanel").Height > 0);
            });
        }
    }
}

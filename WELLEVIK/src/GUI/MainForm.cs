/*
 * Runs the application's main window: it builds its bars and dock panels, then turns user actions
 * and command-line hand-offs into loads, saves, exports, transforms and series steps on a Master
 * object, and publishes the current image through Static.HDR. A load runs OpenImages, then
 * OpenFiles, then Master.CreateHDR. The static _Save flag and the file-name fields decide whether
 * a close, an open or a series start must first offer to save. Startup has a fixed order: the
 * constructor wires events, OnLoad restores geometry, OnShown restores the dock layout, and
 * timer2's first tick shows the form, checks registration and starts timer3, which polls for
 * arguments that timer1 then opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using WELLEVIK;
using WELLEVIK.GUI.Panels;
using WELLEVIK.Properties;

namespace WELLEVIK.GUI
{
   /// <summary>
   /// Main window of the application. The constructor stores the instance in Static.MainForm, so
   /// other code reaches the form and its image panel through Static rather than through a
   /// reference it holds itself. Most state that outlives one image sits in static fields and in
   /// Settings.Default, and that state is written back when the form closes.
   /// </summary>
   public class MainForm : XtraForm
   {
      public static readonly Int32 GUIVersion = 2;

      /// <summary>
      /// Set to true on the first timer2 tick, once the form has been made visible. It is static so
      /// that code without a form reference can read it.
      /// </summary>
      public static Boolean Show = false;
      /// <summary>
      /// When true, OnClosing skips the unsaved-image prompt and OnClosed leaves _Master
      /// undisposed. It is public so that the code that triggers a restart can set it before
      /// closing.
      /// </summary>
      public Boolean Restart = false;
      /// <summary>
      /// True once the current image has been saved, or when it was loaded from a native file.
      /// OpenImages clears it. The close, open and series-start paths read it to decide whether to
      /// ask about unsaved work.
      /// </summary>
      private static Boolean _Save = false;
      /// <summary>
      /// Set together with _Save when a native file is opened and after a successful export.
      /// OpenImages clears it at the start of each load.
      /// </summary>
      private static Boolean _ExportSave = false;

      /// <summary>
      /// Full path that the current result is named after. It feeds the window title and the name
      /// proposed by Save As, and a successful Save As replaces it.
      /// </summary>
      private static String _FileName = String.Empty;
      /// <summary>
      /// Path used to propose the export file name. It starts equal to _FileName and then follows
      /// the last successful export.
      /// </summary>
      private static String _ExportFileName = String.Empty;

      /// <summary>
      /// Last normal-state size, stored in the settings on close. OnSizeChanged does not update it
      /// while the window is maximized.
      /// </summary>
      private Size _Size;
      /// <summary>
      /// Last normal-state position, kept in the same way as _Size and written to the settings on
      /// close.
      /// </summary>
      private Point _Location;

      /// <summary>
      /// Last non-minimized window state. Activate restores it, and OnClosing stores it in the
      /// settings.
      /// </summary>
      private FormWindowState _WindowState;

      /// <summary>
      /// Starting folder for the open dialog, applied only when it is not null.
      /// </summary>
      private String _OpenDirectory;
      /// <summary>
      /// True when the current image was built from exactly one source file. The save paths read it
      /// to decide whether to propose a "-HDR" suffix.
      /// </summary>
      private Boolean _Single;

      /// <summary>
      /// Batch dialog, created once in the constructor and owned by this form. The toolbar button
      /// and the status-bar progress item both open it.
      /// </summary>
      private BatchProcess _Batch;
      /// <summary>
      /// Series setup dialog, created once and owned by this form. It is shown modally when a
      /// series is started.
      /// </summary>
      private SeriesProcess _Series;
      /// <summary>
      /// Builds and holds the current image and does its saving and transforms. It is disposed,
      /// freed or replaced on each load and each series step, and it is null when no image is
      /// loaded.
      /// </summary>
      private Master _Master;

      /// <summary>
      /// Files to open on the next timer1 tick. A successful drag-enter fills it, and so does a
      /// command-line hand-off in timer3.
      /// </summary>
      private List<String> _Files;
      /// <summary>
      /// Parsed command line of the last hand-off. It is set to null for drops and dialog opens,
      /// which sends saving down the interactive path instead of the command's output rules.
      /// </summary>
      private CommandLine Command;

      /// <summary>
      /// Starting folder for the Save As dialog. It is first set from the folder of the first
      /// opened file.
      /// </summary>
      private String _SaveDirectory;
      /// <summary>
      /// Starting folder for the export dialog, kept in the same way as _SaveDirectory.
      /// </summary>
      private String _ExportSaveDirectory;

      /// <summary>
      /// Holds the dock layout captured in OnShown before the saved layout is applied. Reset dock
      /// panels rewinds and reads it again.
      /// </summary>
      private MemoryStream _DockStream = new MemoryStream();
      /// <summary>
      /// Used for the update check started in timer2_Tick. A pending request is cancelled in
      /// OnClosed.
      /// </summary>
      private WebClient _WebClient = new WebClient();

      #region Designer
      private System.ComponentModel.IContainer components;
      private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
      private BarManager _BarManager;
      private Bar bar3;
      private BarDockControl barDockControlTop;
      private BarDockControl barDockControlBottom;
      private BarDockControl barDockControlLeft;
      private BarDockControl barDockControlRight;
      private BarEditItem _Zoom;
      private RepositoryItemZoomTrackBar repositoryItemZoomTrackBar1;
      private BarStaticItem _FileNameStatus;
      private BarStaticItem barStaticItem2;
      private OpenFileDialog _OpenFileDialog;
      private BarStaticItem _ZoomText;
      private BarStaticItem barStaticItem3;
      private SaveFileDialog _SaveFileDialog;
      private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit1;
      private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit2;
      private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit3;
      private BarButtonItem _SendEmailItem;
      private BarEditItem _BatchProgress;
      private RepositoryItemProgressBar repositoryItemProgressBar1;
      private System.Windows.Forms.Timer timer1;
      private System.Windows.Forms.Timer timer2;
      /// <summary>
      /// Custom dock manager that hosts every panel. Its layout is saved to XML on close, restored
      /// on show, and kept in _DockStream for resets.
      /// </summary>
      private Panels.DockManager _DockManager;
      private Panels.DockPanel NavigatorPanel;
      private DevExpress.XtraBars.Docking.ControlContainer dockPanel3_Container;
      private Panels.Image image1;
      private Panels.DockPanel HistogramPanel;
      private DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;
      private DevExpress.XtraBars.Docking.DockPanel panelContainer2;
      private Panels.Histogram _HistogramPanel;
      private Panels.DockPanel PresetsPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
      private Panels.DockPanel HistoryPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer2;
      private DevExpress.XtraBars.Docking.DockPanel panelContainer1;
      private Bar _ToolBar;
      private BarButtonItem _OpenImageItem;
      private BarButtonItem _SaveImageItem;
      private BarButtonItem _BatchProcessItem;
      private Panels.Presets _PresetsPanel;
      private BarButtonItem barButtonItem2;
      private BarButtonItem barButtonItem3;
      private Panels.DockPanel LightPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer3;
      private Panels.LightPanel light1;
      private Panels.DockPanel ColorPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer4;
      private Panels.ColorPanel colorPanel1;
      private XtraScrollableControl xtraScrollableControl1;
      private XtraScrollableControl xtraScrollableControl2;
      private Panels.History history1;
      private DevExpress.XtraBars.Docking.DockPanel panelContainer3;
      private BarButtonItem _RotateRightItem;
      private BarButtonItem _RotateLeftItem;
      private OpenFileDialog _MonitorProfileDialog;
      private BarButtonItem _MonitorProfileItem;
      private PopupMenu _SavePopupMenu;
      private BarButtonItem _SaveAsItem;
      private BarButtonItem _SeriesStartItem;
      private BarButtonItem _SeriesStopItem;
      private BarEditItem _SeriesProgressItem;
      private RepositoryItemProgressBar repositoryItemProgressBar2;
      private BarButtonItem _SeriesNextItem;
      private System.Windows.Forms.Timer timer3;
      private BarButtonItem _ResetDocksItem;
      private BindingSource _LanguageDataBind;
      private BarSubItem _ItemJezyk;
      private BarSubItem _RawColorSpaceItem;
      private BarCheckItem _sRGBItem;
      private BarCheckItem _AdobeRGBItem;
      private BarCheckItem _ProPhotoItem;
      /// <summary>
      /// Image view. It is the drop target, receives zoom steps and forwarded N key events, and is
      /// shared through Static.ImagePanel.
      /// </summary>
      private ScrollableControl _ImagePanel;
      private BarButtonItem _AboutItem;
      private BarStaticItem barStaticItem1;
      private BarButtonItem _FlipHorizontalItem;
      private BarButtonItem _FlipVerticalItem;
      private BarCheckItem barCheckItem2;
      private BarButtonItem barButtonItem1;
      private Panels.DockPanel MasksPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer5;
      private Panels.Masks _MasksPanel;
      private DevExpress.XtraBars.Docking.DockPanel panelContainer4;
      private Panels.DockPanel CurvesPanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer6;
      private Panels.DockPanel VignettePanel;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer7;
      private Panels.Curves curves1;
      private Panels.VignettePanel vignettePanel1;
      private BarButtonItem _ExportImageItem;
      private PopupMenu _ExportPopupMenu;
      private BarButtonItem _ExternalEditorItem;
      private OpenFileDialog _ExternalEditorFileDialog;
      private SaveFileDialog _ExportSaveFileDialog;

      /// <summary>
      /// Disposes the component container, which owns the bar manager, dock manager, timers, popup
      /// menus and binding source. The base call then disposes the form and its child controls.
      /// </summary>
      protected override void Dispose(Boolean disposing)
      {
         if(disposing && this.components != null)
         {
            this.components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the whole UI. The status bar and the tool bar are docked bottom and top, and the
      /// tool bar is the main menu. The dock layout puts Presets and History as tabs above Masks on
      /// the left and Navigator, Histogram, Light and Color on the right, with Curves and Vignette
      /// floating. The three RAW color space items share GroupIndex 1, so checking one unchecks the
      /// others. The form is created with Opacity 0 and stays invisible until timer2 raises it.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         SuperToolTip sendEmailSuperTip = new SuperToolTip();
         ToolTipTitleItem sendEmailTitle = new ToolTipTitleItem();
         SuperToolTip openImageSuperTip = new SuperToolTip();
         ToolTipTitleItem openImageTitle = new ToolTipTitleItem();
         ToolTipItem openImageContents = new ToolTipItem();
         SuperToolTip saveImageSuperTip = new SuperToolTip();
         ToolTipTitleItem saveImageTitle = new ToolTipTitleItem();
         SuperToolTip exportImageSuperTip = new SuperToolTip();
         ToolTipTitleItem exportImageTitle = new ToolTipTitleItem();
         SuperToolTip seriesStartSuperTip = new SuperToolTip();
         ToolTipTitleItem seriesStartTitle = new ToolTipTitleItem();
         SuperToolTip seriesNextSuperTip = new SuperToolTip();
         ToolTipTitleItem seriesNextTitle = new ToolTipTitleItem();
         ToolTipItem seriesNextContents = new ToolTipItem();
         SuperToolTip seriesStopSuperTip = new SuperToolTip();
         ToolTipTitleItem seriesStopTitle = new ToolTipTitleItem();
         SuperToolTip batchProcessSuperTip = new SuperToolTip();
         ToolTipTitleItem batchProcessTitle = new ToolTipTitleItem();
         SuperToolTip rawColorSpaceSuperTip = new SuperToolTip();
         ToolTipTitleItem rawColorSpaceTitle = new ToolTipTitleItem();
         SuperToolTip monitorProfileSuperTip = new SuperToolTip();
         ToolTipTitleItem monitorProfileTitle = new ToolTipTitleItem();
         SuperToolTip rotateRightSuperTip = new SuperToolTip();
         ToolTipTitleItem rotateRightTitle = new ToolTipTitleItem();
         SuperToolTip rotateLeftSuperTip = new SuperToolTip();
         ToolTipTitleItem rotateLeftTitle = new ToolTipTitleItem();
         SuperToolTip flipHorizontalSuperTip = new SuperToolTip();
         ToolTipTitleItem flipHorizontalTitle = new ToolTipTitleItem();
         SuperToolTip flipVerticalSuperTip = new SuperToolTip();
         ToolTipTitleItem flipVerticalTitle = new ToolTipTitleItem();
         SuperToolTip resetDocksSuperTip = new SuperToolTip();
         ToolTipTitleItem resetDocksTitle = new ToolTipTitleItem();
         SuperToolTip languageSuperTip = new SuperToolTip();
         ToolTipTitleItem languageTitle = new ToolTipTitleItem();
         ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
         this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
         this._BarManager = new BarManager(this.components);
         this.bar3 = new Bar();
         this.barStaticItem2 = new BarStaticItem();
         this._BatchProgress = new BarEditItem();
         this.repositoryItemProgressBar1 = new RepositoryItemProgressBar();
         this._Zoom = new BarEditItem();
         this.repositoryItemZoomTrackBar1 = new RepositoryItemZoomTrackBar();
         this._ZoomText = new BarStaticItem();
         this.barStaticItem3 = new BarStaticItem();
         this._SendEmailItem = new BarButtonItem();
         this._ToolBar = new Bar();
         this._OpenImageItem = new BarButtonItem();
         this._SaveImageItem = new BarButtonItem();
         this._SavePopupMenu = new PopupMenu(this.components);
         this._SaveAsItem = new BarButtonItem();
         this._ExportImageItem = new BarButtonItem();
         this._ExportPopupMenu = new PopupMenu(this.components);
         this._ExternalEditorItem = new BarButtonItem();
         this._SeriesStartItem = new BarButtonItem();
         this._SeriesNextItem = new BarButtonItem();
         this._SeriesProgressItem = new BarEditItem();
         this.repositoryItemProgressBar2 = new RepositoryItemProgressBar();
         this._SeriesStopItem = new BarButtonItem();
         this._BatchProcessItem = new BarButtonItem();
         this._RawColorSpaceItem = new BarSubItem();
         this._sRGBItem = new BarCheckItem();
         this._AdobeRGBItem = new BarCheckItem();
         this._ProPhotoItem = new BarCheckItem();
         this._MonitorProfileItem = new BarButtonItem();
         this._RotateRightItem = new BarButtonItem();
         this._RotateLeftItem = new BarButtonItem();
         this._FlipHorizontalItem = new BarButtonItem();
         this._FlipVerticalItem = new BarButtonItem();
         this.barButtonItem1 = new BarButtonItem();
         this.barCheckItem2 = new BarCheckItem();
         this.barStaticItem1 = new BarStaticItem();
         this._ResetDocksItem = new BarButtonItem();
         this._ItemJezyk = new BarSubItem();
         this._AboutItem = new BarButtonItem();
         this.barDockControlTop = new BarDockControl();
         this.barDockControlBottom = new BarDockControl();
         this.barDockControlLeft = new BarDockControl();
         this.barDockControlRight = new BarDockControl();
         this._FileNameStatus = new BarStaticItem();
         this.barButtonItem2 = new BarButtonItem();
         this.barButtonItem3 = new BarButtonItem();
         this.repositoryItemHyperLinkEdit1 = new RepositoryItemHyperLinkEdit();
         this.repositoryItemHyperLinkEdit2 = new RepositoryItemHyperLinkEdit();
         this.repositoryItemHyperLinkEdit3 = new RepositoryItemHyperLinkEdit();
         this.CurvesPanel = new Panels.DockPanel(this.components);
         this.controlContainer6 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.curves1 = new Panels.Curves();
         this._DockManager = new Panels.DockManager(this.components);
         this.panelContainer4 = new DevExpress.XtraBars.Docking.DockPanel();
         this.panelContainer3 = new DevExpress.XtraBars.Docking.DockPanel();
         this.PresetsPanel = new Panels.DockPanel(this.components);
         this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
         this._PresetsPanel = new Panels.Presets();
         this.HistoryPanel = new Panels.DockPanel(this.components);
         this.controlContainer2 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.history1 = new Panels.History();
         this.MasksPanel = new Panels.DockPanel(this.components);
         this.controlContainer5 = new DevExpress.XtraBars.Docking.ControlContainer();
         this._MasksPanel = new Panels.Masks();
         this.VignettePanel = new Panels.DockPanel(this.components);
         this.controlContainer7 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.vignettePanel1 = new Panels.VignettePanel();
         this.panelContainer1 = new DevExpress.XtraBars.Docking.DockPanel();
         this.NavigatorPanel = new Panels.DockPanel(this.components);
         this.dockPanel3_Container = new DevExpress.XtraBars.Docking.ControlContainer();
         this.image1 = new Panels.Image();
         this.HistogramPanel = new Panels.DockPanel(this.components);
         this.dockPanel2_Container = new DevExpress.XtraBars.Docking.ControlContainer();
         this._HistogramPanel = new Panels.Histogram();
         this.LightPanel = new Panels.DockPanel(this.components);
         this.controlContainer3 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.xtraScrollableControl1 = new XtraScrollableControl();
         this.light1 = new Panels.LightPanel();
         this.ColorPanel = new Panels.DockPanel(this.components);
         this.controlContainer4 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.xtraScrollableControl2 = new XtraScrollableControl();
         this.colorPanel1 = new Panels.ColorPanel();
         this._LanguageDataBind = new BindingSource(this.components);
         this._OpenFileDialog = new OpenFileDialog();
         this._SaveFileDialog = new SaveFileDialog();
         this.timer1 = new System.Windows.Forms.Timer(this.components);
         this.timer2 = new System.Windows.Forms.Timer(this.components);
         this.panelContainer2 = new DevExpress.XtraBars.Docking.DockPanel();
         this._MonitorProfileDialog = new OpenFileDialog();
         this.timer3 = new System.Windows.Forms.Timer(this.components);
         this._ImagePanel = new ScrollableControl(this.components);
         this._ExternalEditorFileDialog = new OpenFileDialog();
         this._ExportSaveFileDialog = new SaveFileDialog();
         ((ISupportInitialize)(this._BarManager)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemZoomTrackBar1)).BeginInit();
         ((ISupportInitialize)(this._SavePopupMenu)).BeginInit();
         ((ISupportInitialize)(this._ExportPopupMenu)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemProgressBar2)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit2)).BeginInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit3)).BeginInit();
         this.CurvesPanel.SuspendLayout();
         this.controlContainer6.SuspendLayout();
         ((ISupportInitialize)(this._DockManager)).BeginInit();
         this.panelContainer4.SuspendLayout();
         this.panelContainer3.SuspendLayout();
         this.PresetsPanel.SuspendLayout();
         this.controlContainer1.SuspendLayout();
         this.HistoryPanel.SuspendLayout();
         this.controlContainer2.SuspendLayout();
         this.MasksPanel.SuspendLayout();
         this.controlContainer5.SuspendLayout();
         this.VignettePanel.SuspendLayout();
         this.controlContainer7.SuspendLayout();
         this.panelContainer1.SuspendLayout();
         this.NavigatorPanel.SuspendLayout();
         this.dockPanel3_Container.SuspendLayout();
         this.HistogramPanel.SuspendLayout();
         this.dockPanel2_Container.SuspendLayout();
         this.LightPanel.SuspendLayout();
         this.controlContainer3.SuspendLayout();
         this.xtraScrollableControl1.SuspendLayout();
         this.ColorPanel.SuspendLayout();
         this.controlContainer4.SuspendLayout();
         this.xtraScrollableControl2.SuspendLayout();
         ((ISupportInitialize)(this._LanguageDataBind)).BeginInit();
         this.SuspendLayout();
         // 
         // defaultLookAndFeel1
         // 
         this.defaultLookAndFeel1.LookAndFeel.SkinName = "Black";
         // 
         // _BarManager
         // 
         this._BarManager.AllowCustomization = false;
         this._BarManager.AllowMoveBarOnToolbar = false;
         this._BarManager.AllowQuickCustomization = false;
         this._BarManager.AllowShowToolbarsPopup = false;
         this._BarManager.Bars.AddRange(new Bar[] { this.bar3, this._ToolBar });
         this._BarManager.DockControls.Add(this.barDockControlTop);
         this._BarManager.DockControls.Add(this.barDockControlBottom);
         this._BarManager.DockControls.Add(this.barDockControlLeft);
         this._BarManager.DockControls.Add(this.barDockControlRight);
         this._BarManager.Form = this;
         this._BarManager.Items.AddRange(new BarItem[] {
            this._Zoom,
            this._FileNameStatus,
            this.barStaticItem2,
            this._ZoomText,
            this.barStaticItem3,
            this._SendEmailItem,
            this._BatchProgress,
            this._OpenImageItem,
            this._SaveImageItem,
            this._BatchProcessItem,
            this.barButtonItem2,
            this.barButtonItem3,
            this._RotateRightItem,
            this._RotateLeftItem,
            this._MonitorProfileItem,
            this._SaveAsItem,
            this._SeriesStartItem,
            this._SeriesStopItem,
            this._SeriesProgressItem,
            this._SeriesNextItem,
            this._ResetDocksItem,
            this._ItemJezyk,
            this._RawColorSpaceItem,
            this._sRGBItem,
            this._AdobeRGBItem,
            this._ProPhotoItem,
            this._AboutItem,
            this.barStaticItem1,
            this._FlipHorizontalItem,
            this._FlipVerticalItem,
            this.barCheckItem2,
            this.barButtonItem1,
            this._ExportImageItem,
            this._ExternalEditorItem});
         this._BarManager.MainMenu = this._ToolBar;
         this._BarManager.MaxItemId = 55;
         this._BarManager.RepositoryItems.AddRange(new RepositoryItem[] {
            this.repositoryItemZoomTrackBar1,
            this.repositoryItemHyperLinkEdit1,
            this.repositoryItemHyperLinkEdit2,
            this.repositoryItemHyperLinkEdit3,
            this.repositoryItemProgressBar1,
            this.repositoryItemProgressBar2});
         this._BarManager.StatusBar = this.bar3;
         // 
         // bar3
         // 
         this.bar3.BarName = "Status bar";
         this.bar3.CanDockStyle = BarCanDockStyle.Bottom;
         this.bar3.DockCol = 0;
         this.bar3.DockRow = 0;
         this.bar3.DockStyle = BarDockStyle.Bottom;
         this.bar3.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this.barStaticItem2),
            new LinkPersistInfo(this._BatchProgress, true),
            new LinkPersistInfo(BarLinkUserDefines.Width, this._Zoom, "", true, true, true, 196),
            new LinkPersistInfo(this._ZoomText),
            new LinkPersistInfo(this.barStaticItem3),
            new LinkPersistInfo(this._SendEmailItem)});
         this.bar3.OptionsBar.AllowQuickCustomization = false;
         this.bar3.OptionsBar.DisableClose = true;
         this.bar3.OptionsBar.DisableCustomization = true;
         this.bar3.OptionsBar.DrawDragBorder = false;
         this.bar3.OptionsBar.UseWholeRow = true;
         this.bar3.Text = "Status bar";
         // 
         // barStaticItem2
         // 
         this.barStaticItem2.Border = BorderStyles.Default;
         this.barStaticItem2.Id = 5;
         this.barStaticItem2.Name = "barStaticItem2";
         this.barStaticItem2.TextAlignment = StringAlignment.Near;
         // 
         // _BatchProgress
         // 
         this._BatchProgress.Alignment = BarItemLinkAlignment.Right;
         this._BatchProgress.CanOpenEdit = false;
         this._BatchProgress.Caption = "Batch";
         this._BatchProgress.Edit = this.repositoryItemProgressBar1;
         this._BatchProgress.Id = 16;
         this._BatchProgress.Name = "_BatchProgress";
         this._BatchProgress.PaintStyle = BarItemPaintStyle.Caption;
         this._BatchProgress.Visibility = BarItemVisibility.Never;
         this._BatchProgress.Width = 160;
         this._BatchProgress.ItemClick += new ItemClickEventHandler(this._BatchProgress_ItemClick);
         // 
         // repositoryItemProgressBar1
         // 
         this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
         this.repositoryItemProgressBar1.ReadOnly = true;
         this.repositoryItemProgressBar1.ShowTitle = true;
         // 
         // _Zoom
         // 
         this._Zoom.Alignment = BarItemLinkAlignment.Right;
         this._Zoom.Caption = "Zoom";
         this._Zoom.Edit = this.repositoryItemZoomTrackBar1;
         this._Zoom.EditValue = "100";
         this._Zoom.Id = 0;
         this._Zoom.Name = "_Zoom";
         // 
         // repositoryItemZoomTrackBar1
         // 
         this.repositoryItemZoomTrackBar1.AllowFocused = false;
         this.repositoryItemZoomTrackBar1.BorderStyle = BorderStyles.Default;
         this.repositoryItemZoomTrackBar1.Maximum = 200;
         this.repositoryItemZoomTrackBar1.Name = "repositoryItemZoomTrackBar1";
         this.repositoryItemZoomTrackBar1.ScrollThumbStyle = ScrollThumbStyle.ArrowDownRight;
         // 
         // _ZoomText
         // 
         this._ZoomText.AutoSize = BarStaticItemSize.None;
         this._ZoomText.Caption = "100%";
         this._ZoomText.Id = 6;
         this._ZoomText.Name = "_ZoomText";
         this._ZoomText.TextAlignment = StringAlignment.Near;
         this._ZoomText.Width = 30;
         // 
         // barStaticItem3
         // 
         this.barStaticItem3.AutoSize = BarStaticItemSize.None;
         this.barStaticItem3.Border = BorderStyles.Default;
         this.barStaticItem3.Caption = "Copyright © 2012 Jan Kowalczyk";
         this.barStaticItem3.Id = 7;
         this.barStaticItem3.Name = "barStaticItem3";
         this.barStaticItem3.TextAlignment = StringAlignment.Far;
         this.barStaticItem3.Width = 182;
         // 
         // _SendEmailItem
         // 
         this._SendEmailItem.Glyph = Resources.Mail_16;
         this._SendEmailItem.Id = 14;
         this._SendEmailItem.Name = "_SendEmailItem";
         sendEmailTitle.Text = "Send email";
         sendEmailSuperTip.Items.Add(sendEmailTitle);
         sendEmailSuperTip.OwnerAllowHtmlText = false;
         this._SendEmailItem.SuperTip = sendEmailSuperTip;
         this._SendEmailItem.ItemClick += new ItemClickEventHandler(this._SendEmailItem_ItemClick);
         // 
         // _ToolBar
         // 
         this._ToolBar.BarName = "Tool bar";
         this._ToolBar.DockCol = 0;
         this._ToolBar.DockRow = 0;
         this._ToolBar.DockStyle = BarDockStyle.Top;
         this._ToolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this._OpenImageItem),
            new LinkPersistInfo(this._SaveImageItem),
            new LinkPersistInfo(this._ExportImageItem, true),
            new LinkPersistInfo(this._SeriesStartItem, true),
            new LinkPersistInfo(this._SeriesNextItem),
            new LinkPersistInfo(this._SeriesProgressItem),
            new LinkPersistInfo(this._SeriesStopItem),
            new LinkPersistInfo(this._BatchProcessItem, true),
            new LinkPersistInfo(this._RawColorSpaceItem, true),
            new LinkPersistInfo(this._MonitorProfileItem),
            new LinkPersistInfo(this._RotateRightItem),
            new LinkPersistInfo(this._RotateLeftItem),
            new LinkPersistInfo(this._FlipHorizontalItem),
            new LinkPersistInfo(this._FlipVerticalItem),
            new LinkPersistInfo(this.barButtonItem1),
            new LinkPersistInfo(this.barCheckItem2),
            new LinkPersistInfo(this.barStaticItem1),
            new LinkPersistInfo(this._ResetDocksItem),
            new LinkPersistInfo(this._ItemJezyk),
            new LinkPersistInfo(this._AboutItem, true)});
         this._ToolBar.OptionsBar.AllowQuickCustomization = false;
         this._ToolBar.OptionsBar.DisableClose = true;
         this._ToolBar.OptionsBar.DisableCustomization = true;
         this._ToolBar.OptionsBar.DrawDragBorder = false;
         this._ToolBar.OptionsBar.UseWholeRow = true;
         this._ToolBar.Text = "Tool bar";
         // 
         // _OpenImageItem
         // 
         this._OpenImageItem.Glyph = Resources.Open_22;
         this._OpenImageItem.Id = 17;
         this._OpenImageItem.ItemShortcut = new BarShortcut(Keys.Control | Keys.O);
         this._OpenImageItem.Name = "_OpenImageItem";
         openImageTitle.Text = "Open image";
         openImageContents.LeftIndent = 6;
         openImageContents.Text = "You can drag and drop images from Windows Explorer into the application.";
         openImageSuperTip.Items.Add(openImageTitle);
         openImageSuperTip.Items.Add(openImageContents);
         openImageSuperTip.OwnerAllowHtmlText = false;
         this._OpenImageItem.SuperTip = openImageSuperTip;
         this._OpenImageItem.ItemClick += new ItemClickEventHandler(this._OpenImageItem_ItemClick);
         // 
         // _SaveImageItem
         // 
         this._SaveImageItem.ButtonStyle = BarButtonStyle.DropDown;
         this._SaveImageItem.DropDownControl = this._SavePopupMenu;
         this._SaveImageItem.Glyph = Resources.Save_22;
         this._SaveImageItem.Id = 18;
         this._SaveImageItem.ItemShortcut = new BarShortcut(Keys.Control | Keys.S);
         this._SaveImageItem.Name = "_SaveImageItem";
         saveImageTitle.Text = "Save image";
         saveImageSuperTip.Items.Add(saveImageTitle);
         saveImageSuperTip.OwnerAllowHtmlText = false;
         this._SaveImageItem.SuperTip = saveImageSuperTip;
         this._SaveImageItem.ItemClick += new ItemClickEventHandler(this._SaveImageItem_ItemClick);
         // 
         // _SavePopupMenu
         // 
         this._SavePopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this._SaveAsItem)});
         this._SavePopupMenu.Manager = this._BarManager;
         this._SavePopupMenu.Name = "_SavePopupMenu";
         // 
         // _SaveAsItem
         // 
         this._SaveAsItem.Caption = "Save As...";
         this._SaveAsItem.Glyph = Resources.Save_16;
         this._SaveAsItem.Id = 27;
         this._SaveAsItem.ItemShortcut = new BarShortcut(Keys.Control | Keys.Shift | Keys.S);
         this._SaveAsItem.Name = "_SaveAsItem";
         this._SaveAsItem.ItemClick += new ItemClickEventHandler(this._SaveAsItem_ItemClick);
         // 
         // _ExportImageItem
         // 
         this._ExportImageItem.ButtonStyle = BarButtonStyle.DropDown;
         this._ExportImageItem.DropDownControl = this._ExportPopupMenu;
         this._ExportImageItem.Glyph = Resources.Export_22;
         this._ExportImageItem.Id = 53;
         this._ExportImageItem.ItemShortcut = new BarShortcut(Keys.Control | Keys.E);
         this._ExportImageItem.Name = "_ExportImageItem";
         exportImageTitle.Text = "Edit in external editor";
         exportImageSuperTip.Items.Add(exportImageTitle);
         exportImageSuperTip.OwnerAllowHtmlText = false;
         this._ExportImageItem.SuperTip = exportImageSuperTip;
         this._ExportImageItem.ItemClick += new ItemClickEventHandler(this._ExportImageItem_ItemClick);
         // 
         // _ExportPopupMenu
         // 
         this._ExportPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this._ExternalEditorItem)});
         this._ExportPopupMenu.Manager = this._BarManager;
         this._ExportPopupMenu.Name = "_ExportPopupMenu";
         // 
         // _ExternalEditorItem
         // 
         this._ExternalEditorItem.Caption = "External editor patch...";
         this._ExternalEditorItem.Id = 54;
         this._ExternalEditorItem.ItemShortcut = new BarShortcut(Keys.Control | Keys.Shift | Keys.E);
         this._ExternalEditorItem.Name = "_ExternalEditorItem";
         this._ExternalEditorItem.ItemClick += new ItemClickEventHandler(this._ExternalEditorItem_ItemClick);
         // 
         // _SeriesStartItem
         // 
         this._SeriesStartItem.Glyph = Resources.Start_22;
         this._SeriesStartItem.Id = 28;
         this._SeriesStartItem.ItemShortcut = new BarShortcut(Keys.Shift | Keys.F1);
         this._SeriesStartItem.Name = "_SeriesStartItem";
         seriesStartTitle.Text = "Start series process";
         seriesStartSuperTip.Items.Add(seriesStartTitle);
         seriesStartSuperTip.OwnerAllowHtmlText = false;
         this._SeriesStartItem.SuperTip = seriesStartSuperTip;
         this._SeriesStartItem.ItemClick += new ItemClickEventHandler(this._SeriesStartItem_ItemClick);
         // 
         // _SeriesNextItem
         // 
         this._SeriesNextItem.Enabled = false;
         this._SeriesNextItem.Glyph = Resources.Next_22;
         this._SeriesNextItem.Id = 31;
         this._SeriesNextItem.Name = "_SeriesNextItem";
         seriesNextTitle.Text = "Next image";
         seriesNextContents.LeftIndent = 6;
         seriesNextContents.Text = "Save the current image and load the next.";
         seriesNextSuperTip.Items.Add(seriesNextTitle);
         seriesNextSuperTip.Items.Add(seriesNextContents);
         seriesNextSuperTip.OwnerAllowHtmlText = false;
         this._SeriesNextItem.SuperTip = seriesNextSuperTip;
         this._SeriesNextItem.ItemClick += new ItemClickEventHandler(this._SeriesNextItem_ItemClick);
         // 
         // _SeriesProgressItem
         // 
         this._SeriesProgressItem.CanOpenEdit = false;
         this._SeriesProgressItem.Edit = this.repositoryItemProgressBar2;
         this._SeriesProgressItem.EditHeight = 18;
         this._SeriesProgressItem.Enabled = false;
         this._SeriesProgressItem.Id = 30;
         this._SeriesProgressItem.Name = "_SeriesProgressItem";
         this._SeriesProgressItem.Width = 150;
         // 
         // repositoryItemProgressBar2
         // 
         this.repositoryItemProgressBar2.AllowFocused = false;
         this.repositoryItemProgressBar2.Name = "repositoryItemProgressBar2";
         this.repositoryItemProgressBar2.ReadOnly = true;
         this.repositoryItemProgressBar2.ShowTitle = true;
         this.repositoryItemProgressBar2.Step = 1;
         // 
         // _SeriesStopItem
         // 
         this._SeriesStopItem.Enabled = false;
         this._SeriesStopItem.Glyph = Resources.Stop_22;
         this._SeriesStopItem.Id = 29;
         this._SeriesStopItem.Name = "_SeriesStopItem";
         seriesStopTitle.Text = "Stop series process";
         seriesStopSuperTip.Items.Add(seriesStopTitle);
         seriesStopSuperTip.OwnerAllowHtmlText = false;
         this._SeriesStopItem.SuperTip = seriesStopSuperTip;
         this._SeriesStopItem.ItemClick += new ItemClickEventHandler(this._SeriesStopItem_ItemClick);
         // 
         // _BatchProcessItem
         // 
         this._BatchProcessItem.Alignment = BarItemLinkAlignment.Left;
         this._BatchProcessItem.Glyph = Resources.Batch_22;
         this._BatchProcessItem.Id = 19;
         this._BatchProcessItem.Name = "_BatchProcessItem";
         batchProcessTitle.Text = "Batch process";
         batchProcessSuperTip.Items.Add(batchProcessTitle);
         batchProcessSuperTip.OwnerAllowHtmlText = false;
         this._BatchProcessItem.SuperTip = batchProcessSuperTip;
         this._BatchProcessItem.ItemClick += new ItemClickEventHandler(this._BatchProcessItem_ItemClick);
         // 
         // _RawColorSpaceItem
         // 
         this._RawColorSpaceItem.Glyph = Resources.ICC_22;
         this._RawColorSpaceItem.Id = 36;
         this._RawColorSpaceItem.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(this._sRGBItem),
            new LinkPersistInfo(this._AdobeRGBItem),
            new LinkPersistInfo(this._ProPhotoItem)});
         this._RawColorSpaceItem.MenuCaption = "Color space for RAW";
         this._RawColorSpaceItem.Name = "_RawColorSpaceItem";
         this._RawColorSpaceItem.PaintStyle = BarItemPaintStyle.CaptionInMenu;
         this._RawColorSpaceItem.ShowMenuCaption = true;
         rawColorSpaceTitle.Text = "Color space for RAW";
         rawColorSpaceSuperTip.Items.Add(rawColorSpaceTitle);
         rawColorSpaceSuperTip.OwnerAllowHtmlText = false;
         this._RawColorSpaceItem.SuperTip = rawColorSpaceSuperTip;
         // 
         // _sRGBItem
         // 
         this._sRGBItem.Caption = "sRGB";
         this._sRGBItem.GroupIndex = 1;
         this._sRGBItem.Id = 40;
         this._sRGBItem.Name = "_sRGBItem";
         this._sRGBItem.CheckedChanged += new ItemClickEventHandler(this._sRGBItem_CheckedChanged);
         // 
         // _AdobeRGBItem
         // 
         this._AdobeRGBItem.Caption = "Adobe RGB";
         this._AdobeRGBItem.Checked = true;
         this._AdobeRGBItem.GroupIndex = 1;
         this._AdobeRGBItem.Id = 41;
         this._AdobeRGBItem.Name = "_AdobeRGBItem";
         this._AdobeRGBItem.CheckedChanged += new ItemClickEventHandler(this._AdobeRGBItem_CheckedChanged);
         // 
         // _ProPhotoItem
         // 
         this._ProPhotoItem.Caption = "ProPhoto RGB";
         this._ProPhotoItem.GroupIndex = 1;
         this._ProPhotoItem.Id = 42;
         this._ProPhotoItem.Name = "_ProPhotoItem";
         this._ProPhotoItem.CheckedChanged += new ItemClickEventHandler(this._ProPhotoItem_CheckedChanged);
         // 
         // _MonitorProfileItem
         // 
         this._MonitorProfileItem.Glyph = Resources.MonitorOff_22;
         this._MonitorProfileItem.Id = 26;
         this._MonitorProfileItem.Name = "_MonitorProfileItem";
         monitorProfileTitle.Text = "Monitor color profile: Off";
         monitorProfileSuperTip.Items.Add(monitorProfileTitle);
         monitorProfileSuperTip.OwnerAllowHtmlText = false;
         this._MonitorProfileItem.SuperTip = monitorProfileSuperTip;
         this._MonitorProfileItem.ItemClick += new ItemClickEventHandler(this._MonitorProfileItem_ItemClick);
         // 
         // _RotateRightItem
         // 
         this._RotateRightItem.Alignment = BarItemLinkAlignment.Right;
         this._RotateRightItem.Glyph = Resources.RotateRight_22;
         this._RotateRightItem.Id = 22;
         this._RotateRightItem.Name = "_RotateRightItem";
         rotateRightTitle.Text = "Rotate to the right";
         rotateRightSuperTip.Items.Add(rotateRightTitle);
         rotateRightSuperTip.OwnerAllowHtmlText = false;
         this._RotateRightItem.SuperTip = rotateRightSuperTip;
         this._RotateRightItem.ItemClick += new ItemClickEventHandler(this._RotateRightItem_ItemClick);
         // 
         // _RotateLeftItem
         // 
         this._RotateLeftItem.Alignment = BarItemLinkAlignment.Right;
         this._RotateLeftItem.Glyph = Resources.RotateLeft_22;
         this._RotateLeftItem.Id = 23;
         this._RotateLeftItem.Name = "_RotateLeftItem";
         rotateLeftTitle.Text = "Rotate to the left";
         rotateLeftSuperTip.Items.Add(rotateLeftTitle);
         rotateLeftSuperTip.OwnerAllowHtmlText = false;
         this._RotateLeftItem.SuperTip = rotateLeftSuperTip;
         this._RotateLeftItem.ItemClick += new ItemClickEventHandler(this._RotateLeftItem_ItemClick);
         // 
         // _FlipHorizontalItem
         // 
         this._FlipHorizontalItem.Alignment = BarItemLinkAlignment.Right;
         this._FlipHorizontalItem.Glyph = Resources.FlipH_22;
         this._FlipHorizontalItem.Id = 46;
         this._FlipHorizontalItem.Name = "_FlipHorizontalItem";
         flipHorizontalTitle.Text = "Flip horizontal";
         flipHorizontalSuperTip.Items.Add(flipHorizontalTitle);
         flipHorizontalSuperTip.OwnerAllowHtmlText = false;
         this._FlipHorizontalItem.SuperTip = flipHorizontalSuperTip;
         this._FlipHorizontalItem.ItemClick += new ItemClickEventHandler(this._FlipHorizontalItem_ItemClick);
         // 
         // _FlipVerticalItem
         // 
         this._FlipVerticalItem.Alignment = BarItemLinkAlignment.Right;
         this._FlipVerticalItem.Glyph = Resources.FlipV_22;
         this._FlipVerticalItem.Id = 47;
         this._FlipVerticalItem.Name = "_FlipVerticalItem";
         flipVerticalTitle.Text = "Flip vertical";
         flipVerticalSuperTip.Items.Add(flipVerticalTitle);
         flipVerticalSuperTip.OwnerAllowHtmlText = false;
         this._FlipVerticalItem.SuperTip = flipVerticalSuperTip;
         this._FlipVerticalItem.ItemClick += new ItemClickEventHandler(this._FlipVerticalItem_ItemClick);
         // 
         // barButtonItem1
         // 
         this.barButtonItem1.Alignment = BarItemLinkAlignment.Right;
         this.barButtonItem1.Glyph = Resources.Straighten_22;
         this.barButtonItem1.Id = 50;
         this.barButtonItem1.Name = "barButtonItem1";
         this.barButtonItem1.Visibility = BarItemVisibility.Never;
         // 
         // barCheckItem2
         // 
         this.barCheckItem2.Alignment = BarItemLinkAlignment.Right;
         this.barCheckItem2.Glyph = Resources.Crop_22;
         this.barCheckItem2.Id = 49;
         this.barCheckItem2.Name = "barCheckItem2";
         this.barCheckItem2.Visibility = BarItemVisibility.Never;
         // 
         // barStaticItem1
         // 
         this.barStaticItem1.AutoSize = BarStaticItemSize.None;
         this.barStaticItem1.Border = BorderStyles.Default;
         this.barStaticItem1.Id = 44;
         this.barStaticItem1.Name = "barStaticItem1";
         this.barStaticItem1.TextAlignment = StringAlignment.Near;
         this.barStaticItem1.Width = 74;
         // 
         // _ResetDocksItem
         // 
         this._ResetDocksItem.Alignment = BarItemLinkAlignment.Right;
         this._ResetDocksItem.Glyph = Resources.DockPanels_22;
         this._ResetDocksItem.Id = 32;
         this._ResetDocksItem.Name = "_ResetDocksItem";
         resetDocksTitle.Text = "Reset dock panels";
         resetDocksSuperTip.Items.Add(resetDocksTitle);
         resetDocksSuperTip.OwnerAllowHtmlText = false;
         this._ResetDocksItem.SuperTip = resetDocksSuperTip;
         this._ResetDocksItem.ItemClick += new ItemClickEventHandler(this._ResetDocksItem_ItemClick);
         // 
         // _ItemJezyk
         // 
         this._ItemJezyk.Alignment = BarItemLinkAlignment.Right;
         this._ItemJezyk.Glyph = Resources.Language_22;
         this._ItemJezyk.Id = 34;
         this._ItemJezyk.Name = "_ItemJezyk";
         this._ItemJezyk.PaintStyle = BarItemPaintStyle.CaptionInMenu;
         languageTitle.Text = "Language";
         languageSuperTip.Items.Add(languageTitle);
         languageSuperTip.OwnerAllowHtmlText = false;
         this._ItemJezyk.SuperTip = languageSuperTip;
         this._ItemJezyk.Popup += new EventHandler(this._ItemJezyk_Popup);
         // 
         // _AboutItem
         // 
         this._AboutItem.Glyph = Resources.Info_22;
         this._AboutItem.Id = 43;
         this._AboutItem.Name = "_AboutItem";
         this._AboutItem.ItemClick += new ItemClickEventHandler(this._AboutItem_ItemClick);
         // 
         // _FileNameStatus
         // 
         this._FileNameStatus.AutoSize = BarStaticItemSize.Spring;
         this._FileNameStatus.Border = BorderStyles.Default;
         this._FileNameStatus.Id = 2;
         this._FileNameStatus.Name = "_FileNameStatus";
         this._FileNameStatus.TextAlignment = StringAlignment.Near;
         this._FileNameStatus.Width = 32;
         // 
         // barButtonItem2
         // 
         this.barButtonItem2.Caption = "New preset";
         this.barButtonItem2.Glyph = Resources.New_16;
         this.barButtonItem2.Id = 20;
         this.barButtonItem2.Name = "barButtonItem2";
         // 
         // barButtonItem3
         // 
         this.barButtonItem3.Caption = "Delete preset";
         this.barButtonItem3.Glyph = Resources.Delete_16;
         this.barButtonItem3.Id = 21;
         this.barButtonItem3.Name = "barButtonItem3";
         // 
         // repositoryItemHyperLinkEdit1
         // 
         this.repositoryItemHyperLinkEdit1.AutoHeight = false;
         this.repositoryItemHyperLinkEdit1.Name = "repositoryItemHyperLinkEdit1";
         // 
         // repositoryItemHyperLinkEdit2
         // 
         this.repositoryItemHyperLinkEdit2.Appearance.BackColor = Color.Transparent;
         this.repositoryItemHyperLinkEdit2.Appearance.Options.UseBackColor = true;
         this.repositoryItemHyperLinkEdit2.AutoHeight = false;
         this.repositoryItemHyperLinkEdit2.BorderStyle = BorderStyles.Default;
         this.repositoryItemHyperLinkEdit2.ButtonsStyle = BorderStyles.Default;
         this.repositoryItemHyperLinkEdit2.Name = "repositoryItemHyperLinkEdit2";
         // 
         // repositoryItemHyperLinkEdit3
         // 
         this.repositoryItemHyperLinkEdit3.AllowFocused = false;
         this.repositoryItemHyperLinkEdit3.Appearance.BackColor = Color.Transparent;
         this.repositoryItemHyperLinkEdit3.Appearance.Options.UseBackColor = true;
         this.repositoryItemHyperLinkEdit3.AppearanceReadOnly.BackColor = Color.Transparent;
         this.repositoryItemHyperLinkEdit3.AppearanceReadOnly.Options.UseBackColor = true;
         this.repositoryItemHyperLinkEdit3.AutoHeight = false;
         this.repositoryItemHyperLinkEdit3.BorderStyle = BorderStyles.Default;
         this.repositoryItemHyperLinkEdit3.Name = "repositoryItemHyperLinkEdit3";
         this.repositoryItemHyperLinkEdit3.ReadOnly = true;
         this.repositoryItemHyperLinkEdit3.SingleClick = true;
         // 
         // CurvesPanel
         // 
         this.CurvesPanel.AllowDockBottom = false;
         this.CurvesPanel.AllowDockLeft = true;
         this.CurvesPanel.AllowDockRight = true;
         this.CurvesPanel.AllowDockTop = false;
         this.CurvesPanel.AllowFill = true;
         this.CurvesPanel.Controls.Add(this.controlContainer6);
         this.CurvesPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Float;
         this.CurvesPanel.FloatLocation = new Point(1571, 204);
         this.CurvesPanel.FloatSize = new Size(200, 225);
         this.CurvesPanel.ID = new Guid("08c55106-d5de-40c7-8ba1-55ae3975968b");
         this.CurvesPanel.Location = new Point(0, 0);
         this.CurvesPanel.MaxSize = new Size(200, 225);
         this.CurvesPanel.Name = "CurvesPanel";
         this.CurvesPanel.Options.ShowCloseButton = false;
         this.CurvesPanel.Options.ShowMaximizeButton = false;
         this.CurvesPanel.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.CurvesPanel.SavedIndex = 0;
         this.CurvesPanel.SavedTabbed = true;
         this.CurvesPanel.Size = new Size(200, 225);
         this.CurvesPanel.Text = "Curves";
         // 
         // controlContainer6
         // 
         this.controlContainer6.Controls.Add(this.curves1);
         this.controlContainer6.Location = new Point(2, 28);
         this.controlContainer6.Name = "controlContainer6";
         this.controlContainer6.Size = new Size(196, 195);
         this.controlContainer6.TabIndex = 0;
         // 
         // curves1
         // 
         this.curves1.Appearance.BackColor = Color.Black;
         this.curves1.Appearance.Options.UseBackColor = true;
         this.curves1.CausesValidation = false;
         this.curves1.ChartEnabled = true;
         this.curves1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.curves1.Location = new Point(0, 0);
         this.curves1.MaximumSize = new Size(256, 200);
         this.curves1.Name = "curves1";
         this.curves1.Size = new Size(196, 195);
         this.curves1.TabIndex = 0;
         // 
         // _DockManager
         // 
         this._DockManager.DockingOptions.HideImmediatelyOnAutoHide = true;
         this._DockManager.DockingOptions.ShowCloseButton = false;
         this._DockManager.DockingOptions.ShowMaximizeButton = false;
         this._DockManager.Form = this;
         this._DockManager.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.panelContainer4,
            this.CurvesPanel,
            this.VignettePanel,
            this.panelContainer1});
         this._DockManager.TopZIndexControls.AddRange(new String[] {
            "DevExpress.XtraBars.BarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
         this._DockManager.ValidateFloatFormChildrenOnDeactivate = false;
         // 
         // panelContainer4
         // 
         this.panelContainer4.Controls.Add(this.panelContainer3);
         this.panelContainer4.Controls.Add(this.MasksPanel);
         this.panelContainer4.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
         this.panelContainer4.FloatSize = new Size(200, 944);
         this.panelContainer4.ID = new Guid("3872cfb8-561d-4b8b-9e18-1b06ee1a945f");
         this.panelContainer4.Location = new Point(0, 32);
         this.panelContainer4.Name = "panelContainer4";
         this.panelContainer4.Options.ShowMaximizeButton = false;
         this.panelContainer4.Size = new Size(200, 944);
         this.panelContainer4.Text = "BRIVAVIK-HDR";
         // 
         // panelContainer3
         // 
         this.panelContainer3.ActiveChild = this.PresetsPanel;
         this.panelContainer3.Controls.Add(this.PresetsPanel);
         this.panelContainer3.Controls.Add(this.HistoryPanel);
         this.panelContainer3.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
         this.panelContainer3.FloatSize = new Size(200, 386);
         this.panelContainer3.ID = new Guid("6f6b1a9e-3c83-47b7-8264-1cd7b86db2db");
         this.panelContainer3.Location = new Point(0, 0);
         this.panelContainer3.Name = "panelContainer3";
         this.panelContainer3.Options.ShowMaximizeButton = false;
         this.panelContainer3.Size = new Size(200, 386);
         this.panelContainer3.Tabbed = true;
         this.panelContainer3.Text = "BRIVAVIK-HDR";
         // 
         // PresetsPanel
         // 
         this.PresetsPanel.AllowDockBottom = false;
         this.PresetsPanel.AllowDockLeft = true;
         this.PresetsPanel.AllowDockRight = true;
         this.PresetsPanel.AllowDockTop = false;
         this.PresetsPanel.AllowFill = true;
         this.PresetsPanel.Controls.Add(this.controlContainer1);
         this.PresetsPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.PresetsPanel.FloatSize = new Size(200, 723);
         this.PresetsPanel.FloatVertical = true;
         this.PresetsPanel.ID = new Guid("d85565e0-d558-4dbf-994d-36fa33b390da");
         this.PresetsPanel.Location = new Point(3, 29);
         this.PresetsPanel.MaxSize = new Size(200, -1);
         this.PresetsPanel.Name = "PresetsPanel";
         this.PresetsPanel.Size = new Size(194, 333);
         this.PresetsPanel.Text = "Presets";
         // 
         // controlContainer1
         // 
         this.controlContainer1.Controls.Add(this._PresetsPanel);
         this.controlContainer1.Location = new Point(0, 0);
         this.controlContainer1.Name = "controlContainer1";
         this.controlContainer1.Size = new Size(194, 333);
         this.controlContainer1.TabIndex = 0;
         // 
         // _PresetsPanel
         // 
         this._PresetsPanel.Appearance.BackColor = Color.Black;
         this._PresetsPanel.Appearance.Options.UseBackColor = true;
         this._PresetsPanel.CausesValidation = false;
         this._PresetsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this._PresetsPanel.Location = new Point(0, 0);
         this._PresetsPanel.Name = "_PresetsPanel";
         this._PresetsPanel.Size = new Size(194, 333);
         this._PresetsPanel.TabIndex = 0;
         // 
         // HistoryPanel
         // 
         this.HistoryPanel.AllowDockBottom = false;
         this.HistoryPanel.AllowDockLeft = true;
         this.HistoryPanel.AllowDockRight = true;
         this.HistoryPanel.AllowDockTop = false;
         this.HistoryPanel.AllowFill = true;
         this.HistoryPanel.Controls.Add(this.controlContainer2);
         this.HistoryPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.HistoryPanel.FloatSize = new Size(200, 904);
         this.HistoryPanel.FloatVertical = true;
         this.HistoryPanel.ID = new Guid("e1d23a23-1f49-4464-987e-13eb93f6d02a");
         this.HistoryPanel.Location = new Point(3, 29);
         this.HistoryPanel.MaxSize = new Size(200, -1);
         this.HistoryPanel.Name = "HistoryPanel";
         this.HistoryPanel.Options.ShowCloseButton = false;
         this.HistoryPanel.Size = new Size(194, 333);
         this.HistoryPanel.Text = "History";
         // 
         // controlContainer2
         // 
         this.controlContainer2.Controls.Add(this.history1);
         this.controlContainer2.Location = new Point(0, 0);
         this.controlContainer2.Name = "controlContainer2";
         this.controlContainer2.Size = new Size(194, 333);
         this.controlContainer2.TabIndex = 0;
         // 
         // history1
         // 
         this.history1.CausesValidation = false;
         this.history1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.history1.Location = new Point(0, 0);
         this.history1.Name = "history1";
         this.history1.Size = new Size(194, 333);
         this.history1.TabIndex = 0;
         // 
         // MasksPanel
         // 
         this.MasksPanel.AllowDockBottom = false;
         this.MasksPanel.AllowDockLeft = true;
         this.MasksPanel.AllowDockRight = true;
         this.MasksPanel.AllowDockTop = false;
         this.MasksPanel.AllowFill = true;
         this.MasksPanel.Controls.Add(this.controlContainer5);
         this.MasksPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
         this.MasksPanel.FloatSize = new Size(200, 558);
         this.MasksPanel.FloatVertical = true;
         this.MasksPanel.ID = new Guid("932fe34b-f3b6-452b-86b2-22e02fa848cb");
         this.MasksPanel.Location = new Point(0, 386);
         this.MasksPanel.MaxSize = new Size(200, -1);
         this.MasksPanel.Name = "MasksPanel";
         this.MasksPanel.Options.ShowCloseButton = false;
         this.MasksPanel.Options.ShowMaximizeButton = false;
         this.MasksPanel.Size = new Size(200, 558);
         this.MasksPanel.Text = "Masks";
         // 
         // controlContainer5
         // 
         this.controlContainer5.Controls.Add(this._MasksPanel);
         this.controlContainer5.Location = new Point(3, 29);
         this.controlContainer5.Name = "controlContainer5";
         this.controlContainer5.Size = new Size(194, 526);
         this.controlContainer5.TabIndex = 0;
         // 
         // _MasksPanel
         // 
         this._MasksPanel.Appearance.BackColor = Color.Black;
         this._MasksPanel.Appearance.Options.UseBackColor = true;
         this._MasksPanel.CausesValidation = false;
         this._MasksPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this._MasksPanel.Location = new Point(0, 0);
         this._MasksPanel.Name = "_MasksPanel";
         this._MasksPanel.Size = new Size(194, 526);
         this._MasksPanel.TabIndex = 0;
         // 
         // VignettePanel
         // 
         this.VignettePanel.AllowDockBottom = false;
         this.VignettePanel.AllowDockLeft = true;
         this.VignettePanel.AllowDockRight = true;
         this.VignettePanel.AllowDockTop = false;
         this.VignettePanel.AllowFill = true;
         this.VignettePanel.Controls.Add(this.controlContainer7);
         this.VignettePanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Float;
         this.VignettePanel.FloatLocation = new Point(1571, 451);
         this.VignettePanel.FloatSize = new Size(200, 75);
         this.VignettePanel.FloatVertical = true;
         this.VignettePanel.ID = new Guid("3e5232e6-3893-4242-97be-df0986ab2219");
         this.VignettePanel.Location = new Point(0, 0);
         this.VignettePanel.MaxSize = new Size(200, 75);
         this.VignettePanel.Name = "VignettePanel";
         this.VignettePanel.Options.ShowMaximizeButton = false;
         this.VignettePanel.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.VignettePanel.SavedIndex = 1;
         this.VignettePanel.SavedParent = this.CurvesPanel;
         this.VignettePanel.Size = new Size(200, 75);
         this.VignettePanel.Text = "Vignette";
         // 
         // controlContainer7
         // 
         this.controlContainer7.Controls.Add(this.vignettePanel1);
         this.controlContainer7.Location = new Point(2, 28);
         this.controlContainer7.Name = "controlContainer7";
         this.controlContainer7.Size = new Size(196, 45);
         this.controlContainer7.TabIndex = 0;
         // 
         // vignettePanel1
         // 
         this.vignettePanel1.CausesValidation = false;
         this.vignettePanel1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.vignettePanel1.Location = new Point(0, 0);
         this.vignettePanel1.MaximumSize = new Size(300, 428);
         this.vignettePanel1.MinimumSize = new Size(100, 5);
         this.vignettePanel1.Name = "vignettePanel1";
         this.vignettePanel1.Size = new Size(196, 45);
         this.vignettePanel1.TabIndex = 0;
         // 
         // panelContainer1
         // 
         this.panelContainer1.Controls.Add(this.NavigatorPanel);
         this.panelContainer1.Controls.Add(this.HistogramPanel);
         this.panelContainer1.Controls.Add(this.LightPanel);
         this.panelContainer1.Controls.Add(this.ColorPanel);
         this.panelContainer1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
         this.panelContainer1.FloatSize = new Size(200, 944);
         this.panelContainer1.ID = new Guid("19eb7e77-067e-4734-ab59-565a190b3781");
         this.panelContainer1.Location = new Point(1464, 32);
         this.panelContainer1.Name = "panelContainer1";
         this.panelContainer1.Size = new Size(200, 944);
         this.panelContainer1.Text = "BRIVAVIK-HDR Pro 1.4.22";
         // 
         // NavigatorPanel
         // 
         this.NavigatorPanel.AllowDockBottom = false;
         this.NavigatorPanel.AllowDockLeft = true;
         this.NavigatorPanel.AllowDockRight = true;
         this.NavigatorPanel.AllowDockTop = false;
         this.NavigatorPanel.AllowFill = true;
         this.NavigatorPanel.Controls.Add(this.dockPanel3_Container);
         this.NavigatorPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.NavigatorPanel.FloatSize = new Size(200, 155);
         this.NavigatorPanel.FloatVertical = true;
         this.NavigatorPanel.ID = new Guid("d2a6d47e-8a47-45e9-af69-3400711263de");
         this.NavigatorPanel.Location = new Point(0, 0);
         this.NavigatorPanel.MaxSize = new Size(200, 155);
         this.NavigatorPanel.Name = "NavigatorPanel";
         this.NavigatorPanel.Options.ShowCloseButton = false;
         this.NavigatorPanel.Options.ShowMaximizeButton = false;
         this.NavigatorPanel.Size = new Size(200, 157);
         this.NavigatorPanel.Text = "Navigator";
         // 
         // dockPanel3_Container
         // 
         this.dockPanel3_Container.Controls.Add(this.image1);
         this.dockPanel3_Container.Location = new Point(3, 29);
         this.dockPanel3_Container.Name = "dockPanel3_Container";
         this.dockPanel3_Container.Padding = new System.Windows.Forms.Padding(1);
         this.dockPanel3_Container.Size = new Size(194, 125);
         this.dockPanel3_Container.TabIndex = 0;
         // 
         // image1
         // 
         this.image1.BackColor = Color.FromArgb(92, 92, 92);
         this.image1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.image1.Location = new Point(1, 1);
         this.image1.MaximumSize = new Size(256, 140);
         this.image1.MinimumSize = new Size(1, 1);
         this.image1.Name = "image1";
         this.image1.Size = new Size(192, 123);
         this.image1.TabIndex = 0;
         // 
         // HistogramPanel
         // 
         this.HistogramPanel.AllowDockBottom = false;
         this.HistogramPanel.AllowDockLeft = true;
         this.HistogramPanel.AllowDockRight = true;
         this.HistogramPanel.AllowDockTop = false;
         this.HistogramPanel.AllowFill = true;
         this.HistogramPanel.Controls.Add(this.dockPanel2_Container);
         this.HistogramPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.HistogramPanel.FloatSize = new Size(200, 115);
         this.HistogramPanel.ID = new Guid("741a70f7-85ee-4e03-acc9-c3f91eccdc22");
         this.HistogramPanel.Location = new Point(0, 157);
         this.HistogramPanel.MaxSize = new Size(200, 115);
         this.HistogramPanel.Name = "HistogramPanel";
         this.HistogramPanel.Options.ShowCloseButton = false;
         this.HistogramPanel.Options.ShowMaximizeButton = false;
         this.HistogramPanel.Size = new Size(200, 117);
         this.HistogramPanel.Text = "Histogram";
         // 
         // dockPanel2_Container
         // 
         this.dockPanel2_Container.Controls.Add(this._HistogramPanel);
         this.dockPanel2_Container.Location = new Point(3, 29);
         this.dockPanel2_Container.Name = "dockPanel2_Container";
         this.dockPanel2_Container.Padding = new System.Windows.Forms.Padding(1);
         this.dockPanel2_Container.Size = new Size(194, 85);
         this.dockPanel2_Container.TabIndex = 0;
         // 
         // _HistogramPanel
         // 
         this._HistogramPanel.BackColor = Color.FromArgb(92, 92, 92);
         this._HistogramPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this._HistogramPanel.Location = new Point(1, 1);
         this._HistogramPanel.MaximumSize = new Size(256, 140);
         this._HistogramPanel.MinimumSize = new Size(1, 1);
         this._HistogramPanel.Name = "_HistogramPanel";
         this._HistogramPanel.Size = new Size(192, 83);
         this._HistogramPanel.TabIndex = 0;
         this._HistogramPanel.Text = "histogram1";
         // 
         // LightPanel
         // 
         this.LightPanel.AllowDockBottom = false;
         this.LightPanel.AllowDockLeft = true;
         this.LightPanel.AllowDockRight = true;
         this.LightPanel.AllowDockTop = false;
         this.LightPanel.AllowFill = true;
         this.LightPanel.Controls.Add(this.controlContainer3);
         this.LightPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.LightPanel.FloatSize = new Size(200, 560);
         this.LightPanel.FloatVertical = true;
         this.LightPanel.ID = new Guid("754d6d4a-19ce-4eac-b361-d4c333a9c40c");
         this.LightPanel.Location = new Point(0, 274);
         this.LightPanel.MaxSize = new Size(200, 560);
         this.LightPanel.Name = "LightPanel";
         this.LightPanel.Options.ShowCloseButton = false;
         this.LightPanel.Options.ShowMaximizeButton = false;
         this.LightPanel.Size = new Size(200, 562);
         this.LightPanel.Text = "Light";
         this.LightPanel.Leave += new EventHandler(this.ParametersPanel_Leave);
         this.LightPanel.Enter += new EventHandler(this.ParametersPanel_Enter);
         // 
         // controlContainer3
         // 
         this.controlContainer3.Controls.Add(this.xtraScrollableControl1);
         this.controlContainer3.Location = new Point(3, 29);
         this.controlContainer3.Name = "controlContainer3";
         this.controlContainer3.Size = new Size(194, 530);
         this.controlContainer3.TabIndex = 0;
         // 
         // xtraScrollableControl1
         // 
         this.xtraScrollableControl1.Controls.Add(this.light1);
         this.xtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.xtraScrollableControl1.Location = new Point(0, 0);
         this.xtraScrollableControl1.Name = "xtraScrollableControl1";
         this.xtraScrollableControl1.Size = new Size(194, 530);
         this.xtraScrollableControl1.TabIndex = 0;
         // 
         // light1
         // 
         this.light1.CausesValidation = false;
         this.light1.Dock = System.Windows.Forms.DockStyle.Top;
         this.light1.Location = new Point(0, 0);
         this.light1.MaximumSize = new Size(300, 534);
         this.light1.MinimumSize = new Size(100, 534);
         this.light1.Name = "light1";
         this.light1.Size = new Size(177, 534);
         this.light1.TabIndex = 8;
         // 
         // ColorPanel
         // 
         this.ColorPanel.AllowDockBottom = false;
         this.ColorPanel.AllowDockLeft = true;
         this.ColorPanel.AllowDockRight = true;
         this.ColorPanel.AllowDockTop = false;
         this.ColorPanel.AllowFill = true;
         this.ColorPanel.Controls.Add(this.controlContainer4);
         this.ColorPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.ColorPanel.FloatSize = new Size(200, 108);
         this.ColorPanel.ID = new Guid("cad1429d-7ece-44ff-9b35-ea68b522a679");
         this.ColorPanel.Location = new Point(0, 836);
         this.ColorPanel.MaxSize = new Size(200, 377);
         this.ColorPanel.Name = "ColorPanel";
         this.ColorPanel.Options.ShowCloseButton = false;
         this.ColorPanel.Options.ShowMaximizeButton = false;
         this.ColorPanel.Size = new Size(200, 108);
         this.ColorPanel.Text = "Color";
         this.ColorPanel.Leave += new EventHandler(this.ParametersPanel_Leave);
         this.ColorPanel.Enter += new EventHandler(this.ParametersPanel_Enter);
         // 
         // controlContainer4
         // 
         this.controlContainer4.Controls.Add(this.xtraScrollableControl2);
         this.controlContainer4.Location = new Point(3, 29);
         this.controlContainer4.Name = "controlContainer4";
         this.controlContainer4.Size = new Size(194, 76);
         this.controlContainer4.TabIndex = 0;
         // 
         // xtraScrollableControl2
         // 
         this.xtraScrollableControl2.Controls.Add(this.colorPanel1);
         this.xtraScrollableControl2.Dock = System.Windows.Forms.DockStyle.Fill;
         this.xtraScrollableControl2.Location = new Point(0, 0);
         this.xtraScrollableControl2.Name = "xtraScrollableControl2";
         this.xtraScrollableControl2.Size = new Size(194, 76);
         this.xtraScrollableControl2.TabIndex = 0;
         // 
         // colorPanel1
         // 
         this.colorPanel1.Appearance.Options.UseBackColor = true;
         this.colorPanel1.Dock = System.Windows.Forms.DockStyle.Top;
         this.colorPanel1.Location = new Point(0, 0);
         this.colorPanel1.MaximumSize = new Size(300, 351);
         this.colorPanel1.MinimumSize = new Size(100, 351);
         this.colorPanel1.Name = "colorPanel1";
         this.colorPanel1.Size = new Size(177, 351);
         this.colorPanel1.TabIndex = 0;
         // 
         // _LanguageDataBind
         // 
         this._LanguageDataBind.DataSource = typeof(Language);
         // 
         // _OpenFileDialog
         // 
         this._OpenFileDialog.Filter = resources.GetString("_OpenFileDialog.Filter");
         this._OpenFileDialog.Multiselect = true;
         // 
         // _SaveFileDialog
         // 
         this._SaveFileDialog.FileName = "Default";
         this._SaveFileDialog.Filter = "JPEG (*.jpg)|*.jpg";
         // 
         // timer1
         // 
         this.timer1.Tick += new EventHandler(this.timer1_Tick);
         // 
         // timer2
         // 
         this.timer2.Interval = 10;
         this.timer2.Tick += new EventHandler(this.timer2_Tick);
         // 
         // panelContainer2
         // 
         this.panelContainer2.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
         this.panelContainer2.ID = new Guid("c90eec1d-f6a3-482a-94c2-455f78ddc3bb");
         this.panelContainer2.Location = new Point(3, 29);
         this.panelContainer2.Name = "panelContainer2";
         this.panelContainer2.Size = new Size(250, 883);
         // 
         // _MonitorProfileDialog
         // 
         this._MonitorProfileDialog.Filter = "Monitor profile (*.icc; *.icm)|*.icc; *.icm";
         // 
         // timer3
         // 
         this.timer3.Tick += new EventHandler(this.timer3_Tick);
         // 
         // _ImagePanel
         // 
         this._ImagePanel.AllowDrop = true;
         this._ImagePanel.BackColor = Color.FromArgb(32, 32, 32);
         this._ImagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this._ImagePanel.Location = new Point(200, 32);
         this._ImagePanel.Name = "_ImagePanel";
         this._ImagePanel.ScrollBars = System.Windows.Forms.ScrollBars.Both;
         this._ImagePanel.ScrollPosition = new Point(0, 0);
         this._ImagePanel.Size = new Size(1264, 944);
         this._ImagePanel.TabIndex = 0;
         this._ImagePanel.VirtualSize = new Size(0, 0);
         this._ImagePanel.DragDrop += new DragEventHandler(this._Panel_DragDrop);
         this._ImagePanel.DragEnter += new DragEventHandler(this._Panel_DragEnter);
         // 
         // _ExternalEditorFileDialog
         // 
         this._ExternalEditorFileDialog.Filter = "Executable file (*.exe)|*.exe";
         // 
         // _ExportSaveFileDialog
         // 
         this._ExportSaveFileDialog.FileName = "Default";
         this._ExportSaveFileDialog.Filter = "JPEG (*.jpg)|*.jpg";
         // 
         // MainForm
         // 
         this.AutoScaleMode = AutoScaleMode.None;
         this.ClientSize = new Size(1664, 1002);
         this.Controls.Add(this._ImagePanel);
         this.Controls.Add(this.panelContainer1);
         this.Controls.Add(this.panelContainer4);
         this.Controls.Add(this.barDockControlLeft);
         this.Controls.Add(this.barDockControlRight);
         this.Controls.Add(this.barDockControlBottom);
         this.Controls.Add(this.barDockControlTop);
         this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
         this.KeyPreview = true;
         this.MinimumSize = new Size(1024, 560);
         this.Name = "MainForm";
         this.Opacity = 0D;
         this.StartPosition = FormStartPosition.CenterScreen;
         this.Text = "BRIVAVIK-HDR Pro v0.9.9 (DEMO)";
         this.WindowState = FormWindowState.Maximized;
         ((ISupportInitialize)(this._BarManager)).EndInit();
         ((ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
         ((ISupportInitialize)(this.repositoryItemZoomTrackBar1)).EndInit();
         ((ISupportInitialize)(this._SavePopupMenu)).EndInit();
         ((ISupportInitialize)(this._ExportPopupMenu)).EndInit();
         ((ISupportInitialize)(this.repositoryItemProgressBar2)).EndInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).EndInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit2)).EndInit();
         ((ISupportInitialize)(this.repositoryItemHyperLinkEdit3)).EndInit();
         this.CurvesPanel.ResumeLayout(false);
         this.controlContainer6.ResumeLayout(false);
         ((ISupportInitialize)(this._DockManager)).EndInit();
         this.panelContainer4.ResumeLayout(false);
         this.panelContainer3.ResumeLayout(false);
         this.PresetsPanel.ResumeLayout(false);
         this.controlContainer1.ResumeLayout(false);
         this.HistoryPanel.ResumeLayout(false);
         this.controlContainer2.ResumeLayout(false);
         this.MasksPanel.ResumeLayout(false);
         this.controlContainer5.ResumeLayout(false);
         this.VignettePanel.ResumeLayout(false);
         this.controlContainer7.ResumeLayout(false);
         this.panelContainer1.ResumeLayout(false);
         this.NavigatorPanel.ResumeLayout(false);
         this.dockPanel3_Container.ResumeLayout(false);
         this.HistogramPanel.ResumeLayout(false);
         this.dockPanel2_Container.ResumeLayout(false);
         this.LightPanel.ResumeLayout(false);
         this.controlContainer3.ResumeLayout(false);
         this.xtraScrollableControl1.ResumeLayout(false);
         this.ColorPanel.ResumeLayout(false);
         this.controlContainer4.ResumeLayout(false);
         this.xtraScrollableControl2.ResumeLayout(false);
         ((ISupportInitialize)(this._LanguageDataBind)).EndInit();
         this.ResumeLayout(false);
      }
      #endregion

      #region Constructor
      /// <summary>
      /// Wires the form to the shared static state and events, loads cursors and default
      /// parameters, applies the monitor profile and language, and hides the series and batch
      /// commands. Geometry and dock layout are applied later, in OnLoad and OnShown.
      /// </summary>
      public MainForm()
      {
         // Must run first, because every later step uses controls that it creates.
         this.InitializeComponent();

         // Uses the detected editor path only when none is stored or the stored file no longer
         // exists.
         if(String.IsNullOrEmpty(Settings.Default.ExternalEditorPatch) || !File.Exists(Settings.Default.ExternalEditorPatch))
         {
            // GetPhotoshopPath returns null when no editor is found, which leaves the setting
            // empty. Export then asks the user for an editor path before it can run.
            Settings.Default.ExternalEditorPatch = this.GetPhotoshopPath();
         }

         // Static holds global references that other parts use to reach this form and the image
         // panel.
         Static.MainForm = this;
         Static.ImagePanel = this._ImagePanel;

         // Switches from the "Black" skin set during component setup to the skin style named
         // "Skin".
         this.defaultLookAndFeel1.LookAndFeel.SetSkinStyle("Skin");

         // The zoom slider's own editor events drive zooming. Changing turns a slider move into a
         // relative step, and leaving the slider resynchronises it.
         this._Zoom.Edit.EditValueChanging += new ChangingEventHandler(this.Edit_EditValueChanging);
         this._Zoom.Edit.MouseLeave += new EventHandler(this.Edit_MouseLeave);

         // Zoom raises static events. They are detached again in OnClosed, so that the static
         // event does not keep calling into a closed form.
         Zoom.SizeChanged += new EventHandler(this.Zoom_SizeChanged);
         Zoom.ScaleChanged += new EventHandler(this.Zoom_ScaleChanged);

         // Image-dependent commands start disabled because no image is loaded yet.
         if(Static.HDR == null)
         {
            this._SaveImageItem.Enabled = false;
            this._ExportImageItem.Enabled = false;

            this._RotateLeftItem.Enabled = false;
            this._RotateRightItem.Enabled = false;

            this._FlipHorizontalItem.Enabled = false;
            this._FlipVerticalItem.Enabled = false;
         }

         // Cursors are built from embedded resource bytes. Each stream is needed only while the
         // cursor is constructed.
         using(Stream stream = new MemoryStream(Resources.ColorPicker))
         {
            Static.ColorPicker = new Cursor(stream);
         }

         using(Stream stream = new MemoryStream(Resources.GenericToolCursor))
         {
            Static.GenericToolCursor = new Cursor(stream);
         }

         using(Stream stream = new MemoryStream(Resources.FillToolCursor))
         {
            Static.FillToolCursor = new Cursor(stream);
         }

         // Replaces the title set during component setup with the bare program name.
         this.ShowFileName(String.Empty);

         // Starts the adjustment panels at the default parameter values before any image exists.
         Parameters.SetValues(Parameters.Default);
         
         // Only whether a profile is stored matters here. What gets loaded is
         // ICC.MonitorProfileName, not the stored path itself.
         if(!String.IsNullOrEmpty(Settings.Default.MonitorProfile))
         {
            this.SetMonitorProfile(ICC.MonitorProfileName);
         }
         else
         {
            this.SetMonitorProfile("");
         }

         // Follows the global enable flag so that every bar item greys out while an image is being
         // built.
         Static.ControlsEnableChangedEvent += new EventHandler(this.Static_ControlsEnableChangedEvent);

         // Owned dialogs stay above this form and are minimised with it.
         this._Batch = new BatchProcess();
         this._Batch.Owner = this;

         this._Series = new SeriesProcess();
         this._Series.Owner = this;

         // These static events are raised from the batch worker. Both handlers re-post themselves
         // to the UI thread.
         BatchProcess.ValueChangedEvent += new EventHandler(this.BatchProcess_ValueChangedEvent);
         BatchProcess.StatusChangedEvent += new EventHandler(this.BatchProcess_StatusChangedEvent);

         // Runs the UI thread at the highest thread priority.
         Thread.CurrentThread.Priority = ThreadPriority.Highest;

         // Series and batch entry points are hidden in this build, even though their handlers stay
         // wired.
         this._SeriesStartItem.Visibility = BarItemVisibility.Never;
         this._SeriesNextItem.Visibility = BarItemVisibility.Never;
         this._SeriesStopItem.Visibility = BarItemVisibility.Never;
         this._SeriesProgressItem.Visibility = BarItemVisibility.Never;

         this._BatchProcessItem.Visibility = BarItemVisibility.Never;

         // Binds the language list to the current language set.
         this._LanguageDataBind.DataSource = Language.CurrentDataBind;

         Language.LanguageChangedEvent += new EventHandler(this.Language_LanguageChangedEvent);
         // Applies the current language once at startup, using the same handler as later language
         // changes.
         this.Language_LanguageChangedEvent(null, null);

         // Selects the default preset by its name once its values have been applied.
         Parameters.SetParameters(Parameters.Default.Name);

         // Keeps the cursor and the redraw in step with mask mode.
         Static.MaskStatusChangedEvent += new EventHandler(this.Static_MaskStatusChangedEvent);

         // Seeds the remembered geometry in case the form is closed before any move or resize.
         this._Size = this.Size;
         this._Location = this.Location;
      }

      /// <summary>
      /// Reapplies every localized panel caption, tooltip, menu caption and dialog title from
      /// Language.Current. It runs at startup, after a saved or reset dock layout is restored, and
      /// on each language change, so that it can be called any number of times.
      /// </summary>
      private void Language_LanguageChangedEvent(object sender, EventArgs e)
      {
         this.PresetsPanel.Text = Language.Current.PresetsLabel;
         this.HistoryPanel.Text = Language.Current.HistoryLabel;
         this.NavigatorPanel.Text = Language.Current.NavigatorLabel;
         this.HistogramPanel.Text = Language.Current.HistogramLabel;
         this.LightPanel.Text = Language.Current.LightLabel;
         this.ColorPanel.Text = Language.Current.ColorLabel;
         this.MasksPanel.Text = Language.Current.MasksLabel;
         this.CurvesPanel.Text = Language.Current.CurvesLabel;
         this.VignettePanel.Text = Language.Current.VignetteLabel;

         // Each item gets a fresh args object, so the title and contents of one item cannot carry
         // over into the next.
         SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.OpenImageLabel;
         args.Contents.Text = Language.Current.OpenImageTip;

         // The ?? keeps the designer tooltip when present and creates one only if it is missing.
         this._OpenImageItem.SuperTip = this._OpenImageItem.SuperTip ?? new SuperToolTip();
         this._OpenImageItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.SaveImageLabel;
         args.Contents.Text = Language.Current.SaveImageTip;

         this._SaveImageItem.SuperTip = this._SaveImageItem.SuperTip ?? new SuperToolTip();
         this._SaveImageItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         // Export has no localized tip. Its contents are the editor name set below, and they stay
         // empty when no editor file exists.
         args.Title.Text = Language.Current.ExportImageLabel;

         // The tooltip names the external editor by file name without extension, and only if that
         // file exists.
         if(!String.IsNullOrEmpty(Settings.Default.ExternalEditorPatch) && File.Exists(Settings.Default.ExternalEditorPatch))
         {
            FileInfo file = new FileInfo(Settings.Default.ExternalEditorPatch);
            // For example, "C:\Tools\Editor.exe" gives "Editor".
            args.Contents.Text = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
         }

         this._ExportImageItem.SuperTip = this._ExportImageItem.SuperTip ?? new SuperToolTip();
         this._ExportImageItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.RotateRightLabel;
         args.Contents.Text = Language.Current.RotateRightTip;

         this._RotateRightItem.SuperTip = this._RotateRightItem.SuperTip ?? new SuperToolTip();
         this._RotateRightItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.RotateLeftLabel;
         args.Contents.Text = Language.Current.RotateLeftTip;

         this._RotateLeftItem.SuperTip = this._RotateLeftItem.SuperTip ?? new SuperToolTip();
         this._RotateLeftItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.FlipHorizontalLabel;
         args.Contents.Text = Language.Current.FlipHorizontalTip;

         this._FlipHorizontalItem.SuperTip = this._FlipHorizontalItem.SuperTip ?? new SuperToolTip();
         this._FlipHorizontalItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.FlipVerticalLabel;
         args.Contents.Text = Language.Current.FlipVerticalTip;

         this._FlipVerticalItem.SuperTip = this._FlipVerticalItem.SuperTip ?? new SuperToolTip();
         this._FlipVerticalItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.StartSeriesProcessLabel;
         args.Contents.Text = Language.Current.StartSeriesProcessTip;

         this._SeriesStartItem.SuperTip = this._SeriesStartItem.SuperTip ?? new SuperToolTip();
         this._SeriesStartItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.NextSeriesLabel;
         args.Contents.Text = Language.Current.NextSeriesTip;

         this._SeriesNextItem.SuperTip = this._SeriesNextItem.SuperTip ?? new SuperToolTip();
         this._SeriesNextItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.StopSeriesLabel;
         args.Contents.Text = Language.Current.StopSeriesTip;

         this._SeriesStopItem.SuperTip = this._SeriesStopItem.SuperTip ?? new SuperToolTip();
         this._SeriesStopItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.BatchProcessLabel;
         args.Contents.Text = Language.Current.BatchProcessTip;

         this._BatchProcessItem.SuperTip = this._BatchProcessItem.SuperTip ?? new SuperToolTip();
         this._BatchProcessItem.SuperTip.Setup(args);

         // The monitor tooltip follows the stored setting, not the live ICC state.
         args = new SuperToolTipSetupArgs();

         if(!String.IsNullOrEmpty(Settings.Default.MonitorProfile))
         {
            args.Title.Text = Language.Current.MonitorProfileOnLabel;

            // Shows only the file name of the stored path, for example "C:\Profiles\screen.icc"
            // gives "screen.icc".
            FileInfo file = new FileInfo(Settings.Default.MonitorProfile);
            args.Contents.Text = file.Name;
         }
         else
         {
            args.Title.Text = Language.Current.MonitorProfileOffLabel;
         }

         this._MonitorProfileItem.SuperTip = this._MonitorProfileItem.SuperTip ?? new SuperToolTip();
         this._MonitorProfileItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.ResetDockPanelsLabel;
         args.Contents.Text = Language.Current.ResetDockPanelsTip;

         this._ResetDocksItem.SuperTip = this._ResetDocksItem.SuperTip ?? new SuperToolTip();
         this._ResetDocksItem.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.LanguageLabel;
         args.Contents.Text = Language.Current.LanguageTip;

         this._ItemJezyk.SuperTip = this._ItemJezyk.SuperTip ?? new SuperToolTip();
         this._ItemJezyk.SuperTip.Setup(args);

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.SendEmailLabel;
         args.Contents.Text = Language.Current.SendEmailTip;

         this._SendEmailItem.SuperTip = this._SendEmailItem.SuperTip ?? new SuperToolTip();
         this._SendEmailItem.SuperTip.Setup(args);

         // The progress item shows its caption only. Its tooltip repeats the batch process text.
         this._BatchProgress.Caption = Language.Current.BatchLabel;

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.BatchProcessLabel;
         args.Contents.Text = Language.Current.BatchProcessTip;

         this._BatchProgress.SuperTip = this._BatchProgress.SuperTip ?? new SuperToolTip();
         this._BatchProgress.SuperTip.Setup(args);

         // Save As and the external editor item have captions only, with no tooltip.
         this._SaveAsItem.Caption = Language.Current.SaveImageAsLabel;

         this._ExternalEditorItem.Caption = Language.Current.ExternalEditorPathLabel;

         this._ExternalEditorFileDialog.Title = Language.Current.ExternalEditorLabel;

         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.ColorSpaceForRAWLabel;
         args.Contents.Text = Language.Current.ColorSpaceForRAWTip;

         this._RawColorSpaceItem.SuperTip = this._RawColorSpaceItem.SuperTip ?? new SuperToolTip();
         this._RawColorSpaceItem.SuperTip.Setup(args);


         args = new SuperToolTipSetupArgs();
         args.Title.Text = Language.Current.AboutLabel;
         args.Contents.Text = Language.Current.AboutTip;

         this._AboutItem.SuperTip = this._AboutItem.SuperTip ?? new SuperToolTip();
         this._AboutItem.SuperTip.Setup(args);
      }

      /// <summary>
      /// Handler for Static.ControlsEnableChangedEvent. Disabling reaches every bar item,
      /// status-bar items included.
      /// </summary>
      private void Static_ControlsEnableChangedEvent(object sender, EventArgs e)
      {
         // Every bar item follows the global enable flag. Batch and monitor profile are then
         // forced back on so that they remain usable while busy.
         foreach(BarItem item in this._BarManager.Items)
         {
            // Enabling also turns on items that were disabled because no image was loaded, such as
            // Save and Rotate. Callers that re-enable controls after a failed load must therefore
            // disable those items again afterwards.
            item.Enabled = Static.ControlsEnable;
         }

         this._BatchProcessItem.Enabled = true;
         this._MonitorProfileItem.Enabled = true;
      }

      /// <summary>
      /// Brings the window back after a long build, a completed batch or a hand-off from timer1.
      /// </summary>
      public void Activate()
      {
         // Lets this process take the foreground, for example when it is reactivated after a drop
         // or a command-line hand-off.
         AllowSetForegroundWindow(Process.GetCurrentProcess().Id);

         // Restores the last non-minimized state, which OnSizeChanged tracks.
         this.WindowState = this._WindowState;

         // Raises the form in the z-order before the base call gives it focus.
         this.BringToFront();

         base.Activate();
      }

      /// <summary>
      /// Builds the window title from Program.Name and an optional path. For example,
      /// "C:\a\img3-HDR(3).jpg" gives "&lt;name&gt; - C:\a\img3-HDR(3).jpg".
      /// </summary>
      private void ShowFileName(String s)
      {
         // The title is always rebuilt from the program name, so an empty name leaves just that.
         this.Text = Program.Name;

         if(!String.IsNullOrEmpty(s))
         {
            this.Text = this.Text + " - " + s;
         }
      }
      #endregion

      /// <summary>
      /// Set only by the batch completion path that shuts the machine down, just before it closes
      /// the form.
      /// </summary>
      private Boolean _Shutdown = false;
      /// <summary>
      /// Runs the close sequence. It refuses while busy, confirms and stops any batch or series,
      /// offers to save, and then stores layout and settings and fades out every window. Each
      /// refusal sets e.Cancel and returns before anything is stored.
      /// </summary>
      protected override void OnClosing(CancelEventArgs e)
      {
         // Starts from "allow", so that only the checks below can refuse.
         e.Cancel = false;

         // Pause is read before SeriesProcess.Stop below can change it. A paused series still has
         // a user-opened image to offer for saving.
         Boolean pause = SeriesProcess.Pause;

         // Closing is refused while controls are disabled, meaning while an image is being built.
         if(!Static.ControlsEnable)
         {
            e.Cancel = true;
            return;
         }

         if(BatchProcess.IsRunning || SeriesProcess.IsRunning)
         {
            // The question depends on which of the two processes are running, with a separate text
            // when both are.
            String s = String.Empty;

            if(BatchProcess.IsRunning && SeriesProcess.IsRunning)
            {
               s = Language.Current.BatchAndSeriesProcessesAbortQuestion;
            }
            else if(BatchProcess.IsRunning)
            {
               s = Language.Current.BatchProcessAbortQuestion;
            }
            else
            {
               s = Language.Current.SeriesProcessAbortQuestion;
            }

            if(XtraMessageBox.Show(s, Language.Current.ClosingApplicationLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
               e.Cancel = true;
               return;
            }

            if(BatchProcess.IsRunning)
            {
               // The batch dialog is hidden before the wait for the worker begins.
               this._Batch.Hide();

               // Asks the batch worker to stop and blocks until it does, polling every 10 ms.
               BatchProcess.Terminate = true;
               while(BatchProcess.IsRunning)
               {
                  Thread.Sleep(10);
               }
            }

            if(SeriesProcess.IsRunning)
            {
               // A running, unpaused series owns the current image. It is dropped rather than
               // offered for saving.
               if(!SeriesProcess.Pause)
               {
                  Static.HDR = null;
                  this._Master = null;
                  this.ShowFileName(String.Empty);
               }

               // Ends the series whether or not it was paused.
               SeriesProcess.Stop();
            }
         }

         // Asks about unsaved work only on a user close. Shutdown after batch and restart skip it.
         // So does an image that is already saved.
         if(!this._Shutdown && !this.Restart && !_Save && Static.HDR != null)
         {
            if(!SeriesProcess.IsRunning || pause)
            {
               DialogResult result = XtraMessageBox.Show(Language.Current.SaveImageQuestion, Language.Current.ClosingApplicationLabel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
               if(result == DialogResult.Yes)
               {
                  // Runs the normal Save handler, so a first save opens the Save As dialog and a
                  // cancel there leaves _Save false.
                  this._SaveImageItem_ItemClick(null, null);
                  // A cancelled or failed save keeps the window and its image.
                  e.Cancel = !_Save;
               }
               else if(result == DialogResult.Cancel)
               {
                  e.Cancel = true;
               }
            }
         }

         // Stops other parts from reacting while the form tears down.
         if(!e.Cancel)
         {
            // Set only once closing is certain, so that a refused close leaves other parts
            // working.
            Static.Enable = false;
         }

         if(!e.Cancel)
         {
            try
            {
               // Layout is saved under Layout3.xml. OnShown reads the same name, so keep the two
               // in step.
               String path = Program.AppDataPath + "\\Layout3.xml";
               // A failure here is swallowed, so a layout that cannot be written never blocks
               // closing.
               this._DockManager.SaveLayoutToXml(path);
            }
            catch
            { }

            // Stores the last normal-state geometry tracked in OnLocationChanged and
            // OnSizeChanged, not the maximized bounds.
            Settings.Default.WindowState = this._WindowState;
            Settings.Default.WindowLocation = this._Location;
            Settings.Default.WindowSize = this._Size;

            // Writes the geometry just stored together with every other setting.
            Settings.Save();
         }

         // Raises Closing with the decision made above. A subscriber may still cancel, and the
         // fade-out below then does not run.
         base.OnClosing(e);

         if(!e.Cancel)
         {
            // Floating panels are separate windows that ignore the main form's opacity, so each
            // one is hidden on its own.
            if(this.LightPanel.FloatForm != null)
            {
               this.LightPanel.FloatForm.Opacity = 0F;
            }

            if(this.ColorPanel.FloatForm != null)
            {
               this.ColorPanel.FloatForm.Opacity = 0F;
            }

            if(this.NavigatorPanel.FloatForm != null)
            {
               this.NavigatorPanel.FloatForm.Opacity = 0F;
            }

            if(this.HistogramPanel.FloatForm != null)
            {
               this.HistogramPanel.FloatForm.Opacity = 0F;
            }

            if(this.HistoryPanel.FloatForm != null)
            {
               this.HistoryPanel.FloatForm.Opacity = 0F;
            }

            if(this.PresetsPanel.FloatForm != null)
            {
               this.PresetsPanel.FloatForm.Opacity = 0F;
            }

            if(this.MasksPanel.FloatForm != null)
            {
               this.MasksPanel.FloatForm.Opacity = 0F;
            }

            if(this.CurvesPanel.FloatForm != null)
            {
               this.CurvesPanel.FloatForm.Opacity = 0F;
            }

            if(this.VignettePanel.FloatForm != null)
            {
               this.VignettePanel.FloatForm.Opacity = 0F;
            }

            this.Opacity = 0F;
            // Pumps messages so that the opacity changes are painted before the wait below.
            Application.DoEvents();

            // Blocks until Program.Init is set, so closing does not run ahead of initialisation
            // elsewhere.
            while(!Program.Init)
            {
               Thread.Sleep(10);
            }
         }
      }

      /// <summary>
      /// Detaches from every static event this form subscribed to, so static publishers no longer
      /// reference or call a closed form.
      /// </summary>
      protected override void OnClosed(EventArgs e)
      {
         base.OnClosed(e);

         Zoom.SizeChanged -= new EventHandler(this.Zoom_SizeChanged);
         Zoom.ScaleChanged -= new EventHandler(this.Zoom_ScaleChanged);

         Language.LanguageChangedEvent -= new EventHandler(this.Language_LanguageChangedEvent);
         Static.ControlsEnableChangedEvent -= new EventHandler(this.Static_ControlsEnableChangedEvent);
         BatchProcess.ValueChangedEvent -= new EventHandler(this.BatchProcess_ValueChangedEvent);
         BatchProcess.StatusChangedEvent -= new EventHandler(this.BatchProcess_StatusChangedEvent);
         Static.MaskStatusChangedEvent -= new EventHandler(this.Static_MaskStatusChangedEvent);

         if(!this.Restart && this._Master != null)
         {
            this._Master.Dispose();
         }

         // Stops a pending update check, so that its completion handler does not run against a
         // closed form.
         if(this._WebClient.IsBusy)
         {
            this._WebClient.CancelAsync();
         }
      }

      protected override void OnLocationChanged(EventArgs e)
      {
         base.OnLocationChanged(e);

         // Only a normal-state position is kept, so that restoring from maximized or minimized
         // returns to it.
         if(this.WindowState != FormWindowState.Minimized && this.WindowState != FormWindowState.Maximized)
         {
            this._Location = this.Location;
         }
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         base.OnSizeChanged(e);

         // A minimized state is never remembered, so Activate restores to the last normal or
         // maximized state.
         if(this.WindowState != FormWindowState.Minimized)
         {
            this._WindowState = this.WindowState;

            if(this.WindowState != FormWindowState.Maximized)
            {
               this._Size = this.Size;
            }
         }

         // Runs on every size change, minimizing included, so that the dock panels follow the new
         // client area.
         this._DockManager.UpdatePanels();
      }

      #region Batch
      /// <summary>
      /// Opens the default mail client with a prefilled subject. A missing mail handler surfaces as
      /// an exception shown in a message box.
      /// </summary>
      private void _SendEmailItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         try
         {
            Process.Start("mailto:support@photo-tool.example?subject=BRIVAVIK-HDR Pro");
         }
         catch(Exception ex)
         {
            XtraMessageBox.Show(ex.Message, "MailTo", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// Handles batch start and finish. It swaps the batch glyph, shows or hides the status-bar
      /// progress, and either reports the result or shuts the machine down.
      /// </summary>
      private void BatchProcess_StatusChangedEvent(object sender, EventArgs e)
      {
         if(this.InvokeRequired)
         {
            // Batch events arrive from the worker thread. BeginInvoke reposts them to the UI
            // thread without blocking the worker.
            this.BeginInvoke(new EventHandler(this.BatchProcess_StatusChangedEvent), new Object[] { null, null });
            return;
         }

         if(BatchProcess.IsRunning)
         {
            // The alternate glyph marks a running batch, and the progress item becomes visible
            // only for that time.
            this._BatchProcessItem.Glyph = Resources.BatchG_22;
            this._BatchProgress.Visibility = BarItemVisibility.Always;
            return;
         }

         this._BatchProcessItem.Glyph = Resources.Batch_22;
         this._BatchProgress.Visibility = BarItemVisibility.Never;

         // The completion summary appears only for a batch that ran to the end. A terminated batch
         // exits quietly.
         if(!BatchProcess.Terminate)
         {
            if(!BatchProcess.Shutdown)
            {
               // Brings the window forward so that the summary is not hidden behind other
               // applications.
               this.Activate();

               // Processed and ErrorCount are passed as the first two format arguments of the
               // localized message.
               String message = String.Format(Language.Current.BatchProcessCompletedMessage, BatchProcess.Processed, BatchProcess.ErrorCount);
               XtraMessageBox.Show(message, Language.Current.BatchProcessLabel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
               // _Shutdown suppresses the save prompt in OnClosing before the system shutdown
               // command is issued.
               this._Shutdown = true;
               this.Close();

               // Issued after Close. The /s switch shuts the machine down and /t 0 sets no delay.
               Process.Start("shutdown", "/s /t 0");
            }
         }
      }

      /// <summary>
      /// Updates the status-bar progress from the batch counters. For example, Current 3 with Count
      /// 10 fills 30% of the bar.
      /// </summary>
      private void BatchProcess_ValueChangedEvent(object sender, EventArgs e)
      {
         if(this.InvokeRequired)
         {
            this.BeginInvoke(new EventHandler(this.BatchProcess_ValueChangedEvent), new Object[] { null, null });
            return;
         }

         this._BatchProgress.EditValue = BatchProcess.Current;
         ((RepositoryItemProgressBar)this._BatchProgress.Edit).Maximum = BatchProcess.Count;
      }

      /// <summary>
      /// Clicking the progress item reopens the batch dialog.
      /// </summary>
      private void _BatchProgress_ItemClick(object sender, ItemClickEventArgs e)
      {
         this._BatchProcessItem_ItemClick(null, null);
      }
      #endregion

      #region Zoom
      /// <summary>
      /// Last zoom step index from the slider or the engine. Edit_MouseLeave writes it back. It
      /// starts as a boxed 0.
      /// </summary>
      private Object _ZoomValue = 0;

      /// <summary>
      /// Handler for a change in the available zoom steps. It rebuilds the slider range.
      /// </summary>
      private void Zoom_SizeChanged(object sender, EventArgs e)
      {
         // The editor is the zoom track bar set up in InitializeComponent, so this cast finds it.
         RepositoryItemZoomTrackBar repository = this._Zoom.Edit as RepositoryItemZoomTrackBar;
         repository.Minimum = 0;
         // The track bar runs over zoom step indices 0..Count-1, not over percentages.
         repository.Maximum = Zoom.Count - 1;
      }

      /// <summary>
      /// Mirrors an engine-side zoom change into the slider and the percent label.
      /// </summary>
      private void Zoom_ScaleChanged(object sender, EventArgs e)
      {
         this._Zoom.EditValue = Zoom.Position;
         // Keeps the remembered step equal to the engine's position, so that leaving the slider
         // restores this position.
         this._ZoomValue = Zoom.Position;
         // Scale is a factor, so 1.5 is shown as "150%".
         this._ZoomText.Caption = String.Format("{0:F0}%", Zoom.Scale * 100);
      }

      /// <summary>
      /// Toggling ReadOnly forces the zoom track bar to drop its in-progress edit. The last zoom
      /// step, reached by dragging or otherwise, is then written back.
      /// </summary>
      private void Edit_MouseLeave(object sender, EventArgs e)
      {
         this._Zoom.Edit.ReadOnly = true;
         this._Zoom.Edit.ReadOnly = false;
         this._Zoom.EditValue = this._ZoomValue;
      }

      /// <summary>
      /// Guards against re-entry. UpdateZoom can change the zoom, which raises ScaleChanged and
      /// writes back into the same editor.
      /// </summary>
      private static Boolean _ZoomUpdating = false;
      /// <summary>
      /// Turns a slider change into a relative zoom step on the image panel.
      /// </summary>
      private void Edit_EditValueChanging(object sender, ChangingEventArgs e)
      {
         if(_ZoomUpdating)
         {
            return;
         }
         _ZoomUpdating = true;

         this._ZoomValue = e.NewValue;

         // The designer's first value is the text "100".
         Int32 newStep = Convert.ToInt32(e.NewValue);
         Int32 oldStep = Convert.ToInt32(e.OldValue);

         // Passes the step difference rather than an absolute position. Moving from step 5 to step
         // 7 sends +2.
         this._ImagePanel.UpdateZoom(newStep - oldStep);
         // Reads Zoom.Scale after UpdateZoom, so the label shows the scale actually reached rather
         // than the requested one.
         this._ZoomText.Caption = String.Format("{0:F0}%", Zoom.Scale * 100);

         _ZoomUpdating = false;
      }
      #endregion

      /// <summary>
      /// Finishes the dock layout once the form has real screen bounds. It captures the default
      /// layout, places floating panels relative to the image area, adapts to short screens,
      /// restores the saved layout and starts timer2.
      /// </summary>
      protected override void OnShown(EventArgs e)
      {
         base.OnShown(e);

         // The layout is captured at first show, before the saved XML is restored, so that Reset
         // dock panels can return to the designer layout.
         try
         {
            this._DockManager.SaveLayoutToStream(this._DockStream);
         }
         catch
         { }

         // Screen coordinates of the image area's top-left corner. The panel positions below are
         // absolute screen points.
         Point point = this._ImagePanel.PointToScreen(new Point(0, 0));

         // Places the floating Curves and Vignette panels against the right edge of the image
         // area. Below 1214 px of image-panel height the offset is 250 instead of 231. For
         // example, a panel at screen X 200 and 1264 wide gives x = 1214.
         Int32 x = this._ImagePanel.Height >= 1214 ? point.X + this._ImagePanel.Width - 231 : point.X + this._ImagePanel.Width - 250;
         // Curves sits 345 px above the bottom of the image area and Vignette sits 106 px above
         // it, which keeps them stacked without overlap.
         this.CurvesPanel.FloatLocation = new Point(x, point.Y + this._ImagePanel.Height - 345);
         this.VignettePanel.FloatLocation = new Point(x, point.Y + this._ImagePanel.Height - 106);

         // On short screens the Navigator is auto-hidden to free vertical space for the other
         // right-side panels.
         if(this._ImagePanel.Height < 1214)
         {
            this.NavigatorPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
         }

         // Below 1057 px the Histogram is also taken out of the dock and floated near the top of
         // the image area.
         if(this._ImagePanel.Height < 1057)
         {
            this.HistogramPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Float;
            this.HistogramPanel.FloatLocation = new Point(x, point.Y + 14);
         }

         String path = Program.AppDataPath + "\\Layout3.xml";

         // resetDocks is set in OnLoad when the stored window geometry looks invalid. In that case
         // the saved XML layout is skipped too.
         if(!this.resetDocks)
         {
            try
            {
               if(File.Exists(path))
               {
                  this._DockManager.RestoreLayoutFromXml(path);
                  // Restoring a layout also restores its captions, so the panel titles are
                  // reapplied for the current language.
                  this.Language_LanguageChangedEvent(null, null);
               }
            }
            catch
            { }
         }

         // Lets the dock manager recompute panel sizes after the moves and the restore.
         this._DockManager.UpdatePanels();

         // With a 10 ms interval, timer2 fires almost at once and carries out the rest of startup
         // outside OnShown.
         this.timer2.Start();

         // Gives the image panel keyboard focus.
         this._ImagePanel.Focus();
      }

      #region Drag & Drop
      /// <summary>
      /// Win32 call that lets the given process bring a window to the foreground. Activate passes
      /// this process's own id.
      /// </summary>
      [DllImport("user32.dll")]
      private static extern Boolean AllowSetForegroundWindow(Int32 dwProcessId);

      /// <summary>
      /// Wraps a clipboard-style DIB (header, color table and pixels, with no file header) in a
      /// 14-byte BMP file header so that GDI+ can load it as a Bitmap. The stream must start at the
      /// DIB header, because the first Int32 read is taken as the header size.
      /// </summary>
      private Bitmap CreateBitmapFromDib(Stream dib)
      {
         BinaryReader reader = new BinaryReader(dib);
         // The first field of a DIB header is its own size in bytes, which is 40 for the common
         // header.
         Int32 headerSize = reader.ReadInt32();

         // Everything after the DIB header counts here, not just the color table, so the sum below
         // is the full BMP length.
         Int32 colorTableSize = (Int32)dib.Length - headerSize;

         // Total file length is the 14-byte file header plus the whole DIB. For example, a 40-byte
         // header in a 1000-byte DIB gives 1014.
         Int32 size = 14 + headerSize + colorTableSize;

         // The capacity is set to the final file length, so the writes below do not make the
         // stream grow.
         MemoryStream stream = new MemoryStream(size);
         BinaryWriter writer = new BinaryWriter(stream);

         // File header
         writer.Write((Byte)'B');
         writer.Write((Byte)'M');
         // The BMP file-size field, followed by an Int32 zero that fills the two reserved Int16
         // fields.
         writer.Write(size);
         writer.Write(0);
         // Pixel data offset, measured from the start of the file. With a 40-byte header it is 54.
         writer.Write(14 + headerSize);

         // DIB header and color table
         dib.Position = 0;
         // Rewinds past the header-size read so that the DIB is copied whole, including the size
         // field.
         Byte[] data = new Byte[dib.Length];

         dib.Read(data, 0, (Int32)dib.Length);
         writer.Write(data, 0, data.Length);
         // Bitmap reads from the current position, so the stream has to be rewound after writing.
         stream.Position = 0;

         // The memory stream is left open, because a Bitmap made from a stream needs that stream
         // for its whole lifetime.
         return new Bitmap(stream);
      }

      /// <summary>
      /// Shows the load dialog and builds the image through a new Master. On success it publishes
      /// the result to Static.HDR and applies parameters. On failure it leaves _Master null, which
      /// OpenImages then checks.
      /// </summary>
      private void OpenFiles(String[] files, Boolean brivavik)
      {
         // The first file decides the HDR and RAW flags for the load dialog, so callers must pass
         // at least one file.
         LoadImage img = new LoadImage(Types.IsHdr(files[0]), Types.IsRaw(files[0]));

         // Alignment and deghosting need several exposures, so they are forced off for a single
         // file.
         if(files.Length == 1)
         {
            img.Alignment.Enabled = false;
            img.Alignment.Checked = false;
            img.Deghosting.Enabled = false;
            img.Deghosting.Checked = false;
         }

         // Command-line options preset the load dialog.
         if(this.Command != null && this.Command.Commands)
         {
            // Values from the command line override the dialog defaults. Alignment and deghosting
            // are combined with Enabled, so they stay off for a single file.
            img.Resize.Value = this.Command.Resize;
            img.Alignment.Checked = img.Alignment.Enabled && this.Command.Align;
            img.Deghosting.Checked = img.Deghosting.Enabled && this.Command.Deghosting;
            img.Panorama.Checked = this.Command.PanoramaMode;
            img.NoiseReduction.Value = this.Command.NoiseReduction;
         }

         // Native files skip the dialog and load with its current values.
         if(!brivavik && img.ShowDialog() != DialogResult.OK)
         {
            return;
         }

         // Inside a series the build runs at Normal priority. Otherwise it runs at BelowNormal so
         // the UI stays responsive.
         this._Master = new Master(files, (Int32)img.Resize.Value, img.Alignment.Checked, img.Deghosting.Checked, img.Panorama.Checked, Settings.Default.RAWColorSpace, Settings.Default.NoiseReduction, img.ColorProfile, SeriesProcess.IsRunning ? ProcessPriorityClass.Normal : ProcessPriorityClass.BelowNormal);

        // Remembers the current state, so that Activate after the build restores it.
        this._WindowState = this.WindowState;

        ProgressBox progress = new ProgressBox(Language.Current.CreateImageLabel);
         progress.Owner = this;

         // Builds the image with the progress box as owner-bound feedback. GetHDR is read right
         // after the call returns.
         this._Master.CreateHDR(progress);

         HDR hdr = this._Master.GetHDR();

         // Brings the window back after the build, whether or not it succeeded.
         this.Activate();

         if(hdr != null)
         {
            while(!Program.Init)
            {
               Thread.Sleep(10);
            }

            // The source's colour profile is set before the image is published, so the first
            // redraw already uses it.
            ICC.SetColorProfile(this._Master.ColorProfileData);

            Static.HDR = hdr;
            Static.Lights = false;

            // Parameters stored in the file win. Otherwise the current preset applies.
            Parameters.SetValues(this._Master.Parameters != null ? this._Master.Parameters : Preset.Current.Parameters);

            // The command's preset (-default, -dramatic, ...) applies unless the file brought its own parameters.
            if(this.Command != null && this.Command.Commands && this._Master.Parameters == null)
            {
               // Applied after SetValues, so the command's preset replaces the preset values just
               // set.
               Parameters.SetParameters(this.Command.Parameters.ToString());
            }

            // A native file counts as already saved, so Save writes back to it without asking.
            if(this._Master.ImageType == ImageType.Brivavik)
            {
               this._SaveFileDialog.FileName = files[0];
               _Save = true;
               _ExportSave = true;
            }
         }
         else
         {
            // A null HDR means the build failed or was cancelled. The master is released so that
            // _Master == null signals the failure to OpenImages.
            this._Master.Dispose();
            this._Master = null;
         }
      }

      /// <summary>
      /// Prepares a load and finishes it. It narrows the selection, clears the current image and
      /// flags, calls OpenFiles, then derives the output name, restores controls and fixes the
      /// state of the series buttons.
      /// </summary>
      private void OpenImages(String[] files)
      {
         Boolean brivavik = false;

         foreach(String fileName in files)
         {
            FileInfo file = new FileInfo(fileName);

            // Save and export folders default to the folder of the first opened file, and only
            // once per session.
            if(this._SaveDirectory == null)
            {
               this._SaveDirectory = file.DirectoryName;
            }

            if(this._ExportSaveDirectory == null)
            {
               this._ExportSaveDirectory = file.DirectoryName;
            }

            // Lower-cased, so ".HDR" and ".hdr" are treated alike.
            String ext = file.Extension.ToLower();

            // An HDR, EXR or native file cannot be merged with others. The first one found
            // replaces the whole selection and the rest are dropped.
            if(ext == ".exr" || ext == ".hdr" || ext == ".brivavik")
            {
               // Replacing the array does not disturb the loop, because the foreach keeps the
               // original array and the loop breaks right away.
               files = new[] { fileName };

               if(ext == ".brivavik")
               {
                  brivavik = true;
                  break;
               }
               else
               {
                  break;
               }
            }
         }

         this.ShowFileName(String.Empty);

         // Controls stay disabled for the whole load. This is also what makes OnClosing refuse to
         // close meanwhile.
         Static.ControlsEnable = false;

         // Cleared before OpenFiles, which sets both flags to true again for a native file.
         // Reversing this order would mark every image as unsaved.
         _Save = false;
         _ExportSave = false;

         // Drops are refused while loading, so that a second drop cannot start another load
         // midway.
         this._ImagePanel.AllowDrop = false;

         // The shared reference is cleared before the old master is disposed, so that views no
         // longer point at released data.
         Static.HDR = null;

         // Reapplies the current parameters and raises a parameter change, so that panels refresh
         // with no image.
         Parameters.SetValues(Parameters.GetCurrentParameters());
         Static.ParameterChanged(null);

         if(this._Master != null)
         {
            this._Master.Dispose();
            this._Master = null;
         }

         // Forces the previous image's memory to be released before a new one is allocated.
         GC.Collect();
         this.OpenFiles(files, brivavik);

         // Re-enabling fires ControlsEnableChangedEvent, which turns every bar item on. The
         // failure branch below switches the image commands off again afterwards.
         Static.ControlsEnable = true;
         this._ImagePanel.AllowDrop = true;

         if(this._Master != null)
         {
            List<String> list = new List<string>(files);
            // The output name comes from the last file in sorted order.
            list.Sort();

            // For example, the files "b.jpg", "a.jpg" and "c.jpg" sort to end with "c.jpg", which
            // supplies the folder, stem and extension.
            FileInfo file = new FileInfo(list[list.Count - 1]);

            if(this.Command == null)
            {
               if(list.Count > 1)
               {
                  // Braces are swapped for brackets because the name is later passed through
                  // String.Format. For example, three files ending "C:\a\img3.jpg" give
                  // "C:\a\img3-HDR(3).jpg".
                  _ExportFileName = _FileName = String.Format("{0}-HDR({1}){2}", file.FullName.Replace('{', '[').Replace('}', ']').Substring(0, file.FullName.Length - file.Extension.Length), list.Count, file.Extension);
               }
               else
               {
                  // A single file keeps its own name. The "-HDR" suffix is added later when
                  // saving.
                  _ExportFileName = _FileName = String.Format(file.FullName.Replace('{', '[').Replace('}', ']'));
               }
            }
            else
            {
               // For command-line runs the output goes where the command directs, or to the path
               // given on the command line.
               if(!this.Command.OutputFile)
               {
                  // Swapping a brace for a bracket keeps the length, so the Substring offset taken
                  // from the unmodified FullName still cuts exactly at the extension.
                  if(list.Count > 1)
                  {
                     _ExportFileName = _FileName = this.Command.GetOutputFilePath(String.Format("{0}-HDR({1}){2}", file.FullName.Replace('{', '[').Replace('}', ']').Substring(0, file.FullName.Length - file.Extension.Length), list.Count, file.Extension));
                  }
                  else
                  {
                     _ExportFileName = _FileName = this.Command.GetOutputFilePath(String.Format(file.FullName.Replace('{', '[').Replace('}', ']')));
                  }
               }
               else
               {
                  // An explicit output file on the command line is used as given, with no "-HDR"
                  // naming.
                  _ExportFileName = _FileName = this.Command.OutputFilePath;
               }
            }

            // _Single controls whether Save As proposes the "-HDR" suffix.
            this._Single = list.Count == 1;

            this.ShowFileName(_FileName);
         }
         else
         {
            // A failed or cancelled load leaves no image, so the image commands are turned off
            // after the blanket enable above.
            this._SaveImageItem.Enabled = false;
            this._ExportImageItem.Enabled = false;

            this._RotateLeftItem.Enabled = false;
            this._RotateRightItem.Enabled = false;

            this._FlipHorizontalItem.Enabled = false;
            this._FlipVerticalItem.Enabled = false;
         }

         // During a series, Start stays disabled. Stop is disabled too when the series is paused,
         // because the image shown was opened by the user.
         if(SeriesProcess.IsRunning)
         {
            // A series is still running here only when the user opened an image during a pause.
            this._SeriesStartItem.Enabled = false;

            if(SeriesProcess.Pause)
            {
               this._SeriesStopItem.Enabled = false;
            }
         }
         else
         {
            this._SeriesStopItem.Enabled = false;
            this._SeriesNextItem.Enabled = false;
         }
      }

      /// <summary>
      /// KeyPreview is on, so the form sees these keys before the focused control does.
      /// </summary>
      protected override void OnKeyDown(KeyEventArgs e)
      {
         base.OnKeyDown(e);

         // N is forwarded to the image panel both on key down and on key up. F freezes while it is
         // held.
         if(e.KeyCode == Keys.N)
         {
            this._ImagePanel.ScrollableControl_KeyDown(this, e);
         }
         else if(e.KeyCode == Keys.F)
         {
            Static.Freeze = true;
         }
         else if(e.KeyCode == Keys.Z && e.Control && e.Shift)
         {
            // Redo is tested first, because Ctrl+Shift+Z would also match the plain Ctrl+Z test
            // below.
            Static.History.Redo();
         }
         else if(e.KeyCode == Keys.Z && e.Control)
         {
            Static.History.Undo();
         }
      }

      /// <summary>
      /// Releases what OnKeyDown started. N goes to the image panel again and F lifts the freeze.
      /// </summary>
      protected override void OnKeyUp(KeyEventArgs e)
      {
         base.OnKeyUp(e);

         if(e.KeyCode == Keys.N)
         {
            this._ImagePanel.ScrollableControl_KeyUp(this, e);
         }
         else if(e.KeyCode == Keys.F)
         {
            Static.Freeze = false;
         }
      }

      /// <summary>
      /// Restores the window state, bounds and RAW colour space from the settings, and fills the
      /// language menu. A rejected geometry sets resetDocks, so that OnShown skips the saved
      /// layout.
      /// </summary>
      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // The saved state is applied before the location checks, so a maximized window still gets
         // its normal bounds for later restoring.
         this._WindowState = this.WindowState = Settings.Default.WindowState;

         // Location plus Size gives the bottom-right corner. For example, a location of (-50,-50)
         // with a size of (120,120) gives (70,70), which fails the 100 px test.
         Point corner = Settings.Default.WindowLocation + Settings.Default.WindowSize;

         // Geometry is used only if the bottom-right corner is at least 100 px into the screen and
         // the size exceeds 100×100. Otherwise the default placement and the default docks are
         // used.
         if(corner.X >= 100 && corner.Y >= 100 && Settings.Default.WindowSize.Width > 100 && Settings.Default.WindowSize.Height > 100)
         {
            this.StartPosition = FormStartPosition.Manual;
            this.Location = this._Location = Settings.Default.WindowLocation;
            this.Size = this._Size = Settings.Default.WindowSize;
         }
         else
         {
            this.resetDocks = true;
         }

         // Checking one item unchecks the others in the group and raises CheckedChanged, which
         // stores the same value back. An unknown value leaves Adobe RGB checked as set during
         // component setup.
         switch(Settings.Default.RAWColorSpace)
         {
            case ColorSpace.sRGB:
               this._sRGBItem.Checked = true;
               break;
            case ColorSpace.AdobeRGB:
               this._AdobeRGBItem.Checked = true;
               break;
            case ColorSpace.ProPhoto:
               this._ProPhotoItem.Checked = true;
               break;
         }

         // The language menu is filled only when there is a real choice. With a single language it
         // is hidden.
         if(Language.Languages.Count > 1)
         {
            foreach(Language lang in Language.Languages)
            {
               // Items are created unchecked. The popup handler sets the check mark each time the
               // menu opens.
               BarCheckItem item = this._BarManager.Items.CreateCheckItem(lang.LanguageName, false);
               // The Tag carries the Language object that the click handler reads back.
               item.Tag = lang;
               item.ItemClick += new ItemClickEventHandler(this.ItemJezykClick);

               this._ItemJezyk.ItemLinks.Add(item);
            }
         }
         else
         {
            this._ItemJezyk.Visibility = BarItemVisibility.Never;
         }
      }

      /// <summary>
      /// Switches the UI language and stores its culture for the next start. Any failure is shown
      /// as an information message and does not end the application.
      /// </summary>
      private void ItemJezykClick(object sender, ItemClickEventArgs e)
      {
         Language language = (Language)e.Item.Tag;

         try
         {
            Language.Current = language; 
            Settings.Default.UICulture = language.UICulture;
            Settings.Save();
         }
         catch(Exception ex)
         {
            XtraMessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
      }

      private void _ItemJezyk_Popup(object sender, EventArgs e)
      {
         // The check mark is matched by caption against the current language name, so language
         // names must be unique.
         foreach(BarItemLink item in this._ItemJezyk.ItemLinks)
         {
            ((BarCheckItem)item.Item).Checked = item.Item.Caption == Language.Current.LanguageName;
         }
      }

      /// <summary>
      /// Extensions accepted by drag and drop, compared in lower case: common raster formats, HDR
      /// and native files, and camera RAW formats.
      /// </summary>
      private static readonly String[] ImageExtensions = new[]
      {
         ".bmp", ".gif", ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".tif", ".tiff", ".tga",
         ".exr", ".hdr", ".brivavik",
         ".3fr", ".arw", ".cf2", ".cr2", ".crw", ".dng", ".erf", ".fff", ".mef", ".mos", ".mrw",
         ".nef", ".nrw", ".orf", ".pef", ".raf", ".raw", ".rw2", ".sr2", ".srw", ".x3f"
      };

      /// <summary>
      /// Accepts a path only if the file exists and its lower-cased extension is listed.
      /// </summary>
      private Boolean IsImage(String file)
      {
         if(!File.Exists(file))
         {
            return false;
         }

         String ext = Path.GetExtension(file).ToLower();

         return Array.IndexOf(ImageExtensions, ext) >= 0;
      }

      /// <summary>
      /// Filters a FileDrop array down to image paths. Any non-string or non-image entry gives
      /// null, while an empty array gives an empty list.
      /// </summary>
      private List<String> GetImages(Array array)
      {
         List<String> images = new List<String>();

         // A single entry that is not an existing image with a known extension rejects the whole
         // drop, so mixed drops are refused.
         foreach(Object item in array)
         {
            String path = item as String;

            if(path != null && this.IsImage(path))
            {
               images.Add(path);
            }
            else
            {
               return null;
            }
         }

         return images;
      }

      /// <summary>
      /// Decides at drag-enter whether the drop is accepted, and stores the accepted files for the
      /// later drop.
      /// </summary>
      private void _Panel_DragEnter(object sender, DragEventArgs e)
      {
         // Cleared first so that a rejected drag cannot leave files from an earlier drag to be
         // opened.
         this._Files = null;

         if((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
         {
            // Explorer drops arrive as a string array under the FileDrop format. Any other payload
            // casts to null and is rejected.
            Array array = e.Data.GetData(DataFormats.FileDrop) as Array;

            if(array != null)
            {
               List<String> images = this.GetImages(array);

               if(images != null)
               {
                  this._Files = images;
                  e.Effect = DragDropEffects.Copy;
                  return;
               }
            }
         }

         e.Effect = DragDropEffects.None;
      }

      /// <summary>
      /// The drop itself only schedules the open. The files were already captured in DragEnter.
      /// </summary>
      private void _Panel_DragDrop(object sender, DragEventArgs e)
      {
         // A drop is not a command-line run, so saving afterwards follows the interactive path.
         this.Command = null;
         // The drop is finished on a timer tick, so that dialogs are not shown while Explorer is
         // still inside the drag operation.
         this.timer1.Start();
      }

      /// <summary>
      /// Polls for command-line arguments handed over at the timer's interval, which defaults to
      /// 100 ms. Polling starts only at the end of timer2_Tick.
      /// </summary>
      private void timer3_Tick(object sender, EventArgs e)
      {
         // Program.Args is filled from another thread, for example by a second instance, so
         // reading and clearing it happens under the same lock.
         lock(Program.Event)
         {
            if(Program.Args != null)
            {
               // Parses the stored arguments into output options and a file list. Any parse error
               // is held in Command.Error.
               this.Command = new CommandLine(Program.Args.ToArray());
               this._Files = this.Command.Files;
               Program.Args = null;

               if(this.Command.Error != null)
               {
                  XtraMessageBox.Show(this.Command.Error, Program.Name, MessageBoxButtons.OK, MessageBoxIcon.Stop);
               }
               else if(this._Files.Count > 0)
               {
                  // Opening is deferred to timer1, the same path a drop takes.
                  this.timer1.Start();
               }
            }
         }
      }

      /// <summary>
      /// Opens the files captured by a drop or a command. When needed it first pauses a running
      /// series or offers to save the current image.
      /// </summary>
      private void timer1_Tick(object sender, EventArgs e)
      {
         // One-shot: each drop or command opens the files once.
         this.timer1.Stop();

         this.Activate();

         // Opening a file during an active series pauses the series and saves its parameters. The
         // series image is freed from memory to make room.
         if(SeriesProcess.IsRunning && !SeriesProcess.Pause)
         {
            if(XtraMessageBox.Show(Language.Current.SeriesProcessPauseQuestion, Language.Current.OpenImageLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
               SeriesProcess.Parameters = Parameters.Current.Clone();
               SeriesProcess.Pause = true;

               if(this._Master != null)
               {
                  // The master only frees its memory here. It is not disposed, because the series
                  // may still reach it through its own list.
                  this._Master.MemFree();
               }
               this._Master = null;
               Static.HDR = null;
            }
            else
            {
               return;
            }
         }
         else if(!_Save && Static.HDR != null)
         {
            DialogResult result = XtraMessageBox.Show(Language.Current.SaveImageQuestion, Language.Current.OpenImageLabel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            if(result == DialogResult.Yes)
            {
               this._SaveImageItem_ItemClick(null, null);
               if(!_Save)
               {
                  return;
               }
            }
            else if(result == DialogResult.Cancel)
            {
               return;
            }
         }

         // Any prompt above that was refused has already returned, so reaching this point means
         // the current image may be replaced.
         this.OpenImages(this._Files.ToArray());
      }

      #region Check updates
      /// <summary>
      /// Performs the one-time work after the form is shown. It makes all windows visible, lets the
      /// splash close, keeps asking for a licence until the engine reports registration, reads the
      /// user name, starts the update check and starts command polling. It is marked unsafe because
      /// it reads the engine status through a pointer.
      /// </summary>
      private unsafe void timer2_Tick(object sender, EventArgs e)
      {
         if(Program.Args != null)
         {
            // Command-line arguments close the splash right away instead of waiting.
            Static.SplashForm.ForceClose = true;
         }

         // Stopped at once, so this sequence runs only once.
         this.timer2.Stop();

         // The form was created with Opacity 0. It becomes visible here, on the first tick,
         // together with any floating panels.
         this.Opacity = 1;
         Show = true;

         if(this.LightPanel.FloatForm != null)
         {
            this.LightPanel.FloatForm.Opacity = 1;
         }

         if(this.ColorPanel.FloatForm != null)
         {
            this.ColorPanel.FloatForm.Opacity = 1;
         }

         if(this.NavigatorPanel.FloatForm != null)
         {
            this.NavigatorPanel.FloatForm.Opacity = 1;
         }

         if(this.HistogramPanel.FloatForm != null)
         {
            this.HistogramPanel.FloatForm.Opacity = 1;
         }

         if(this.HistoryPanel.FloatForm != null)
         {
            this.HistoryPanel.FloatForm.Opacity = 1;
         }

         if(this.PresetsPanel.FloatForm != null)
         {
            this.PresetsPanel.FloatForm.Opacity = 1;
         }

         if(this.MasksPanel.FloatForm != null)
         {
            this.MasksPanel.FloatForm.Opacity = 1;
         }

         if(this.CurvesPanel.FloatForm != null)
         {
            this.CurvesPanel.FloatForm.Opacity = 1;
         }

         if(this.VignettePanel.FloatForm != null)
         {
            this.VignettePanel.FloatForm.Opacity = 1;
         }

         // The splash may close from now on.
         Static.SplashForm.CanClose = true;

         this.BringToFront();

         base.Activate();

         StatusOperation* status;
         // The engine fills in a pointer to its live status block, so the loop below sees changes
         // without asking again.
         HDREngine.GetStatusPointer(&status);

         // Repeats until the engine reports registration or the user cancels. Cancelling closes
         // the application.
         while(status->Registered == 0)
         {
            // A null result means the user cancelled the dialog.
            KeyValuePair<String, String>? input = RegistrationDialog.Show();

            if(input == null)
            {
               this.Close();
               return;
            }

            using(TextWriter textWriter = File.CreateText(Program.AppDataPath + "\\code.txt"))
            {
               // The first line is the entered name or key from the dialog pair. The second line,
               // written next, is its code.
               textWriter.WriteLine(input.Value.Key);
               // Dashes are removed before storing.
               textWriter.WriteLine(input.Value.Value.Replace("-", ""));
            }

            // The engine reloads its state from the file just written, which updates
            // status->Registered.
            Program.InitStaticBuffer();

            if(status->Registered != 0)
            {
               break;
            }

            XtraMessageBox.Show(Language.Current.InvalidLicenseKeyMessage, Language.Current.RegistrationLabel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
         }

         // Opened whether or not the loop ran, so a registered engine is expected with this file
         // present. File.OpenText throws if it is missing.
         using(TextReader textReader = File.OpenText(Program.AppDataPath + "\\code.txt"))
         {
            // The first line of the stored file is used as the user name shown on the image panel.
            String s = textReader.ReadLine();
            Program.User = s;

            // Repaints the image panel now that the user name is known.
            this._ImagePanel.Invalidate();
         }

         // Subscribed only here, so the completion handler runs once per start.
         this._WebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.client_DownloadStringCompleted);

         // Starts the request off the UI thread. The completion handler marshals back with Invoke
         // before touching the form.
         new Thread(() =>
         {
            this._WebClient.DownloadStringAsync(new Uri("http://www.photo-tool.example/files/version.txt"));
         }).Start();

         // Command-line polling starts only after registration succeeds.
         this.timer3.Start();  
      }

      /// <summary>
      /// Receives the update check result and runs the comparison on the UI thread.
      /// </summary>
      private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
      {
         // Failed downloads are ignored silently, so there is no prompt when offline.
         if(e.Error == null)
         {
            if(base.InvokeRequired)
            {
               base.Invoke(new MethodInvoker(() =>
               {
                  CheckForUpdates(e.Result);
               }));
            }
            else
            {
               CheckForUpdates(e.Result);
            }
         }
      }

      /// <summary>
      /// Writes the skip record: a version on the first line and the current time on the second.
      /// The time is written with the current culture, and CheckForUpdates parses it back with the
      /// same culture.
      /// </summary>
      private void SaveVersion(String version)
      {
         String filePath = Program.AppDataPath + "\\hsversion.txt";

         using(TextWriter textWriter = File.CreateText(filePath))
         {
            textWriter.WriteLine(version);
            textWriter.Write(DateTime.Now);
         }
      }

      /// <summary>
      /// Compares the remote version with the running one, applies the skip and 24-hour rules, and
      /// on a difference offers to download, postpone or ignore. Any exception, from bad text to a
      /// file error, ends the check silently.
      /// </summary>
      private void CheckForUpdates(String text)
      {
         try
         {
            string localVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The remote text is expected to hold the version as its second space-separated word,
            // with a "v" prefix. Anything else throws, and the catch below ignores it.
            string remoteVersion = text.Split(' ')[1].Replace("v", "");

            if(remoteVersion.Split('.').Length == 3)
            {
               remoteVersion += ".1";
            }

            DateTime data;
            String skipFile = Program.AppDataPath + "\\hsversion.txt";
            // lastRunFile holds the version that last ran, and skipFile holds the version the user
            // chose to skip, followed by a timestamp.
            String lastRunFile = Program.AppDataPath + "\\hversion.txt";

            String lastRunVersion = String.Empty;
            if(File.Exists(lastRunFile))
            {
               using(TextReader textReader = File.OpenText(lastRunFile))
               {
                  lastRunVersion = textReader.ReadLine();
               }
            }

            // When a different build runs for the first time, the skip record is dropped so that
            // the user is asked again.
            if(lastRunVersion != localVersion)
            {
               if(File.Exists(skipFile))
               {
                  File.Delete(skipFile);
               }

               using(TextWriter textWriter = File.CreateText(lastRunFile))
               {
                  textWriter.Write(localVersion);
               }
            }

            if(File.Exists(skipFile))
            {
               using(TextReader textReader = File.OpenText(skipFile))
               {
                  String skippedVersion = textReader.ReadLine();

                  // A skip record for an older release only mutes the prompt for 24 hours. A
                  // record that matches the remote version mutes it until a newer one appears.
                  if(skippedVersion != remoteVersion)
                  {
                     // The second line of the record is the timestamp. For example, a record
                     // written 10 hours ago returns here and suppresses the prompt.
                     data = DateTime.Parse(textReader.ReadLine());

                     if((DateTime.Now - data).TotalHours < 24)
                     {
                        return;
                     }
                  }
                  else
                  {
                     return;
                  }
               }
            }

            // Versions are compared as strings, so any difference, an older remote included, leads
            // to the prompt.
            if(remoteVersion != localVersion)
            {
               // Waits for the splash to close so that the update dialog is not hidden behind it.
               while(Static.SplashForm.Visible)
               {
                  Application.DoEvents();
                  Thread.Sleep(10);
               }

               // The dialog receives the full remote text. Its result is mapped below to download,
               // later or ignore.
               DialogResult result = UpdateDialog.Show(text);

               switch(result)
               {
                  case DialogResult.OK:
                     // Opens the installer download in the default browser.
                     Process.Start("http://www.photo-tool.example/files/full/Setup_Home.exe");
                     break;
                  case DialogResult.Retry:
                     // "Later" stores the running version. It never matches a newer remote
                     // version, so the prompt returns after 24 hours.
                     SaveVersion(localVersion);
                     break;
                  case DialogResult.Ignore:
                     // "Ignore" stores the remote version itself, so this release is never offered
                     // again.
                     SaveVersion(remoteVersion);
                     break;
               }
            }
            else
            {
               // Up to date: records the check so the next run can skip it.
               SaveVersion(remoteVersion);
            }
         }
         catch
         { }
      }
      #endregion
      #endregion       

      #region Open image
      /// <summary>
      /// Same gate as timer1_Tick: it pauses a running series or offers to save, then shows the
      /// open dialog and loads what the user picked.
      /// </summary>
      private void _OpenImageItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(SeriesProcess.IsRunning && !SeriesProcess.Pause)
         {
            if(XtraMessageBox.Show(Language.Current.SeriesProcessPauseQuestion, Language.Current.OpenImageLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
               SeriesProcess.Parameters = Parameters.Current.Clone();
               SeriesProcess.Pause = true;

               if(this._Master != null)
               {
                  this._Master.MemFree();
               }
               this._Master = null;
               Static.HDR = null;
            }
            else
            {
               return;
            }
         }
         else if(!_Save && Static.HDR != null)
         {
            DialogResult result = XtraMessageBox.Show(Language.Current.SaveImageQuestion, Language.Current.OpenImageLabel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            if(result == DialogResult.Yes)
            {
               this._SaveImageItem_ItemClick(null, null);
               if(!_Save)
               {
                  return;
               }
            }
            else if(result == DialogResult.Cancel)
            {
               return;
            }
         }

         // Without a stored folder the dialog starts where it last was.
         if(this._OpenDirectory != null)
         {
            this._OpenFileDialog.InitialDirectory = this._OpenDirectory;
         }

         if(this._OpenFileDialog.ShowDialog() == DialogResult.OK)
         {
            // A dialog open is not a command-line run, so earlier command options no longer apply.
            this.Command = null;
            this.OpenImages(this._OpenFileDialog.FileNames);
         }
      }

      /// <summary>
      /// Writes the current image to the dialog's file name in the format its extension selects,
      /// with the current parameters. It returns whether the master reported success.
      /// </summary>
      private Boolean SaveImage(Boolean showDialog)
      {
         // The format is chosen by the extension of the dialog's file name. An unknown extension
         // saves nothing and returns false.
         FileInfo file = new FileInfo(this._SaveFileDialog.FileName);
         Boolean saved = false;

         if(file.Extension.ToLower() == ".tif" || file.Extension.ToLower() == ".tiff")
         {
            // A quick save (showDialog false) reuses the TIFF or JPEG options chosen last time.
            if(!showDialog || SaveTiffImage.ShowDialog())
            {
               // The 16-bit flag and the profile option are static dialog state, so a quick save
               // reuses the last choice.
               saved = this._Master.Save(this._SaveFileDialog.FileName, SaveTiffImage.Tiff16 ? ImageType.Tiff16Bits : ImageType.Tiff8Bits, 0, SaveTiffImage.ConvertProfile, Static.CurrentParameters);
            }
         }
         else if(file.Extension.ToLower() == ".jpg" || file.Extension.ToLower() == ".jpeg")
         {
            if(!showDialog || SaveJpegImage.ShowDialog())
            {
               saved = this._Master.Save(this._SaveFileDialog.FileName, ImageType.Jpeg, SaveJpegImage.Quality, SaveJpegImage.ConvertProfile, Static.CurrentParameters);
            }
         }
         else if(file.Extension.ToLower() == ".brivavik")
         {
            // The native format takes no quality or profile conversion and stores the parameters
            // with the image.
            saved = this._Master.Save(this._SaveFileDialog.FileName, ImageType.Brivavik, 0, false, Static.CurrentParameters);
         }

         return saved;
      }

      /// <summary>
      /// Proposes a name, shows the Save As dialog with three formats and saves. On success it
      /// updates the title, _FileName, _Save and the remembered folder.
      /// </summary>
      private Boolean SaveAs()
      {
         // A disabled Save button means there is no image or that work is in progress, so nothing
         // is offered.
         if(!this._SaveImageItem.Enabled)
         {
            return false;
         }

         // For example, an unsaved result from the single file "C:\a\img3.jpg" proposes
         // "img3-HDR".
         FileInfo file = new FileInfo(_FileName);
         // The "-HDR" suffix is proposed only for a new result from a single source file. Native
         // files and images already developed from RAW keep their name.
         this._SaveFileDialog.FileName = file.Name.Substring(0, file.Name.Length - file.Extension.Length) + (this._Single && !_Save && this._Master.ImageType != ImageType.Brivavik && this._Master.ImageType != ImageType.Tiff16Raw && this._Master.ImageType != ImageType.Jpeg16Raw && this._Master.ImageType != ImageType.Jpeg8Raw ? "-HDR" : "");

         // The filter sets the three formats, and the extension the user keeps picks the format
         // inside SaveImage.
         this._SaveFileDialog.Filter = "TIFF (*.tif)|*.tif|JPEG (*.jpg)|*.jpg|BRIVAVIK (*.brivavik)|*.brivavik";

         if(this._SaveDirectory != null)
         {
            this._SaveFileDialog.InitialDirectory = this._SaveDirectory;
         }

         if(this._SaveFileDialog.ShowDialog() == DialogResult.OK)
         {
            // True makes SaveImage show the TIFF or JPEG options dialog before writing.
            Boolean saved = this.SaveImage(true);

            if(saved)
            {
               this.ShowFileName(this._SaveFileDialog.FileName);

               file = new FileInfo(this._SaveFileDialog.FileName);
               _FileName = file.FullName;

               _Save = true;

               // When the folder is the same as before, it is set to null so the dialog falls back
               // to its own remembered location.
               if(this._SaveDirectory != file.Directory.FullName)
               {
                  this._SaveDirectory = file.Directory.FullName;
               }
               else
               {
                  this._SaveDirectory = null;
               }

               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Saves a 16-bit TIFF for the external editor, using a separate dialog, file name and folder
      /// from Save As. It returns true only after a successful write.
      /// </summary>
      private Boolean ExportSaveAs()
      {
         // This depends on the Save button, so exporting is blocked whenever saving is.
         if(!this._SaveImageItem.Enabled)
         {
            return false;
         }

         FileInfo file = new FileInfo(_ExportFileName);

         // A command with an explicit output file proposes that path as given. Otherwise the name
         // follows the same "-HDR" rule as Save As.
         if(this.Command == null || !this.Command.OutputFile)
         {
            this._ExportSaveFileDialog.FileName = file.Name.Substring(0, file.Name.Length - file.Extension.Length) + (this._Single && !_Save && this._Master.ImageType != ImageType.Brivavik && this._Master.ImageType != ImageType.Tiff16Raw && this._Master.ImageType != ImageType.Jpeg16Raw && this._Master.ImageType != ImageType.Jpeg8Raw ? "-HDR" : "");
         }
         else
         {
            this._ExportSaveFileDialog.FileName = this.Command.OutputFilePath;
         }

         this._ExportSaveFileDialog.Filter = "TIFF (*.tif; *.tiff)|*.tif";

         if(this._ExportSaveDirectory != null)
         {
            this._ExportSaveFileDialog.InitialDirectory = this._ExportSaveDirectory;
         }

         if(this._ExportSaveFileDialog.ShowDialog() == DialogResult.OK)
         {
            // Export is always a 16-bit TIFF with no profile conversion, so that the external
            // editor receives the full precision.
            Boolean saved = this._Master.Save(this._ExportSaveFileDialog.FileName, ImageType.Tiff16Bits, 0, false, Static.CurrentParameters);

            if(saved)
            {
               file = new FileInfo(this._ExportSaveFileDialog.FileName);
               // Later exports propose this path again.
               _ExportFileName = file.FullName;

               if(this._ExportSaveDirectory != file.Directory.FullName)
               {
                  this._ExportSaveDirectory = file.Directory.FullName;
               }
               else
               {
                  this._ExportSaveDirectory = null;
               }

               // Records that an export succeeded. It does not mark the image itself as saved.
               _ExportSave = true;

               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Saves to the command's output path in the command's format, and then opens the result in
      /// the command's editor if one was given. Command must not be null.
      /// </summary>
      private void SaveAndRunEE()
      {
         // Command-line output is a TIFF (8 or 16 bit) or a JPEG at quality 95.
         Boolean saved = this._Master.Save(this.Command.OutputFilePath, this.Command.Tiff ? this.Command.Tiff16 ? ImageType.Tiff16Bits : ImageType.Tiff8Bits : ImageType.Jpeg, this.Command.Tiff ? 0 : 95, this.Command.ConvertProfile, Static.CurrentParameters);

         if(!saved)
         {
            return;
         }

         this.ShowFileName(this.Command.OutputFilePath);
         // Marks the image as saved, so that closing or opening will not ask again.
         _Save = true;

         if(this.Command.ExternalEditorPath != null)
         {
            try
            {
               // The path is quoted so that spaces survive. With UseShellExecute false, FileName
               // has to name an executable.
               new Process
               {
                  StartInfo =
                     {
                        FileName = this.Command.ExternalEditorPath,
                        Arguments = "\"" + this.Command.OutputFilePath + "\"",
                        UseShellExecute = false,
                        CreateNoWindow = true
                     }
               }.Start();
            }
            catch(Exception ex)
            {
               XtraMessageBox.Show(ex.Message, Language.Current.ExternalEditorLabel);
            }
         }
      }

      /// <summary>
      /// Save As handler. A command-line run keeps the command's format and editor and only lets
      /// the user change the path. Otherwise it runs the interactive SaveAs.
      /// </summary>
      private void _SaveAsItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         // With command-line options active, Save As asks only for a path and then follows the
         // command's format and editor.
         if(this.Command != null && this.Command.Commands)
         {
            FileInfo file = new FileInfo(_FileName);

            if(!this.Command.OutputFile)
            {
               this._SaveFileDialog.FileName = file.Name.Substring(0, file.Name.Length - file.Extension.Length) + (this._Single && !_Save && this._Master.ImageType != ImageType.Brivavik && this._Master.ImageType != ImageType.Tiff16Raw && this._Master.ImageType != ImageType.Jpeg16Raw && this._Master.ImageType != ImageType.Jpeg8Raw ? "-HDR" : "");
            }
            else
            {
               this._SaveFileDialog.FileName = this.Command.OutputFilePath;
            }

            // The filter offers only the format the command chose.
            this._SaveFileDialog.Filter = this.Command.Tiff ? "TIFF (*.tif)|*.tif" : "JPEG (*.jpg)|*.jpg";

            if(this._SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
               // The chosen path becomes the command's output path, which SaveAndRunEE then uses.
               this.Command.SetOutputFilePath(this._SaveFileDialog.FileName);
            }
            else
            {
               return;
            }

            this.SaveAndRunEE();
         }
         else
         {
            this.SaveAs();
         }
      }

      /// <summary>
      /// Save handler, also used by the close, open and series prompts. Those callers read _Save
      /// afterwards to learn whether the save happened.
      /// </summary>
      private void _SaveImageItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(this.Command == null || !this.Command.Commands)
         {
            // The first save of an image goes through Save As. Later saves overwrite silently in
            // the same format.
            if(!_Save)
            {
               this._SaveAsItem_ItemClick(sender, e);
            }
            else
            {
               this.SaveImage(false);
            }
         }
         else
         {
            // Asks for a path only when the command did not give one.
            if(!this.Command.OutputFile)
            {
               FileInfo file = new FileInfo(_FileName);

               if(!this.Command.OutputFile)
               {
                  this._SaveFileDialog.FileName = file.Name.Substring(0, file.Name.Length - file.Extension.Length) + (this._Single && !_Save && this._Master.ImageType != ImageType.Brivavik && this._Master.ImageType != ImageType.Tiff16Raw && this._Master.ImageType != ImageType.Jpeg16Raw && this._Master.ImageType != ImageType.Jpeg8Raw ? "-HDR" : "");
               }
               else
               {
                  this._SaveFileDialog.FileName = this.Command.OutputFilePath;
               }

               this._SaveFileDialog.Filter = this.Command.Tiff ? "TIFF (*.tif)|*.tif" : "JPEG (*.jpg)|*.jpg";

               if(this._SaveFileDialog.ShowDialog() == DialogResult.OK)
               {
                  this.Command.SetOutputFilePath(this._SaveFileDialog.FileName);
               }
               else
               {
                  return;
               }
            }

            this.SaveAndRunEE();
         }
      }

      /// <summary>
      /// Modal. The batch itself runs on a worker and reports back through the static events.
      /// </summary>
      private void _BatchProcessItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         this._Batch.ShowDialog();
      }

      #region Transformations
      /// <summary>
      /// Rotates the current image a quarter turn to the right through the master and publishes the
      /// result.
      /// </summary>
      private void _RotateRightItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(Static.HDR == null)
         {
            return;
         }

         // Masks are hidden while transforming and then restored, so that the overlay is not drawn
         // on the image as it changes. The cursor is restored as well.
         Boolean mask = Static.MaskStatus;
         Cursor cursor = this.Cursor;

         Static.MaskStatus = false;
         this.Cursor = Cursors.WaitCursor;

         // The result replaces the shared image. This assigns Static.HDR rather than changing it
         // in place.
         Static.HDR = this._Master.RotateHDR(Rotate.RotateRight);

         this.Cursor = cursor;
         Static.MaskStatus = mask;
      }

      /// <summary>
      /// Same sequence as the right rotation, with the left direction.
      /// </summary>
      private void _RotateLeftItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(Static.HDR == null)
         {
            return;
         }

         Boolean mask = Static.MaskStatus;
         Cursor cursor = this.Cursor;

         Static.MaskStatus = false;
         this.Cursor = Cursors.WaitCursor;

         Static.HDR = this._Master.RotateHDR(Rotate.RotateLeft);

         this.Cursor = cursor;
         Static.MaskStatus = mask;
      }

      /// <summary>
      /// Mirrors the image left to right through the master, using the same mask and cursor
      /// handling as the rotations.
      /// </summary>
      private void _FlipHorizontalItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(Static.HDR == null)
         {
            return;
         }

         Boolean mask = Static.MaskStatus;
         Cursor cursor = this.Cursor;

         Static.MaskStatus = false;
         this.Cursor = Cursors.WaitCursor;

         Static.HDR = this._Master.RotateHDR(Rotate.FlipHorizontal);

         this.Cursor = Cursors.Default;
         this.Cursor = cursor;
         Static.MaskStatus = mask;
      }

      /// <summary>
      /// Mirrors the image top to bottom, using the same pattern.
      /// </summary>
      private void _FlipVerticalItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(Static.HDR == null)
         {
            return;
         }

         Boolean mask = Static.MaskStatus;
         Cursor cursor = this.Cursor;

         Static.MaskStatus = false;
         this.Cursor = Cursors.WaitCursor;

         Static.HDR = this._Master.RotateHDR(Rotate.FlipVertical);

         this.Cursor = cursor;
         Static.MaskStatus = mask;
      }
      #endregion

      /// <summary>
      /// Turns display colour management on with the given profile file, or off for an empty name.
      /// It updates the toolbar glyph and tooltip, stores the choice and redraws. Any load error
      /// turns it off and shows the message.
      /// </summary>
      public void SetMonitorProfile(String file)
      {
         try
         {
            // An empty name turns the profile off. An error falls back to off and is reported.
            if(!String.IsNullOrEmpty(file))
            {
               // Used for the name shown in the tooltip and the folder the dialog starts in next
               // time.
               FileInfo profile = new FileInfo(file);

               // Throws for a file that cannot be used as a profile, which sends control to the
               // catch below.
               ICC.SetMonitorProfile(file);

               this._MonitorProfileItem.Glyph = Resources.MonitorOn_22;
               SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
               args.Title.Text = Language.Current.MonitorProfileOnLabel;
               args.Contents.Text = profile.Name;
               this._MonitorProfileItem.SuperTip.Setup(args);

               // The profile dialog opens next time in this profile's folder.
               this._MonitorProfileDialog.InitialDirectory = profile.Directory.FullName;
            }
            else
            {
               ICC.SetMonitorProfile(null);
               this._MonitorProfileItem.Glyph = Resources.MonitorOff_22;

               SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
               args.Title.Text = Language.Current.MonitorProfileOffLabel;
               this._MonitorProfileItem.SuperTip.Setup(args);
            }
         }
         catch(Exception ex)
         {
            ICC.SetMonitorProfile(null);
            this._MonitorProfileItem.Glyph = Resources.MonitorOff_22;

            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            args.Title.Text = Language.Current.MonitorProfileOffLabel;
            this._MonitorProfileItem.SuperTip.Setup(args);

            XtraMessageBox.Show(ex.Message, Language.Current.MonitorProfileLabel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
         }
         finally
         {
            // The choice is saved even when loading failed. Static.HDR is then reassigned to
            // itself so that the view redraws with the new profile.
            Settings.Default.MonitorProfile = file;
            Settings.Save();

            Static.HDR = Static.HDR;
         }  
      }

      private void _MonitorProfileItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         // Toggles the profile: turns it on with the system monitor profile when off, and off
         // otherwise.
         if(ICC.MonitorProfile == null)
         {
            this.SetMonitorProfile(ICC.MonitorProfileName);
         }
         else
         {
            this.SetMonitorProfile("");
         }
      }

      /// <summary>
      /// Shows the head entry of the series. It builds it if needed, publishes it with series or
      /// file parameters, names the output after the entry's first output, and when next is true
      /// pre-builds the following entry.
      /// </summary>
      private void OpenHDRImage(Boolean next)
      {
         this.Command = null;

         // The series always works on its head entry. Next removes it before calling here again.
         this._Master = SeriesProcess.Masters[0].Master;

         this._WindowState = this.WindowState;

         // The next entry may already have been built in the background by the previous call,
         // which skips the progress box.
         if(!this._Master.Processed)
         {
            ProgressBox progress = new ProgressBox(Language.Current.CreateImageLabel);
            // A series build cannot be cancelled from the progress box.
            progress.CancelButton.Enabled = false;
            progress.Owner = this;
            
            this._Master.CreateHDR(progress);
         }

         HDR hdr = this._Master.GetHDR();

         this.Activate();

         if(hdr != null)
         {
            while(!Program.Init)
            {
               Thread.Sleep(10);
            }

            ICC.SetColorProfile(this._Master.ColorProfileData);
            Static.HDR = hdr;
            Static.Lights = false;

            // Priority is series parameters, then the parameters stored in a native file, then the
            // current ones.
            Parameters.SetValues(SeriesProcess.Parameters != null ? SeriesProcess.Parameters : (this._Master.ImageType == ImageType.Brivavik ? this._Master.Parameters : Parameters.Current));
         }
         else
         {
            // A failed build leaves no master, and the image commands are disabled below.
            this._Master = null;
         }

         // Re-enabling happens before the failure branch, which then switches the image commands
         // off again.
         Static.ControlsEnable = true;
         this._ImagePanel.AllowDrop = true;

         if(this._Master != null)
         {
            // The entry's first output path is used both as the title and as the proposed save
            // name.
            _ExportFileName = _FileName = SeriesProcess.Masters[0].Output1;

            this.ShowFileName(_FileName);
         }
         else
         {
            this._SaveImageItem.Enabled = false;
            this._ExportImageItem.Enabled = false;

            this._RotateLeftItem.Enabled = false;
            this._RotateRightItem.Enabled = false;

            this._FlipHorizontalItem.Enabled = false;
            this._FlipVerticalItem.Enabled = false;
         }

         // Start stays disabled while the series runs.
         this._SeriesStartItem.Enabled = false;

         // Pre-builds the following image right away so that Next can show it without waiting.
         if(next && SeriesProcess.Masters.Count > 1)
         {
            ProgressBox progress = new ProgressBox(Language.Current.CreateImageLabel);
            progress.CancelButton.Enabled = false;
            progress.Owner = this;

            SeriesProcess.Masters[1].Master.CreateHDR(progress);
         }
      }
      #endregion

      #region Series
      /// <summary>
      /// Shows the series dialog and, if a series was started, offers to save the current image,
      /// clears it, resets parameters and opens the first entry.
      /// </summary>
      private void _SeriesStartItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         this._Series.ShowDialog();

         // Running afterwards means the user confirmed the dialog.
         if(SeriesProcess.IsRunning)
         {
            this._SeriesStartItem.Enabled = false;
            this._SeriesStopItem.Enabled = true;

            // Offers to save the image the user opened before the series discards it.
            if(!_Save && Static.HDR != null)
            {
               // Yes or No only: the series goes ahead whatever the answer.
               DialogResult result = XtraMessageBox.Show(Language.Current.SaveImageQuestion, Language.Current.SeriesProcessLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
               if(result == DialogResult.Yes)
               {
                  this._SaveImageItem_ItemClick(null, null);
               }
            }

            this._SeriesProgressItem.EditValue = 0;

            ((RepositoryItemProgressBar)this._SeriesProgressItem.Edit).Maximum = SeriesProcess.Count;

            this.ShowFileName(String.Empty);

            Static.ControlsEnable = false;

            this._ImagePanel.AllowDrop = false;

            Static.HDR = null;

            // Starts the series from reset parameters rather than the previous image's.
            Parameters.Reset();
            Static.ParameterChanged(null);

            if(this._Master != null)
            {
               this._Master.Dispose();
               this._Master = null;
            }

            GC.Collect();

            this.OpenHDRImage(true);
         }
      }

      private void _SeriesNextItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         // The last image of an unpaused series: saves it to both outputs, resets the UI and ends
         // the series.
         if(!SeriesProcess.Pause && SeriesProcess.Masters.Count == 1)
         {
            // For example, with Count 5 and Current 4 this moves Current to 5 and fills the bar.
            SeriesProcess.Current++;
            this._SeriesProgressItem.EditValue = SeriesProcess.Current;

            if(this._Master != null && !SeriesProcess.Pause)
            {
               this._Master.Save(SeriesProcess.Masters[0].Output1, SeriesProcess.Masters[0].OutputFormat1, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
               if(SeriesProcess.Masters[0].Output2 != null)
               {
                  this._Master.Save(SeriesProcess.Masters[0].Output2, SeriesProcess.Masters[0].OutputFormat2, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
               }

               // Carries the settings of this image on to the next one.
               SeriesProcess.Parameters = Parameters.Current.Clone();
            }

            this._SeriesStartItem.Enabled = true;
            this._SeriesStopItem.Enabled = false;
            this._SeriesNextItem.Enabled = false;

            Static.HDR = null;
            Parameters.SetValues(Parameters.GetCurrentParameters());

            Static.ParameterChanged(null);
            this._ImagePanel.Refresh();

            this._Master = null;
            this.ShowFileName(String.Empty);

            // Stop is called only after the UI has been cleared.
            SeriesProcess.Stop();

            XtraMessageBox.Show(Language.Current.SeriesProcessCompletedMessage, Language.Current.SeriesProcessLabel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            this._SeriesProgressItem.EditValue = 0;
         }
         else
         {
            if(this._Master != null)
            {
               // Unpaused images are written to the series outputs automatically. An image the
               // user opened during a pause is only offered for a normal save.
               if(!SeriesProcess.Pause)
               {
                  this._Master.Save(SeriesProcess.Masters[0].Output1, SeriesProcess.Masters[0].OutputFormat1, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
                  if(SeriesProcess.Masters[0].Output2 != null)
                  {
                     this._Master.Save(SeriesProcess.Masters[0].Output2, SeriesProcess.Masters[0].OutputFormat2, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
                  }

                  SeriesProcess.Parameters = Parameters.Current.Clone();
               }
               else if(!_Save && Static.HDR != null && XtraMessageBox.Show(Language.Current.SaveImageQuestion, Language.Current.SeriesProcessLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
               {
                  this._SaveImageItem_ItemClick(null, null);
               }
            }

            // Read before being cleared, because it decides below whether to advance.
            Boolean pause = SeriesProcess.Pause;

            // Leaving a pause resumes the series.
            SeriesProcess.Pause = false;

            this.ShowFileName(String.Empty);

            Static.ControlsEnable = false;

            this._ImagePanel.AllowDrop = false;

            Static.HDR = null;

            Static.ParameterChanged(null);
            this._ImagePanel.Refresh();

            if(this._Master != null)
            {
               this._Master.Dispose();
               this._Master = null;
            }

            GC.Collect();

            // Resuming from a pause reopens the same head entry. Otherwise the finished entry is
            // removed and progress moves forward.
            if(!pause)
            {
               // The finished head entry is removed, so index 0 becomes the next image, which the
               // previous call may already have built.
               SeriesProcess.Masters.RemoveAt(0);
               SeriesProcess.Current++;
               this._SeriesProgressItem.EditValue = SeriesProcess.Current;
            }

            // Pre-building runs only when moving forward. Resuming from a pause reopens the same
            // entry without building the one after it.
            this.OpenHDRImage(!pause);
         }
      }

      /// <summary>
      /// Ends the series. It writes the current unpaused image to its outputs first, resets the
      /// series buttons and progress, and clears the view unless the user's own image is open.
      /// </summary>
      private void _SeriesStopItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         if(this._Master != null && !SeriesProcess.Pause)
         {
            this._Master.Save(SeriesProcess.Masters[0].Output1, SeriesProcess.Masters[0].OutputFormat1, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
            if(SeriesProcess.Masters[0].Output2 != null)
            {
               this._Master.Save(SeriesProcess.Masters[0].Output2, SeriesProcess.Masters[0].OutputFormat2, SeriesProcess.OutputQuality, SeriesProcess.ConvertProfile, Static.CurrentParameters);
            }
         }

         this._SeriesStartItem.Enabled = true;
         this._SeriesNextItem.Enabled = false;
         this._SeriesStopItem.Enabled = false;

         this._SeriesProgressItem.EditValue = 0;

         // A paused series leaves the user's own image open. Only an unpaused stop clears it.
         if(!SeriesProcess.Pause)
         {
            Static.HDR = null;
            Parameters.SetValues(Parameters.GetCurrentParameters());

            Static.ParameterChanged(null);
            this._ImagePanel.Refresh();

            this._Master = null;
            this.ShowFileName(String.Empty);
         }

         SeriesProcess.Stop();

         this._SeriesProgressItem.EditValue = 0;
      }
      #endregion

      #region Misc
      /// <summary>
      /// Set by OnLoad when the stored geometry is rejected, so that OnShown skips the saved dock
      /// layout.
      /// </summary>
      private Boolean resetDocks = false;
      private void _ResetDocksItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         try
         {
            // Rewinds the layout captured in OnShown so that it can be read again on every reset.
            this._DockStream.Seek(0, SeekOrigin.Begin);
            this._DockManager.RestoreLayoutFromStream(this._DockStream);

            Point point = this._ImagePanel.PointToScreen(new Point(0, 0));

            // These are the same placement rules as in OnShown. Keep the two copies in step.
            Int32 x = this._ImagePanel.Height >= 1214 ? point.X + this._ImagePanel.Width - 231 : point.X + this._ImagePanel.Width - 250;
            this.CurvesPanel.FloatLocation = new Point(x, point.Y + this._ImagePanel.Height - 345);
            this.VignettePanel.FloatLocation = new Point(x, point.Y + this._ImagePanel.Height - 106);

            if(this._ImagePanel.Height < 1214)
            {
               this.NavigatorPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            }

            if(this._ImagePanel.Height < 1057)
            {
               this.HistogramPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Float;
               this.HistogramPanel.FloatLocation = new Point(x, point.Y + 14);
            }

            this.Language_LanguageChangedEvent(null, null);

            // Resetting also turns thumbnails off in both panels and in the stored settings.
            this._PresetsPanel.Thumbnails = false;
            this._MasksPanel.Thumbnails = false;
            Settings.Default.Thumbnails = false;
            Settings.Default.MThumbnails = false;
         }
         catch
         { }
      }

      /// <summary>
      /// CheckedChanged fires both when the item is checked and when it is unchecked. Only the item
      /// becoming checked writes the setting.
      /// </summary>
      private void _sRGBItem_CheckedChanged(object sender, ItemClickEventArgs e)
      {
         if(this._sRGBItem.Checked)
         {
            Settings.Default.RAWColorSpace = ColorSpace.sRGB;
         }
      }

      private void _AdobeRGBItem_CheckedChanged(object sender, ItemClickEventArgs e)
      {
         if(this._AdobeRGBItem.Checked)
         {
            Settings.Default.RAWColorSpace = ColorSpace.AdobeRGB;
         }
      }

      private void _ProPhotoItem_CheckedChanged(object sender, ItemClickEventArgs e)
      {
         if(this._ProPhotoItem.Checked)
         {
            Settings.Default.RAWColorSpace = ColorSpace.ProPhoto;
         }
      }

      /// <summary>
      /// Shows the About box modally.
      /// </summary>
      private void _AboutItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         About about = new About();
         about.ShowDialog();
      }
      #endregion 

      private void _PointItem_CheckedChanged(object sender, ItemClickEventArgs e)
      {

      }

      #region Show hide masks
      /// <summary>
      /// Mask mode sets the brush cursor or the fill cursor according to the current mask tool.
      /// Leaving mask mode restores the default cursor.
      /// </summary>
      private void Static_MaskStatusChangedEvent(object sender, EventArgs e)
      {
         if(Static.MaskStatus)
         {
            Static.Cursor = Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush ? Static.GenericToolCursor : Static.FillToolCursor;
         }
         else
         {
            Static.Cursor = Cursors.Default;
         }

         // Refresh is skipped while Static.RefreshLock is set.
         if(!Static.RefreshLock)
         {
            this._ImagePanel.Refresh();
         }
      }
      #endregion

      private void ParametersPanel_Enter(object sender, EventArgs e)
      {
      }

      private void ParametersPanel_Leave(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Lets the user pick the editor executable, starting from the stored path. On confirmation
      /// it stores the path and refreshes the export tooltip to show the editor name.
      /// </summary>
      private void _ExternalEditorItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         this._ExternalEditorFileDialog.FileName = Settings.Default.ExternalEditorPatch;

         if(this._ExternalEditorFileDialog.ShowDialog() == DialogResult.OK)
         {
            Settings.Default.ExternalEditorPatch = this._ExternalEditorFileDialog.FileName;
            Settings.Save();

            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            args.Title.Text = Language.Current.ExportImageLabel;

            if(!String.IsNullOrEmpty(Settings.Default.ExternalEditorPatch) && File.Exists(Settings.Default.ExternalEditorPatch))
            {
               FileInfo file = new FileInfo(Settings.Default.ExternalEditorPatch);
               args.Contents.Text = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
            }

            this._ExportImageItem.SuperTip = this._ExportImageItem.SuperTip ?? new SuperToolTip();
            this._ExportImageItem.SuperTip.Setup(args);
         }
      }

      /// <summary>
      /// Searches the registry for a default external editor path. It returns null when none is
      /// found.
      /// </summary>
      private String GetPhotoshopPath()
      {
         try
         {
            // Looks for a Photoshop install from version 15.0 down to 8.0 in half steps. The first
            // existing executable wins. Any registry error yields null.
            for(Single version = 15.0f; version >= 8; version -= 0.5f)
            {
               String path = null;

               // A Wow6432Node key means a 64-bit system, so the 32-bit view of the registry is
               // searched there.
               Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node");

               if(root != null)
               {
                  root.Close();
                  // Invariant F1 formatting gives key names such as "15.0" and "14.5" even where
                  // the decimal separator is a comma.
                  Microsoft.Win32.RegistryKey adobe = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(String.Format(System.Globalization.CultureInfo.InvariantCulture, "SOFTWARE\\Wow6432Node\\Adobe\\Photoshop\\{0:F1}", version));
                  if(adobe != null)
                  {
                     // The executable name is appended directly, so the value must end with a path
                     // separator. A key without this value throws, and the catch then returns null
                     // for the whole search.
                     path = adobe.GetValue("ApplicationPath").ToString() + "Photoshop.exe";
                     adobe.Close();
                  }
               }
               else
               {
                  Microsoft.Win32.RegistryKey adobe = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(String.Format(System.Globalization.CultureInfo.InvariantCulture, "SOFTWARE\\Adobe\\Photoshop\\{0:F1}", version));
                  if(adobe != null)
                  {
                     path = adobe.GetValue("ApplicationPath").ToString() + "Photoshop.exe";
                     adobe.Close();
                  }
               }

               if(!String.IsNullOrEmpty(path) && File.Exists(path))
               {
                  return path;
               }
            }
         }
         catch
         { }

         return null;
      }

      /// <summary>
      /// Exports the image as a 16-bit TIFF and opens it in the configured external editor. Errors
      /// from the export or from starting the process are shown with the editor label.
      /// </summary>
      private void _ExportImageItem_ItemClick(object sender, ItemClickEventArgs e)
      {
         // With no usable editor configured, the user is asked for one first. The export stops if
         // a valid one is still missing.
         if(String.IsNullOrEmpty(Settings.Default.ExternalEditorPatch) || !File.Exists(Settings.Default.ExternalEditorPatch))
         {
            this._ExternalEditorItem_ItemClick(null, null);

            if(String.IsNullOrEmpty(Settings.Default.ExternalEditorPatch) || !File.Exists(Settings.Default.ExternalEditorPatch))
            {
               return;
            }
         }

         try
         {
            // A cancelled or failed export stops here without starting the editor.
            if(!this.ExportSaveAs())
            {
               return;
            }

            // Opens the exported TIFF, using the path the export dialog just returned.
            new Process
            {
               StartInfo =
                  {
                     FileName = Settings.Default.ExternalEditorPatch,
                     Arguments = "\"" + this._ExportSaveFileDialog.FileName + "\"",
                     UseShellExecute = false,
                     CreateNoWindow = true
                  }
            }.Start();
         }
         catch(Exception ex)
         {
            XtraMessageBox.Show(ex.Message, Language.Current.ExternalEditorLabel);
         }
      }
   }
}

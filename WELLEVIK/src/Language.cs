/*
 * Holds every user-interface string of the application in one serializable object, with English
 * text filled in by its constructor, and keeps one current language for the whole process. The
 * static constructor builds an English default and loads every file in the Language folder under
 * Program.Path into Languages. It then sets the thread's UI culture. Assigning Current, directly
 * or through Set, swaps the object that CurrentDataBind exposes, raises LanguageChangedEvent and
 * then switches the calling thread's UI culture. Save and FromFile write and read a Language as
 * XML through XmlSerializer, and the culture comes from the file name rather than from the XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using System.Threading;
using System.Globalization; 


namespace WELLEVIK
{
    /// <summary>
    /// Equality and hashing go only by LanguageName, so two objects with the same display name
    /// count as one language in Languages even if their cultures or texts differ.
    /// </summary>
    [Serializable()]
    public class Language
    {
        #region Static Data

        /// <summary>
        /// оберта за указателите към събитията които се правят при смяната на езика
        /// </summary>
        private static EventHandler handlerList;

        //On language changed event 
        public static event EventHandler LanguageChangedEvent
        {
            // Synchronized on a static accessor locks on the Language type object, so concurrent
            // subscribe and unsubscribe calls run one at a time and no handler combination is lost
            // between them.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { handlerList += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { handlerList -= value; }
        }

        /// <summary>
        /// Runs once, the first time Language is used, so Program.Path is read at that moment and
        /// the Language folder is scanned only once per process. An exception that escapes it, for
        /// example from listing the folder, surfaces as TypeInitializationException, and the type
        /// then stays unusable for the rest of the process.
        /// </summary>
        static Language() 
        {
            // _Current starts as the built-in English object, which is never placed in Languages,
            // because LoadLanguages adds only objects read from files.
            _Current = new Language();
            // The binding source wraps a separate default object, not _Current, and points at the
            // current language only after the Current setter first runs. The empty data member
            // binds controls to the object's own properties.
            CurrentDataBind = new BindingSource(new Language(), "");
            // Must exist before LoadLanguages runs, because that method adds to it.
            Languages = new List<Language>();
            LoadLanguages();

            // _Current is still the fresh default here, so this always sets "en". It affects only
            // the thread that triggered the static constructor; other threads keep their own UI
            // culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Language.Current.UICulture); 
        }

        /// <summary>
        /// Backing field for Current, written only by the static constructor and the Current
        /// setter.
        /// </summary>
        private static Language _Current;
        /// <summary>
        /// Data source for control bindings to the language strings; its DataSource is replaced on
        /// each assignment to Current.
        /// </summary>
        public static BindingSource CurrentDataBind;
        /// <summary>
        /// Languages read from disk, unique by LanguageName, in the order Directory.GetFiles
        /// returned their files; it stays empty when the folder is missing.
        /// </summary>
        public static List<Language> Languages;

        #endregion


        /// <summary>
        /// Sets the built-in English text for every property. XmlSerializer also runs this
        /// constructor before reading a file, so any element a language file leaves out keeps the
        /// English text set here.
        /// </summary>
        public Language()
        {
            // Overwritten from the file name in LoadLanguages; "en" survives only on objects that
            // never pass through that step, such as the built-in default or a result of FromFile
            // used directly.
            UICulture = "en";
            LanguageName = "English";

            OpenImageLabel = "Open image";
            OpenImageTip = "You can drag and drop images from Windows Explorer into the application.";
            SaveImageLabel = "Save image";
            // An empty string, as used for many tips here, is written as an empty element. When it
            // is read back it stays empty rather than falling back to the English text.
            SaveImageTip = "";
            SaveImageAsLabel = "Save As...";
            RotateRightLabel = "Rotate to the right";
            RotateRightTip = "";
            RotateLeftLabel = "Rotate to the left";
            RotateLeftTip = "";
            FlipHorizontalLabel = "Flip horizontal";
            FlipHorizontalTip = "";
            FlipVerticalLabel = "Flip vertical";
            FlipVerticalTip = "";
            StartSeriesProcessLabel = "Start series process";
            StartSeriesProcessTip = "";
            StartSeriesProcessTipDemo = "Series processing is not available in Home version.";
            NextSeriesLabel = "Next image";
            NextSeriesTip = "Save the current image and load the next.";
            StopSeriesLabel = "Stop series process";
            StopSeriesTip = "";
            BatchLabel = "Batch";
            BatchProcessLabel = "Batch process";
            BatchProcessTip = "";
            BatchProcessTipDemo = "Batch processing is not available in Home version.";
            MonitorProfileLabel = "Monitor color profile";
            MonitorProfileOnLabel = "Monitor color profile: On";
            MonitorProfileOffLabel = "Monitor color profile: Off";
            MonitorProfileTip = "";
            ResetDockPanelsLabel = "Reset dock panels";
            ResetDockPanelsTip = "";
            LanguageLabel = "User interface language";
            LanguageTip = "";
            SendEmailLabel = "Send email";
            SendEmailTip = "";

            PresetsLabel = "Presets";
            HistoryLabel = "History";
            NavigatorLabel = "Navigator";
            HistogramLabel = "Histogram";
            LightLabel = "Light";
            ColorLabel = "Color";
            MasksLabel = "Masks";

            OKLabel = "OK";
            CancelLabel = "Cancel";

            BrightnessLabel = "Brightness";
            LightsBrightnessLabel = "Lights Brightness";
            LightsBrightnessTip = "";
            ContrastLabel = "Contrast";
            HighlightsLabel = "Highlights";
            HighlightProtectionLabel = "Highlight Protection";
            ShadowsLabel = "Shadows";
            MidtoneContrastLabel = "Midtone Contrast";
            LightsMidtoneContrastLabel = "Lights Midtone Contrast";
            LightsMidtoneContrastTip = "";
            MicrodetailsLabel = "Microdetails";
            LightsMicrodetailsLabel = "Lights Microdetails";
            LightsMicrodetailsTip = "";
            MicrocontrastLabel = "Microcontrast";
            BlackLabel = "Black";
            SharpeningLabel = "Sharpening";
            SaturationLabel = "Saturation";
            LightsSaturationLabel = "Lights Saturation";
            LightsSaturationTip = "";
            HueLabel = "Hue";
            LightsHueLabel = "Lights Hue";
            LightsHueTip = "";
            RedLabel = "Red";
            LightsRedLabel = "Lights Red";
            LightsRedTip = "";
            GreenLabel = "Green";
            LightsGreenLabel = "Lights Green";
            LightsGreenTip = "";
            BlueLabel = "Blue";
            LightsBlueLabel = "Lights Blue";
            LightsBlueTip = "";
            WarmthLabel = "Warmth";
            LightsWarmthLabel = "Lights Warmth";
            LightsWarmthTip = "";
            WhiteBalanceLabel = "White Balance";
            // The line breaks are embedded as \n characters, and each pair gives an empty line
            // between the three sentences of the tip.
            WhiteBalanceTip = "Right click  in the main window to cancel set white balance.\n\nDouble click to reset the white balance.\n\nThis option also changes the white balance in the lights area.";
            LightsWhiteBalanceLabel = "Lights White Balance";
            LightsWhiteBalanceTip = "Right click  in the main window to cancel set white balance.\n\nDouble click to reset the white balance.";

            SourceImagesLabel = "Source";
            DestinationImagesLabel = "Destination";
            DirectoryLabel = "Directory";
            SourceDirectoryTip = "";
            DestinationDirectoryTip = "";
            DestinationDirectoryButtonTip = "The same as the source";
            ImageFormatLabel = "Image format";
            SourceImageFormatTip = "";
            DestinationImageFormatTip = "";
            ExposuresLabel = "Exposures";
            ExposuresTip = "";
            AlignmentLabel = "Alignment";
            AlignmentTip = "";
            DeghostingLabel = "Deghosting";
            DeghostingTip = "Deghosting and noise reduction";
            PanoramaModeLabel = "Panorama mode";
            PanoramaModeTip = "";
            SizeReductionLabel = "Size reduction";
            SizeReductionTip = "";
            NoiseReductionInRawLabel = "Noise reduction in RAW";
            NoiseReductionInRawTip = "";
            QualityLabel = "Quality";
            QualityTip = "Image quality";
            ConvertToSRGBLabel = "Convert to sRGB";
            ConvertToSRGBTip = "Convert image to the sRGB IEC61966-2.1 color space (useful to upload at the Internet)";

            StartLabel = "Start";
            StopLabel = "Stop";
            CloseLabel = "Close";
            BatchProcessStopQuestion = "Do you want to stop the batch processing?";
            BatchProcessAbortQuestion = "Batch processing is running. Are you sure you want to quit?";
            // {0} and {1} are composite-format placeholders. If this text is passed to
            // string.Format with two arguments, a translation must keep both indices, because an
            // index such as {2} makes that call throw FormatException.
            BatchProcessCompletedMessage = "Batch processing completed.\r\nGenerated images {0}, errors {1}";

            SeriesLabel = "Series";
            SeriesProcessLabel = "Series process";
            SeriesProcessStopQuestion = "Do you want to stop the series processing?";
            SeriesProcessAbortQuestion = "Series processing is running. Are you sure you want to quit?";
            SeriesProcessPauseQuestion = "Series processing is running. Do you want to pause the series processing?";
            SeriesProcessCompletedMessage = "Series processing completed.";
            BatchAndSeriesProcessesAbortQuestion = "Batch and series processing is running. Are you sure you want to quit?";

            SourceDirectoryIsEmptyMessage = "There isn't any proper file in the source directory.";
            WrongNumberOfFilesMessage = "Wrong number of files.";
            WrongImageSizeMessage = "Wrong image size";
            UndefinedErrorMessage = "Undefined error.";
            NotEnoughMemoryMessage = "Not enough memory.";
            ErrorReadingImageMessage = "Error reading image.";

            AlignmentImagesLabel = "Alignment images";
            AlignmentImagesTip = "";
            DeghostingAndNoiseReductionLabel = "Deghosting and noise reduction";
            DeghostingAndNoiseReductionTip = "";
            RegisteredToText = "Registered to";
            CreateImageLabel = "Create image";
            SaveImageQuestion = "Would you like to save current image?";
            ImageQualityLabel = "Image quality";
            BestQualityLabel = "Best";
            HighQualityLabel = "High";
            MediumQualityLabel = "Medium";
            LowQualityLabel = "Low";
            OtherQualityLabel = "Other";
            InitializingLabel = "Initializing";
            LoadingImageLabel = "Loading image";
            LoadingImagesLabel = "Loading images";
            AligningImagesLabel = "Aligning images";
            AnalyzingImagesLabel = "Analyzing images";
            MergingImagesLabel = "Merging images";
            ToneMappingLabel = "Tone mapping";
            SavingImageLabel = "Saving image";

            PresetLabel = "Preset";
            PresetNameLabel = "Preset name";
            NewPresetLabel = "New preset";
            NewPresetTip = "";
            UpdatePresetLabel = "Update preset";
            UpdatePresetTip = "";
            DeletePresetLabel = "Delete preset";
            DeletePresetTip = "";
            RestoreFromDefaultLabel = "Restore from default";
            RestoreFromDefaultTip = "";
            PresetNameAlredyExistsMessage = "The name already exists.";
            ThumbnailsLabel = "Thumbnails";
            ThumbnailsTip = "";
            DefaultPresetLabel = "Default";
            DramaticPresetLabel = "Dramatic";
            InteriorPresetLabel = "Interior";
            LDRPresetLabel = "LDR";
            NaturalPresetLabel = "Natural";
            NeutralPresetLabel = "Neutral";
            NightPresetLabel = "Night";
            SoftPresetLabel = "Soft";

            RegistrationLabel = "Registration";
            UserNameLabel = "User name";
            LicenseKeyLabel = "License key";
            InvalidLicenseKeyMessage = "Invalid license key.";
            ClosingApplicationLabel = "Closing application";

            ColorSpaceForRAWLabel = "Color space for RAW";
            ColorSpaceForRAWTip = "The output color space in the RAW converter.";
            AboutLabel = "About";
            AboutTip = "";

            BaseImageLabel = "Base image";
            MaskLabel = "Mask";
            MaskNameLabel = "Mask name";
            NewMaskLabel = "New mask";
            NewMaskTip = "";
            CopyMaskLabel = "Copy mask";
            CopyMaskTip = "";
            ClearMaskLabel = "Clear mask";
            ClearMaskTip = "";
            DeleteMaskLabel = "Delete mask";
            DeleteMaskTip = "";
            BrushLabel = "Brush";
            BrushTip = "";
            PaintBucketLabel = "Paint Bucket";
            PaintBucketTip = "";
            IntelligentSelectionLabel = "Intelligent selection";
            IntelligentSelectionTip = "";
            ShowSelectionLabel = "Show selection";
            ShowSelectionTip = "";
            EnableMaskLabel = "Enable";
            EnableMaskTip = "";
            InvertMaskLabel = "Invert mask";
            InvertMaskTip = "";

            CurvesLabel = "Curves";
            AllChannelsLabel = "All channels";
            AllChannelsTip = "";
            RedChannelLabel = "Red channel";
            RedChannelTip = "";
            GreenChannelLabel = "Green channel";
            GreenChannelTip = "";
            BlueChannelLabel = "Blue channel";
            BlueChannelTip = "";
            ResetCurrentChannelLabel = "Reset current channel";
            ResetCurrentChannelTip = "";
            ResetAllChannelsLabel = "Reset all channels";
            ResetAllChannelsTip = "";

            VignetteLabel = "Vignette";
            VignetteAmountLabel = "Amount";
            VignetteAmountTip = "";
            VignetteMidpointLabel = "Midpoint";
            VignetteMidpointTip = "";

            ExportImageLabel = "Edit image in external editor";
            ExportImageTip = "";

            ExternalEditorLabel = "External editor";
            ExternalEditorPathLabel = "External editor path...";

            ColorProfileLabel = "Color profile";

            SourceDirectoryNotExistMessage = "Source directory does not exist.";
            DestinationDirectoryNotExistMessage = "Destination directory does not exist.";

            ImportPresetLabel = "Import preset";
            ImportPresetFromFileLabel = "Import preset from file...";
            ExportPresetLabel = "Export preset";
            ExportPresetToFileLabel = "Export preset to file...";

            DownloadLabel = "Download";
            RemindLaterLabel = "Remind later";
            SkipLabel = "Skip";
            SoftwareUpdateLabel = "Software update";
            SoftwareUpdateTip = "";

            ShutdownTheComputerLabel = "Shutdown the computer after processing";
            ShutdownTheComputerTip = "";
        }

        #region Public Properties

        /// <summary>
        /// Excluded from the XML, so a file never carries its own culture: LoadLanguages fills it
        /// from the file name and Save does not write it.
        /// </summary>
        [XmlIgnore()]
        public string UICulture { get; set; }

        /// <summary>
        /// The identity key for Equals, GetHashCode and the duplicate check in LoadLanguages; two
        /// files are listed separately only if this value differs.
        /// </summary>
        public string LanguageName { get; set; }

        /// <summary>
        /// Each string property below is one display text. Save writes it and FromFile reads it as
        /// an XML element named after the property, so the property names are the element names a
        /// language file must use.
        /// </summary>
        public string OpenImageLabel { get; set; }
        public string OpenImageTip { get; set; }
        public string SaveImageLabel { get; set; }
        public string SaveImageTip { get; set; }
        public string SaveImageAsLabel { get; set; }
        public string RotateRightLabel { get; set; }
        public string RotateRightTip { get; set; }
        public string RotateLeftLabel { get; set; }
        public string RotateLeftTip { get; set; }
        public string FlipHorizontalLabel { get; set; }
        public string FlipHorizontalTip { get; set; }
        public string FlipVerticalLabel { get; set; }
        public string FlipVerticalTip { get; set; }
        public string StartSeriesProcessLabel { get; set; }
        public string StartSeriesProcessTip { get; set; }
        public string StartSeriesProcessTipDemo { get; set; }
        public string NextSeriesLabel { get; set; }
        public string NextSeriesTip { get; set; }
        public string StopSeriesLabel { get; set; }
        public string StopSeriesTip { get; set; }
        public string BatchLabel { get; set; }
        public string BatchProcessLabel { get; set; }
        public string BatchProcessTip { get; set; }
        public string BatchProcessTipDemo { get; set; }
        public string MonitorProfileLabel { get; set; }
        public string MonitorProfileOnLabel { get; set; }
        public string MonitorProfileOffLabel { get; set; }
        public string MonitorProfileTip { get; set; }
        public string ResetDockPanelsLabel { get; set; }
        public string ResetDockPanelsTip { get; set; }
        public string LanguageLabel { get; set; }
        public string LanguageTip { get; set; }
        public string SendEmailLabel { get; set; }
        public string SendEmailTip { get; set; }

        public string PresetsLabel { get; set; }
        public string HistoryLabel { get; set; }
        public string NavigatorLabel { get; set; }
        public string HistogramLabel { get; set; }
        public string LightLabel { get; set; }
        public string ColorLabel { get; set; }
        public string MasksLabel { get; set; }

        public string OKLabel { get; set; }
        public string CancelLabel { get; set; }

        public string BrightnessLabel { get; set; }
        public string LightsBrightnessLabel { get; set; }
        public string LightsBrightnessTip { get; set; }
        public string ContrastLabel { get; set; }
        public string HighlightsLabel { get; set; }
        public string HighlightProtectionLabel { get; set; }
        public string ShadowsLabel { get; set; }
        public string MidtoneContrastLabel { get; set; }
        public string LightsMidtoneContrastLabel { get; set; }
        public string LightsMidtoneContrastTip { get; set; }
        public string MicrodetailsLabel { get; set; }
        public string LightsMicrodetailsLabel { get; set; }
        public string LightsMicrodetailsTip { get; set; }
        public string MicrocontrastLabel { get; set; }
        public string BlackLabel { get; set; }
        public string SharpeningLabel { get; set; }
        public string SaturationLabel { get; set; }
        public string LightsSaturationLabel { get; set; }
        public string LightsSaturationTip { get; set; }
        public string HueLabel { get; set; }
        public string LightsHueLabel { get; set; }
        public string LightsHueTip { get; set; }
        public string RedLabel { get; set; }
        public string LightsRedLabel { get; set; }
        public string LightsRedTip { get; set; }
        public string GreenLabel { get; set; }
        public string LightsGreenLabel { get; set; }
        public string LightsGreenTip { get; set; }
        public string BlueLabel { get; set; }
        public string LightsBlueLabel { get; set; }
        public string LightsBlueTip { get; set; }
        public string WarmthLabel { get; set; }
        public string LightsWarmthLabel { get; set; }
        public string LightsWarmthTip { get; set; }
        public string WhiteBalanceLabel { get; set; }
        public string WhiteBalanceTip { get; set; }
        public string LightsWhiteBalanceLabel { get; set; }
        public string LightsWhiteBalanceTip { get; set; }

        public string SourceImagesLabel { get; set; }
        public string DestinationImagesLabel { get; set; }
        public string DirectoryLabel { get; set; }
        public string SourceDirectoryTip { get; set; }
        public string DestinationDirectoryTip { get; set; }
        public string DestinationDirectoryButtonTip { get; set; }
        public string ImageFormatLabel { get; set; }
        public string SourceImageFormatTip { get; set; }
        public string DestinationImageFormatTip { get; set; }
        public string ExposuresLabel { get; set; }
        public string ExposuresTip { get; set; }
        public string AlignmentLabel { get; set; }
        public string AlignmentTip { get; set; }
        public string DeghostingLabel { get; set; }
        public string DeghostingTip { get; set; }
        public string PanoramaModeLabel { get; set; }
        public string PanoramaModeTip { get; set; }
        public string SizeReductionLabel { get; set; }
        public string SizeReductionTip { get; set; }
        public string NoiseReductionInRawLabel { get; set; }
        public string NoiseReductionInRawTip { get; set; }
        public string QualityLabel { get; set; }
        public string QualityTip { get; set; }
        public string ConvertToSRGBLabel { get; set; }
        public string ConvertToSRGBTip { get; set; }

        public string StartLabel { get; set; }
        public string StopLabel { get; set; }
        public string CloseLabel { get; set; }
        public string BatchProcessStopQuestion { get; set; }
        public string BatchProcessAbortQuestion { get; set; }
        public string BatchProcessCompletedMessage { get; set; }

        public string SeriesLabel { get; set; }
        public string SeriesProcessLabel { get; set; }
        public string SeriesProcessStopQuestion { get; set; }
        public string SeriesProcessAbortQuestion { get; set; }
        public string SeriesProcessPauseQuestion { get; set; }
        public string SeriesProcessCompletedMessage { get; set; }
        public string BatchAndSeriesProcessesAbortQuestion { get; set; }

        public string SourceDirectoryIsEmptyMessage { get; set; }
        public string WrongNumberOfFilesMessage { get; set; }
        public string WrongImageSizeMessage { get; set; }
        public string UndefinedErrorMessage { get; set; }
        public string NotEnoughMemoryMessage { get; set; }
        public string ErrorReadingImageMessage { get; set; }

        public string AlignmentImagesLabel { get; set; }
        public string AlignmentImagesTip { get; set; }
        public string DeghostingAndNoiseReductionLabel { get; set; }
        public string DeghostingAndNoiseReductionTip { get; set; }
        public string RegisteredToText { get; set; }
        public string CreateImageLabel { get; set; }
        public string SaveImageQuestion { get; set; }
        public string ImageQualityLabel { get; set; }
        public string BestQualityLabel { get; set; }
        public string HighQualityLabel { get; set; }
        public string MediumQualityLabel { get; set; }
        public string LowQualityLabel { get; set; }
        public string OtherQualityLabel { get; set; }
        public string InitializingLabel { get; set; }
        public string LoadingImageLabel { get; set; }
        public string LoadingImagesLabel { get; set; }
        public string AligningImagesLabel { get; set; }
        public string AnalyzingImagesLabel { get; set; }
        public string MergingImagesLabel { get; set; }
        public string ToneMappingLabel { get; set; }
        public string SavingImageLabel { get; set; }

        public string PresetLabel { get; set; }
        public string PresetNameLabel { get; set; }
        public string NewPresetLabel { get; set; }
        public string NewPresetTip { get; set; }
        public string UpdatePresetLabel { get; set; }
        public string UpdatePresetTip { get; set; }
        public string DeletePresetLabel { get; set; }
        public string DeletePresetTip { get; set; }
        public string RestoreFromDefaultLabel { get; set; }
        public string RestoreFromDefaultTip { get; set; }
        public string PresetNameAlredyExistsMessage { get; set; }
        public string ThumbnailsLabel { get; set; }
        public string ThumbnailsTip { get; set; }
        public string DefaultPresetLabel { get; set; }
        public string DramaticPresetLabel { get; set; }
        public string InteriorPresetLabel { get; set; }
        public string LDRPresetLabel { get; set; }
        public string NaturalPresetLabel { get; set; }
        public string NeutralPresetLabel { get; set; }
        public string NightPresetLabel { get; set; }
        public string SoftPresetLabel { get; set; }

        public string RegistrationLabel { get; set; }
        public string UserNameLabel { get; set; }
        public string LicenseKeyLabel { get; set; }
        public string InvalidLicenseKeyMessage { get; set; }
        public string ClosingApplicationLabel { get; set; }

        public string ColorSpaceForRAWLabel { get; set; }
        public string ColorSpaceForRAWTip { get; set; }
        public string AboutLabel { get; set; }
        public string AboutTip { get; set; }

        public string BaseImageLabel { get; set; }
        public string MaskLabel { get; set; }
        public string MaskNameLabel { get; set; }
        public string NewMaskLabel { get; set; }
        public string NewMaskTip { get; set; }
        public string CopyMaskLabel { get; set; }
        public string CopyMaskTip { get; set; }
        public string ClearMaskLabel { get; set; }
        public string ClearMaskTip { get; set; }
        public string DeleteMaskLabel { get; set; }
        public string DeleteMaskTip { get; set; }
        public string BrushLabel { get; set; }
        public string BrushTip { get; set; }
        public string PaintBucketLabel { get; set; }
        public string PaintBucketTip { get; set; }
        public string IntelligentSelectionLabel { get; set; }
        public string IntelligentSelectionTip { get; set; }
        public string ShowSelectionLabel { get; set; }
        public string ShowSelectionTip { get; set; }
        public string EnableMaskLabel { get; set; }
        public string EnableMaskTip { get; set; }
        public string InvertMaskLabel { get; set; }
        public string InvertMaskTip { get; set; }

        public string CurvesLabel { get; set; }
        public string AllChannelsLabel { get; set; }
        public string AllChannelsTip { get; set; }
        public string RedChannelLabel { get; set; }
        public string RedChannelTip { get; set; }
        public string GreenChannelLabel { get; set; }
        public string GreenChannelTip { get; set; }
        public string BlueChannelLabel { get; set; }
        public string BlueChannelTip { get; set; }
        public string ResetCurrentChannelLabel { get; set; }
        public string ResetCurrentChannelTip { get; set; }
        public string ResetAllChannelsLabel { get; set; }
        public string ResetAllChannelsTip { get; set; }

        public string VignetteLabel { get; set; }
        public string VignetteAmountLabel { get; set; }
        public string VignetteAmountTip { get; set; }
        public string VignetteMidpointLabel { get; set; }
        public string VignetteMidpointTip { get; set; }

        public string ExportImageLabel { get; set; }
        public string ExportImageTip { get; set; }

        public string ExternalEditorLabel { get; set; }
        public string ExternalEditorPathLabel { get; set; }

        public string ColorProfileLabel { get; set; }
        public string SourceDirectoryNotExistMessage { get; set; }
        public string DestinationDirectoryNotExistMessage { get; set; }

        public string ImportPresetLabel { get; set; }
        public string ImportPresetFromFileLabel { get; set; }
        public string ExportPresetLabel { get; set; }
        public string ExportPresetToFileLabel { get; set; }

        public string DownloadLabel { get; set; }
        public string RemindLaterLabel { get; set; }
        public string SkipLabel { get; set; }
        public string SoftwareUpdateLabel { get; set; }
        public string SoftwareUpdateTip { get; set; }

        public string ShutdownTheComputerLabel { get; set; }
        public string ShutdownTheComputerTip { get; set; }

        #endregion

        /// <summary>
        /// The current language
        /// </summary>
        public static Language Current
        {
            // Runs its steps in a fixed order: store the object, rebind, notify handlers, change
            // the culture. It runs all of them even when the same object is assigned again, so
            // handlers fire on every assignment.
            set
            {
                _Current = value;

                #region Set the DataBind object
                // Replacing the data source makes controls bound through CurrentDataBind read
                // their text from the newly assigned object.
                CurrentDataBind.DataSource = value;
                #endregion

                #region Raise LanguageChangedEvent
                    // With no subscribers handlerList is null, and invoking it would throw
                    // NullReferenceException.
                    if (handlerList != null)
                    {
                        // Handlers get null for both sender and EventArgs and run synchronously on
                        // the assigning thread before the UI culture below is changed, so a
                        // handler that reads CurrentUICulture still sees the old culture.
                        handlerList(null, null);
                    }
                #endregion

                // An unknown or malformed culture name taken from a file name makes CultureInfo
                // throw. The empty catch then leaves the thread culture unchanged, while the new
                // texts, binding and event have already taken effect.
                try
                {
                    // Only the calling thread is affected. For example, Set("de") changes Current
                    // for all code but changes CurrentUICulture only on the thread where Set ran.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(_Current.UICulture);
                }
                catch
                {
                }
            }
            get
            {
                return _Current;
            }
        }


        public override bool Equals(object obj)
        {
            // String.Equals compares ordinally and case-sensitively, so "English" and "english"
            // count as different languages. LanguageName must not be null here, or this throws
            // NullReferenceException.
            return obj is Language && LanguageName.Equals(((Language)obj).LanguageName);
        }

        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, so objects that are equal also produce equal
            // hash codes.
            return LanguageName.GetHashCode();
        }
        
        //Load installed languages
        private static void LoadLanguages()
        {
            // The folder is the Language subfolder of Program.Path, joined with a literal
            // backslash.
            string languagesPath = Program.Path + @"\Language";

            // A missing folder leaves Languages empty, so Set finds nothing and Current stays the
            // built-in English object.
            if (!System.IO.Directory.Exists(languagesPath))
            {
                return;
            }
            else
            {
                // Every file in the folder is tried, whatever its extension. A file that is not a
                // valid serialized Language makes FromFile return null and is skipped.
                string[] fileNames = System.IO.Directory.GetFiles(languagesPath);
                Language language;

                System.IO.FileInfo fileInfo;
                foreach (string fileName in fileNames)
                {
                    // An exception for one file is swallowed, so the remaining files are still
                    // loaded.
                    try
                    {
                        language = FromFile(fileName);
                        // Contains uses the overridden Equals, so a later file with a LanguageName
                        // already seen is ignored. Which of two such files wins depends on the
                        // order GetFiles returned them.
                        if (language != null && !Languages.Contains(language))
                        {
                            fileInfo = new System.IO.FileInfo(fileName);
                            // The culture is the file name without its last extension,
                            // lower-cased: "PT-BR.xml" becomes "pt-br", and "de.lang.xml" becomes
                            // "de.lang". It is set after the duplicate check, so culture plays no
                            // part in that check.
                            language.UICulture = fileInfo.Name.Substring(0,fileInfo.Name.Length - fileInfo.Extension.Length).ToLower();
                            Languages.Add(language);
                        }
                    }
                    catch 
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Searches Languages in order for an exact, case-sensitive match on UICulture. Loaded
        /// cultures are lower-case, so Set("de") matches a file named de.xml but Set("DE") does
        /// not. With no match, Current, the binding and the culture stay as they were and no event
        /// fires.
        /// </summary>
        public static void Set(string culture)
        {
            foreach (Language language in Languages)
			{
                if (language.UICulture == culture)
                {
                    // Goes through the Current setter, so rebinding, the event and the culture
                    // change all happen here. The break stops at the first entry with that
                    // culture, for example de.xml before de.txt when both load with different
                    // LanguageName values.
                    Current = language;
                    break;
                }
			}
        }

        /// <summary>
        /// Writes this language as indented UTF-16 XML. UICulture is not written, so the target
        /// file name decides the culture when the file is loaded again. A failure is thrown on to
        /// the caller.
        /// </summary>
        public void Save(string fileName)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Language));
            try
            {
                // If the writer cannot be created, the outer catch throws that on without
                // writing anything.
                XmlTextWriter xmlTextWriter = new XmlTextWriter(fileName, System.Text.Encoding.Unicode);
                // Indentation adds only line breaks and spaces between elements, not inside their
                // text, so FromFile reads the same values back.
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                try
                {
                    // Writes each public read/write property as an element named after it,
                    // skipping UICulture.
                    xmlSerializer.Serialize(xmlTextWriter, this);
                }
                catch
                {
                    // A bare throw rethrows the same exception with its original stack trace.
                    throw;
                }
                finally
                {
                    // Runs on success and on failure, flushing the writer and releasing the file;
                    // after a failed Serialize the file can be left with partial content.
                    xmlTextWriter.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null both for a missing file and for content that fails to deserialize, so
        /// callers must test the result, as LoadLanguages does.
        /// </summary>
        public static Language FromFile(string fileName)
        {
            Language language = null;
            if (System.IO.File.Exists(fileName))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Language));
                XmlTextReader xmlReader = new XmlTextReader(fileName);
                // With no resolver, external DTDs and entities that the file refers to are not
                // fetched while it is read.
                xmlReader.XmlResolver = null;
                try
                {
                    // XmlSerializer first runs the parameterless constructor and then applies the
                    // elements found in the file, so the result keeps the English text for every
                    // element the file lacks and has UICulture "en".
                    language = (Language)xmlSerializer.Deserialize(xmlReader);
                }
                catch 
                {
                }
                finally
                {
                    // Closing in finally releases the file handle whether or not deserialization
                    // succeeded.
                    xmlReader.Close();
                }
            }
            return language;
        }
    }
}

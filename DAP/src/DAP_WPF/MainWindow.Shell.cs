using System.IO;
using System.Windows;
using System.Windows.Interop;
using DAP;
using DAP.Services;
using DAP_WPF.Services;
using MelbeRa.DesignStudio.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using Refit;
using WhiteLabeling;
using ZALRERIO.Api.DAPClient;
using ZALRERIO.Dto.Enums;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PatternResponses;
using ZALRERIO.Telemetry;
using Localization = DAP.Localization;

namespace DAP_WPF
{
    public partial class MainWindow
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly AuthenticationManager _authenticationManager;

        /// <summary>
        /// The authentication manager gets this window before anything is loaded or navigated, so
        /// it already holds it when the page first sends tokens.
        /// </summary>
        public MainWindow(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            ZALRERIOTelemetry = serviceProvider.GetRequiredService<ZALRERIOTelemetry>();
            _authenticationManager = serviceProvider.GetRequiredService<AuthenticationManager>();
            _authenticationManager.SetMainWindow(this);

            InitializeComponent();
            Title = WhiteLabelHelper.TitleText;
            ApplyToolbarTranslations();

            // The window handle exists only from SourceInitialized on; before that
            // WindowInteropHelper returns a zero handle, so the protection policy cannot be
            // applied earlier.
            SourceInitialized += async (sender, e) => await ApplyScreenCapturePolicyAsync();
            // These are async lambda handlers, so an exception they let through goes straight to
            // the dispatcher; InitializeWebViewAsync catches and reports its own errors.
            Loaded += async (sender, e) => await InitializeWebViewAsync();
        }

        public ZALRERIOTelemetry ZALRERIOTelemetry { get; }

        private void TrackException(Exception ex, Dictionary<string, string> properties, string methodName)
        {
            ZALRERIOTelemetry.TrackException(ex, properties, methodName);
        }

        #region Start

        /// <summary>
        /// Asks the server whether screen capture is allowed and protects the window when it is not.
        /// </summary>
        private async Task ApplyScreenCapturePolicyAsync()
        {
            IScreenCaptureManager screenCaptureManager = _serviceProvider.GetRequiredService<IScreenCaptureManager>();
            // Awaited first, so the policy is applied only after the server has answered.
            await screenCaptureManager.CheckScreenCaptureAllowedAsync();
            screenCaptureManager.ApplyProtectionPolicy(new WindowInteropHelper(this).Handle);
        }

        /// <summary>
        /// Opens the DAP Next page in the web view, hands it DAPNextBridge as the host object "DAPNextBridge",
        /// and runs the dispatch registry on the queries it posts.
        /// </summary>
        private async Task InitializeWebViewAsync()
        {
            try
            {
                await WebView.EnsureCoreWebView2Async();
                CoreWebView2 webView2 = WebView.CoreWebView2;
                // The host object and the message handler are in place before Navigate, so the
                // page can reach both from its first load.
                webView2.AddHostObjectToScript("DAPNextBridge", new DAPNextBridge(webView2, this, _serviceProvider, _authenticationManager));
                // Each posted string is a query such as "edit/AB12/0"; parsing it and reporting
                // its errors are left to DispatchRegistry.
                webView2.WebMessageReceived += async (sender, e) =>
                    await DispatchRegistry.RunDispatchAsync(e.TryGetWebMessageAsString(), webView2, this, _serviceProvider);
                webView2.Navigate(WhiteLabelHelper.DAPNextUrl);
            }
            catch (Exception ex)
            {
                // A failure here leaves the web view without a page; telemetry gets the exception
                // without extra properties and the user sees its message.
                TrackException(ex, null, nameof(InitializeWebViewAsync));
                MessageBox.Show(this, ex.Message, Localization.LanguageManager.GetMessagesString("Title.Error", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Ribbon

        /// <summary>
        /// Translates the header of each ribbon group, looked up by the group's name.
        /// </summary>
        private void ApplyRibbonGroupTranslations()
        {
            foreach (Fluent.RibbonTabItem tab in MainRibbon.Tabs)
            {
                foreach (Fluent.RibbonGroupBox group in tab.Groups)
                {
                    // The key is "Ribbon." plus the group's Name; the current header is the
                    // fallback, so a group without a translation keeps its text.
                    group.Header = Localization.LanguageManager.GetApplicationString("Ribbon." + group.Name, (string)group.Header);
                }
            }
        }

        /// <summary>
        /// Fills the Button Size menu with the size presets, translated.
        /// </summary>
        private void UpdateButtonSizePreviewTranslations()
        {
            // Cleared first so that calling this again does not add every preset twice.
            TbButtonSize.Items.Clear();
            foreach (QatButtonSizePreset preset in Enum.GetValues(typeof(QatButtonSizePreset)))
            {
                // One item per enum value, in enum order; the key is "ButtonSize." plus the
                // value's name, and Tag lets the chosen item carry its preset.
                TbButtonSize.Items.Add(new Fluent.MenuItem
                {
                    Header = Localization.LanguageManager.GetApplicationString("ButtonSize." + preset, preset.ToString()),
                    Tag = preset
                });
            }
        }

        #endregion

        #region Patterns

        /// <summary>
        /// Opens a temporary pattern of the design studio in a drawing window.
        /// </summary>
        public async Task OpenTemporaryPatternAsync(int temporaryPatternId, string description, string patternType)
        {
            IDesignStudioApi designStudioApi = _serviceProvider.GetRequiredService<IDesignStudioApi>();
            byte[] pattern = GetResponse(await designStudioApi.GetTemporaryPatternAsync(temporaryPatternId)).PatternInfo;
            // Without a description the title is built from type and id, e.g. type "Door" and id
            // 42 give "Door 42".
            ShowDrawingForm(pattern, string.IsNullOrEmpty(description) ? $"{patternType} {temporaryPatternId}" : description);
        }

        /// <summary>
        /// Opens one version of a temporary pattern of the design studio in a drawing window.
        /// </summary>
        public async Task OpenTemporaryPatternVersionAsync(int temporaryPatternId, int temporaryPatternDataId, string description)
        {
            IDesignStudioApi designStudioApi = _serviceProvider.GetRequiredService<IDesignStudioApi>();
            byte[] pattern = GetResponse(await designStudioApi.GetTemporaryPatternVersionAsync(temporaryPatternId, temporaryPatternDataId)).PatternInfo;
            // Without a description the title is built from both ids, e.g. 42 and 7 give "42 (7)".
            ShowDrawingForm(pattern, string.IsNullOrEmpty(description) ? $"{temporaryPatternId} ({temporaryPatternDataId})" : description);
        }

        /// <summary>
        /// Opens the part's pattern from the design studio: in a new drawing window, or into the open one.
        /// </summary>
        public async Task EditPatternAsync(string partNumber, int partId, EnEditPattern operation)
        {
            IDesignStudioApi designStudioApi = _serviceProvider.GetRequiredService<IDesignStudioApi>();
            // Only ImportPatterIntoExisting loads into the open window; every other operation
            // opens a new one. The part number becomes the title.
            await OpenPatternAsync(designStudioApi.GetPatternAsync(partNumber), partNumber, operation == EnEditPattern.ImportPatterIntoExisting);
        }

        public Task ImportPatternIntoNewAsync(string partNumber)
        {
            return EditPatternAsync(partNumber, 0, EnEditPattern.ImportPatternIntoNew);
        }

        public void UpdateUnitOfMeasure(EnUnitOfMeasurement unitOfMeasurement)
        {
            // Metric sets SessionUseMetricUnits; every other unit clears it.
            PartsDesignControl.Operation.RoundedRectangleSettings.SessionUseMetricUnits = unitOfMeasurement == EnUnitOfMeasurement.Metric;
        }

        /// <summary>
        /// Opens the pattern the request returns in a drawing window, titled with the given title or else the pattern's name.
        /// </summary>
        internal async Task OpenPatternAsync(Task<ApiResponse<Result<GetPatternResponse>>> request, string title, bool intoExisting = false)
        {
            GetPatternResponse pattern = GetResponse(await request);
            // A title that is null, empty or only whitespace falls back to the pattern's name.
            ShowDrawingForm(pattern.PatternInfo, string.IsNullOrWhiteSpace(title) ? pattern.PatternName : title, intoExisting);
        }

        /// <summary>
        /// The response of a successful API call; otherwise throws with the server's error message.
        /// </summary>
        private static T GetResponse<T>(ApiResponse<Result<T>> response)
        {
            // This fails both on an HTTP error and on a 2xx response whose body is missing or not
            // marked successful; past this check Content is not null.
            if (!response.IsSuccessStatusCode || response.Content?.Success != true)
            {
                throw new InvalidOperationException(response.GetAnyErrorMessage());
            }

            return response.Content.Response;
        }

        /// <summary>
        /// Shows the XPL pattern in a drawing window: a new one, or the last one opened when intoExisting (a new one if none is open).
        /// </summary>
        private void ShowDrawingForm(byte[] xpl, string title, bool intoExisting = false)
        {
            // OpenForms lists open Windows Forms windows in the order they were opened, so
            // LastOrDefault is the most recently opened drawing window.
            DrawingForm drawingForm = intoExisting ? System.Windows.Forms.Application.OpenForms.OfType<DrawingForm>().LastOrDefault() : null;
            drawingForm ??= new DrawingForm();
            if (!drawingForm.LoadPattern(xpl, title))
            {
                // Only a window that was never shown is disposed, which is a newly created one; a
                // window the user already has open stays open.
                if (!drawingForm.Visible)
                {
                    drawingForm.Dispose();
                }

                // Nothing is shown here; the exception is left for the caller to report.
                throw new InvalidDataException($"The pattern '{title}' could not be read.");
            }

            // Activate after Show brings a window that was already open to the front.
            drawingForm.Show();
            drawingForm.Activate();
        }

        #endregion
    }
}

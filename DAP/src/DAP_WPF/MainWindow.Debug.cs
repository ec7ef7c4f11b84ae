/*
 * Debug panel for the main window: clicking the status element shows the dialog and rebuilds its
 * telemetry text, and the close button or an overlay click collapses it again. The telemetry tab
 * reads the Application Insights client held in ZALRERIOTelemetry, and the copy buttons read
 * cached tokens from _authenticationManager, decoding the JWT into a report when asked. A shared
 * copy routine puts text on the clipboard and briefly swaps the clicked button's caption for a
 * result message. Helpers derive a feature's display name, category, description and debug info,
 * falling back to fixed text or type names when a value is missing or reading it throws.
 */
using System.Reflection;
using ZALRERIO.Telemetry;

namespace DAP_WPF
{
    public partial class MainWindow
    {
        #region Menu.DevTools

        /// <summary>
        /// Updates the Telemetry tab in the debug panel with all Application Insights context properties.
        /// Shows User, Session, Device, Component, Operation, Location, and Cloud context.
        /// </summary>
        private void UpdateTelemetryTab()
        {
            // Any exception while reading the client context is tracked, and the panel then shows
            // the error message instead of the report.
            try
            {
                // Only update if the debug panel exists
                if (DebugTelemetryText == null)
                {
                    // Returning here leaves whatever the panel showed before untouched.
                    return;
                }

                // The report is built in full and assigned once at the end, so a failure partway
                // through never leaves a half-written report in the panel.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" APPLICATION INSIGHTS TELEMETRY");
                sb.AppendLine("==================================");
                // Millisecond precision lets two refreshes made close together be told apart.
                sb.AppendLine($" Updated: {DateTime.Now:HH:mm:ss.fff}");
                sb.AppendLine();

                // The null-conditional covers both a null telemetry object and a null client;
                // either case takes the else branch.
                if (ZALRERIOTelemetry?.TelemetryClient != null)
                {
                    var client = ZALRERIOTelemetry.TelemetryClient;

                    // User Context
                    sb.AppendLine(" USER CONTEXT (sent with every event)");
                    sb.AppendLine("--------------------------------------");
                    // Each unset context value falls back to "(not set)", so every field keeps its
                    // own line.
                    sb.AppendLine($"  AuthenticatedUserId : {client.Context.User.AuthenticatedUserId ?? "(not set)"}");
                    sb.AppendLine($"  User.Id             : {client.Context.User.Id ?? "(not set)"}");
                    sb.AppendLine($"  User.AccountId      : {client.Context.User.AccountId ?? "(not set)"}");
                    sb.AppendLine();

                    // Session Context
                    sb.AppendLine(" SESSION CONTEXT");
                    sb.AppendLine("------------------");
                    sb.AppendLine($"  Session.Id          : {client.Context.Session.Id ?? "(not set)"}");
                    // IsFirst is a nullable bool, so ?.ToString() yields null when it is unset and
                    // the fallback applies.
                    sb.AppendLine($"  Session.IsFirst     : {client.Context.Session.IsFirst?.ToString() ?? "(not set)"}");
                    sb.AppendLine();

                    // Component Context
                    sb.AppendLine(" COMPONENT CONTEXT");
                    sb.AppendLine("--------------------");
                    sb.AppendLine($"  Component.Version   : {client.Context.Component.Version ?? "(not set)"}");
                    sb.AppendLine();

                    // Device Context
                    sb.AppendLine(" DEVICE CONTEXT");
                    sb.AppendLine("-----------------");
                    sb.AppendLine($"  OperatingSystem     : {client.Context.Device.OperatingSystem ?? "(not set)"}");
                    sb.AppendLine($"  Device.Id           : {client.Context.Device.Id ?? "(not set)"}");
                    sb.AppendLine($"  Device.Type         : {client.Context.Device.Type ?? "(not set)"}");
                    sb.AppendLine();

                    // Operation Context (for correlation)
                    sb.AppendLine(" OPERATION CONTEXT (request correlation)");
                    sb.AppendLine("------------------------------------------");
                    sb.AppendLine($"  Operation.Id        : {client.Context.Operation.Id ?? "(not set)"}");
                    sb.AppendLine($"  Operation.Name      : {client.Context.Operation.Name ?? "(not set)"}");
                    sb.AppendLine($"  Operation.ParentId  : {client.Context.Operation.ParentId ?? "(not set)"}");
                    sb.AppendLine($"  SyntheticSource     : {client.Context.Operation.SyntheticSource ?? "(not set)"}");
                    sb.AppendLine();

                    // Location Context
                    sb.AppendLine(" LOCATION CONTEXT");
                    sb.AppendLine("-------------------");
                    sb.AppendLine($"  Location.Ip         : {client.Context.Location.Ip ?? "(not set)"}");
                    sb.AppendLine();

                    // Cloud Context
                    sb.AppendLine(" CLOUD / CONNECTION");
                    sb.AppendLine("---------------------");
                    // The key goes through MaskKey instead of being printed in full.
                    sb.AppendLine($"  InstrumentationKey  : {MaskKey(client.InstrumentationKey)}");
                    sb.AppendLine($"  Cloud.RoleName      : {client.Context.Cloud.RoleName ?? "(not set)"}");
                    sb.AppendLine($"  Cloud.RoleInstance  : {client.Context.Cloud.RoleInstance ?? "(not set)"}");
                    // IsEnabled is read at the moment of the refresh, so a later change only shows
                    // after the dialog is opened again.
                    sb.AppendLine($"  IsEnabled           : {client.IsEnabled()}");
                    sb.AppendLine();

                    // Global Properties
                    sb.AppendLine(" GLOBAL PROPERTIES");
                    sb.AppendLine("--------------------");
                    // An empty dictionary prints "(none)" instead of leaving the section blank.
                    if (client.Context.GlobalProperties.Count != 0)
                    {
                        foreach (KeyValuePair<string, string> prop in client.Context.GlobalProperties)
                        {
                            // The key is left-aligned and padded to 20 characters, the width of
                            // the fixed labels above, so "Env" is followed by 17 spaces. Longer
                            // keys are not cut.
                            sb.AppendLine($"  {prop.Key,-20} : {prop.Value}");
                        }
                    }
                    else
                    {
                        sb.AppendLine("  (none)");
                    }
                }
                else
                {
                    sb.AppendLine(" ZALRERIOTelemetry or TelemetryClient is NULL");
                    sb.AppendLine("Telemetry is not initialized.");
                }

                DebugTelemetryText.Text = sb.ToString();
            }
            catch (Exception ex)
            {
                TrackException(ex, null, "UpdateTelemetryTab");
                // Guarded again because this branch sets the text directly and must not throw a
                // second time when the panel element is absent.
                if (DebugTelemetryText != null)
                {
                    DebugTelemetryText.Text = $"Telemetry tab error: {ex.Message}";
                }
            }
        }

        /// <summary>
        /// Masks an API key for display, showing only the first 4 and last 4 characters.
        /// </summary>
        private static string MaskKey(string? key)
        {
            // Null and empty keys get the same placeholder as the other unset fields.
            if (string.IsNullOrEmpty(key))
            {
                return "(not set)";
            }

            // With 8 or fewer characters, the first four plus the last four would show the whole
            // key, so a fixed mask is returned instead.
            if (key.Length <= 8)
            {
                return "****";
            }

            // The range operators take the first four and last four characters, so "ABCDEFGHIJ"
            // becomes "ABCD...GHIJ".
            return key[..4] + "..." + key[^4..];
        }

        /// <summary>
        /// Gets the actual command name for a feature, with fallback logic
        /// </summary>
        private string GetActualCommandName(DAP.Feature.IFeature feature, List<string> buttonMappings, List<string> menuMappings)
        {
            // Reading CommandName is wrapped because the getter may throw; a throw is tracked and
            // the control-name fallbacks run.
            try
            {
                // First try to get from the feature itself
                string commandName = feature.CommandName;
                // The literal "Unknown Command" counts as missing, just like null or empty.
                if (!string.IsNullOrEmpty(commandName) && commandName != "Unknown Command")
                {
                    return commandName;
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, null, "GetActualCommandName");
            }

            // Fall back to converting control name
            if (buttonMappings.Any())
            {
                // Only the first mapping is used, with a trailing parenthesised suffix and the
                // whitespace before it removed: "BtnExport (Ribbon)" becomes "BtnExport", then
                // "Export".
                string controlName = System.Text.RegularExpressions.Regex.Replace(buttonMappings.First(), @"\s*\([^)]+\)$", "");
                return ConvertControlNameToCommand(controlName);
            }

            // Menu mappings are consulted only when there are no button mappings.
            if (menuMappings.Any())
            {
                string controlName = System.Text.RegularExpressions.Regex.Replace(menuMappings.First(), @"\s*\([^)]+\)$", "");
                return ConvertControlNameToCommand(controlName);
            }

            // This is the last resort. Every "Feature" is removed from the type name, then a space
            // is put before each capital letter except the first: "ExportPdfFeature" becomes
            // "Export Pdf", while "PDFExport" becomes "P D F Export".
            return System.Text.RegularExpressions.Regex.Replace(feature.GetType().Name.Replace("Feature", ""), @"(?<!^)([A-Z])", @" $1");
        }

        /// <summary>
        /// Converts a control name to a readable command name
        /// </summary>
        private string ConvertControlNameToCommand(string controlName)
        {
            // Prefixes are tested in this order and matching is case-sensitive, so "MenuOpen"
            // gives "Open" while "menuOpen" comes back unchanged. A name that is exactly a prefix
            // gives an empty string.
            if (controlName.StartsWith("Menu"))
            {
                return controlName.Substring(4);
            }
            else if (controlName.StartsWith("Btn"))
            {
                return controlName.Substring(3);
            }
            else if (controlName.StartsWith("Button"))
            {
                return controlName.Substring(6);
            }
            else if (controlName.StartsWith("Ctx"))
            {
                return controlName.Substring(3);
            }
            else
            {
                return controlName;
            }
        }

        /// <summary>
        /// Gets the command name for a feature
        /// </summary>
        private string GetFeatureCommandName(DAP.Feature.IFeature feature)
        {
            try
            {
                // Unlike GetActualCommandName, this falls back only on null; an empty string or
                // "Unknown Command" is returned as is.
                return feature.CommandName ?? feature.GetType().Name.Replace("Feature", "");
            }
            catch (Exception ex)
            {
                // The tracked properties record the function name together with the command name
                // value.
                TrackException(ex, new Dictionary<string, string>{
                {"Function","GetFeatureCommandName"},{"feature.CommandName", feature.CommandName }
                }, "GetFeatureCommandName");
                return feature.GetType().Name.Replace("Feature", "");
            }
        }

        /// <summary>
        /// Gets the category for a feature
        /// </summary>
        private string GetFeatureCategory(DAP.Feature.IFeature feature)
        {
            try
            {
                // A null category becomes "Unknown" while a throw becomes "Error", so callers can
                // tell a missing value from a failed read.
                return feature.Category ?? "Unknown";
            }
            catch (Exception ex)
            {
                TrackException(ex, new Dictionary<string, string>{
                {"Function","GetFeatureCategory"},{"feature.CategoryName", feature.Category }
                }, "GetFeatureCategory");
                return "Error";
            }
        }

        /// <summary>
        /// Gets the description for a feature
        /// </summary>
        private string GetFeatureDescription(DAP.Feature.IFeature feature)
        {
            try
            {
                // As with the category, null and a thrown exception produce different placeholder
                // texts.
                return feature.Description ?? "No description available";
            }
            catch (Exception ex)
            {
                TrackException(ex, new Dictionary<string, string>{
                {"Function","GetFeatureDescription"},{"feature.Description", feature.Description }
                }, "GetFeatureDescription");
                return "Error retrieving description";
            }
        }

        /// <summary>
        /// Gets debug info for a feature
        /// </summary>
        private string GetFeatureDebugInfo(DAP.Feature.IFeature feature)
        {
            try
            {
                // Null debug info gets a placeholder, and an exception's message is shown in place
                // of the info.
                return feature.GetDebugInfo() ?? "No debug info available";
            }
            catch (Exception ex)
            {
                TrackException(ex, null, "GetFeatureDebugInfo");
                return $"Error: {ex.Message}";
            }
        }

        /// <summary>
        /// Handles StatusSystem element click
        /// </summary>
        private void StatusSystem_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The dialog is made visible first and the telemetry tab refreshed after, so its
            // content and timestamp match this opening; the tab is refreshed nowhere else in this
            // code.
            DebugDialog.Visibility = System.Windows.Visibility.Visible;
            UpdateTelemetryTab();
        }

        /// <summary>
        /// Handles debug panel close button click
        /// </summary>
        private void DebugPanelClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseDebugDialog();
        }

        /// <summary>
        /// Copies JWT Token to clipboard
        /// </summary>
        private void CopyJWTTokenButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The null-conditional chain yields null when there is no manager or no cached tokens,
            // and the copy routine then reports "No JWT Token".
            CopyTokenToClipboard(sender, _authenticationManager?.GetCachedTokens()?.JWTToken, "JWT");
        }

        /// <summary>
        /// Copies Refresh Token to clipboard
        /// </summary>
        private void CopyRefreshTokenButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CopyTokenToClipboard(sender, _authenticationManager?.GetCachedTokens()?.RefreshToken, "Refresh");
        }

        /// <summary>
        /// Copies all decoded JWT token information to clipboard
        /// </summary>
        private void CopyAllTokenInfoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When decoding yields null, the label produces the feedback " No All Token Info
            // Token".
            CopyTokenToClipboard(sender, BuildDecodedTokenInfo(), "All Token Info");
        }

        /// <summary>
        /// Builds a formatted string with all decoded JWT token fields
        /// </summary>
        private string BuildDecodedTokenInfo()
        {
            // The tokens are fetched once and reused for the checks, the decoding and the raw dump
            // below.
            ZALRERIO.Dto.Models.Responses.JwtResponses.AuthTokens? tokens = _authenticationManager?.GetCachedTokens();
            // The ?. covers both a null token object and a null or empty JWT string.
            if (string.IsNullOrEmpty(tokens?.JWTToken))
            {
                return null;
            }

            try
            {
                System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                // A string that is not in JWT form returns null here instead of throwing during
                // parsing.
                if (!handler.CanReadToken(tokens.JWTToken))
                {
                    return null;
                }

                // ReadJwtToken decodes the header and payload without checking the signature or
                // the lifetime, so expired tokens are still shown.
                System.IdentityModel.Tokens.Jwt.JwtSecurityToken jwt = handler.ReadJwtToken(tokens.JWTToken);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendLine("========================================");
                sb.AppendLine("       DECODED TOKEN INFORMATION");
                sb.AppendLine("========================================");
                sb.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss} (local)");
                sb.AppendLine($"App Version: {Assembly.GetExecutingAssembly().GetName().Version}");
                sb.AppendLine();

                // Auth state
                sb.AppendLine("--- AUTHENTICATION ---");
                sb.AppendLine($"Authenticated: {_authenticationManager?.IsAuthenticated ?? false}");
                sb.AppendLine($"Username: {_authenticationManager?.CurrentUserName ?? "N/A"}");
                // ValidTo and IssuedAt are UTC values, and the token reports DateTime.MinValue for
                // them when the claim is absent. The next line converts the expiry to local time.
                sb.AppendLine($"Token Expiry (UTC): {jwt.ValidTo:yyyy-MM-dd HH:mm:ss}");
                sb.AppendLine($"Token Expiry (Local): {jwt.ValidTo.ToLocalTime():yyyy-MM-dd HH:mm:ss}");
                sb.AppendLine($"Issued At (UTC): {jwt.IssuedAt:yyyy-MM-dd HH:mm:ss}");
                sb.AppendLine($"Token ID (jti): {jwt.Id ?? "N/A"}");
                sb.AppendLine($"Issuer: {jwt.Issuer ?? "N/A"}");
                sb.AppendLine($"Audiences: {string.Join(", ", jwt.Audiences)}");
                sb.AppendLine();

                // Identity claims
                sb.AppendLine("--- IDENTITY ---");
                // Identity claims are looked up in this fixed order. Only the first claim of each
                // type is printed, and absent types are skipped without a line.
                string[] identityClaims = new[] { "UserId", "FullName", "UserEmailAddress", "CompanyName", "CustomerId", "SubscriptionId", "name", "preferred_username", "email", "sub" };
                foreach (string claimType in identityClaims)
                {
                    System.Security.Claims.Claim? claim = jwt.Claims.FirstOrDefault(c => c.Type == claimType);
                    if (claim != null)
                    {
                        sb.AppendLine($"{claimType}: {claim.Value}");
                    }
                }
                sb.AppendLine();

                // Roles
                sb.AppendLine("--- ROLES / PERMISSIONS ---");
                // Roles are matched by the short type "role" or by any URI-style type ending in
                // "/role", then listed sorted by value.
                List<System.Security.Claims.Claim> roleClaims = jwt.Claims.Where(c => c.Type == "role" || c.Type.EndsWith("/role")).ToList();
                if (roleClaims.Any())
                {
                    foreach (System.Security.Claims.Claim roleClaim in roleClaims.OrderBy(r => r.Value))
                    {
                        sb.AppendLine($"  {roleClaim.Value}");
                    }
                }
                else
                {
                    sb.AppendLine("  (none)");
                }
                sb.AppendLine();

                // All claims
                sb.AppendLine("--- ALL CLAIMS ---");
                // Every claim is listed here sorted by type, so the identity and role claims above
                // appear a second time.
                foreach (System.Security.Claims.Claim claim in jwt.Claims.OrderBy(c => c.Type))
                {
                    sb.AppendLine($"  {claim.Type}: {claim.Value}");
                }
                sb.AppendLine();

                // Header
                sb.AppendLine("--- JWT HEADER ---");
                // Header values are objects and are printed through their ToString.
                foreach (KeyValuePair<string, object> header in jwt.Header)
                {
                    sb.AppendLine($"  {header.Key}: {header.Value}");
                }
                sb.AppendLine();

                sb.AppendLine("--- RAW JWT TOKEN ---");
                // The raw token and refresh token are appended verbatim, so the copied text
                // contains both in full.
                sb.AppendLine(tokens.JWTToken);
                sb.AppendLine();

                sb.AppendLine("--- RAW REFRESH TOKEN ---");
                sb.AppendLine(tokens.RefreshToken ?? "N/A");

                return sb.ToString();
            }
            catch
            {
                // Any failure while decoding or formatting returns null, which the copy routine
                // treats as nothing to copy.
                return null;
            }
        }

        /// <summary>
        /// Common copy logic: set clipboard, show feedback
        /// </summary>
        private void CopyTokenToClipboard(object sender, string token, string label)
        {
            try
            {
                // A null or empty value leaves the clipboard unchanged and reports "No {label}
                // Token".
                if (!string.IsNullOrEmpty(token))
                {
                    // Clipboard.SetText can throw when another process holds the clipboard; the
                    // catch then reports " Copy Failed".
                    System.Windows.Clipboard.SetText(token);
                    ShowButtonFeedback(sender, $" {label} Copied!");
                }
                else
                {
                    ShowButtonFeedback(sender, $" No {label} Token");
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, null, "CopyTokenToClipboard");
                ShowButtonFeedback(sender, " Copy Failed");
            }
        }

        /// <summary>
        /// Provide button text feedback after copy operation
        /// </summary>
        private void ShowButtonFeedback(object sender, string message)
        {
            // Senders that are not buttons get no visual feedback, though the copy has already
            // happened.
            if (sender is System.Windows.Controls.Button button)
            {
                // The current content is captured so the timer can restore it two seconds after
                // the message replaces it.
                object originalContent = button.Content;
                button.Content = message;

                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(2)
                };
                timer.Tick += (s, args) =>
                {
                    button.Content = originalContent;
                    // The timer stops itself in its first tick, so the restore runs once.
                    timer.Stop();
                };
                timer.Start();
            }
        }

        /// <summary>
        /// Handles clicking on the debug dialog overlay
        /// </summary>
        private void DebugOverlay_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click on the overlay closes the dialog in the same way as the close button.
            CloseDebugDialog();
        }

        /// <summary>
        /// Collapsed removes the dialog from layout. The telemetry text stays as it is until the
        /// next opening refreshes it.
        /// </summary>
        private void CloseDebugDialog()
        {
            DebugDialog.Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion
    }
}

global using System;
global using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace WhiteLabeling
{
    public static class WhiteLabelHelper
    {
        /// <summary>
        /// Cache for the deserialized settings; it stays null until `Variables` is first read.
        /// </summary>
        private static WhiteLabelingVariables? _variables;
        public static WhiteLabelingVariables Variables
        {
            get
            {
                // The embedded resource's bytes are decoded as UTF-8 and deserialized only while
                // the cache is empty, so later reads return the same object.
                if (_variables == null)
                    _variables = JsonConvert.DeserializeObject<WhiteLabelingVariables>(System.Text.Encoding.UTF8.GetString(WhiteLabeling.Resources.variables));

                return _variables!;
            }
        }

        public static int ApplicationId
        {
            get
            {
                return Variables.ApplicationId;
            }
        }

        public static string TitleText
        {
            get
            {
                return Variables.Title;
            }
        }
        public static string CommonFiles
        {
            get
            {
                return Variables.CommonFiles;
            }
        }

        public static string Url
        {
            get
            {
                return Variables.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Variables.Url : "https://" + Variables.Url;
            }
        }
        public static string DAPNextUrl
        {
            get
            {
                // Same scheme rule as `Url`.
                return Variables.DAPNextUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Variables.DAPNextUrl : "https://" + Variables.DAPNextUrl;
            }
        }

        public static string WhiteLabelName
        {
            get
            {
                return Variables.WhiteLabelName;
            }
        }

        public static Icon Icon
        {
            get
            {
                // Branding images and the icon come from the compiled resources, not from the
                // JSON.
                return Resources.form;
            }
        }

        public static Bitmap Splash
        {
            get
            {
                return Resources.splash;
            }
        }

        public static Bitmap BannerLarge
        {
            get
            {
                return Resources.bannerlarge;
            }
        }
        public static Bitmap Banner
        {
            get
            {
                return Resources.banner;
            }
        }

        public static EnDAPEnvironment DAPEnvironment
        {
            get
            {
                // The comparison is exact and case-sensitive. "Prod" gives Production and "RC"
                // gives RC; any other value, including "prod" or null, gives Dev.
                return Variables.Environment == "Prod" ? WhiteLabeling.EnDAPEnvironment.Production : Variables.Environment == "RC" ? WhiteLabeling.EnDAPEnvironment.RC : WhiteLabeling.EnDAPEnvironment.Dev;
            }
        }

        /// <summary>
        /// Returns the raw environment string. Because this property shares the enum's name, code
        /// inside this class must write the enum type as WhiteLabeling.EnDAPEnvironment.
        /// </summary>
        public static string EnDAPEnvironment
        {
            get
            {
                return Variables.Environment;
            }
        }

        public static string ApiURL
        {
            get
            {
                return Variables.ApiURL;
            }
        }

        public static string AppInsightsKey
        {
            get
            {
                // A JSON null overrides the property initializer, so `??` still turns it into an
                // empty string.
                return Variables.AppInsightsKey ?? string.Empty;
            }
        }

        public static string Copyright
        {
            get
            {
                try
                {
                    var template = Variables?.Copyright;
                    // A null settings object or an empty or whitespace template yields an empty
                    // string.
                    if (string.IsNullOrWhiteSpace(template))
                        return string.Empty;

                    // If the configured copyright includes the {0} placeholder, replace with current year.
                    return string.Format(template, DateTime.Now.Year);
                }
                catch
                {
                    // Formatting errors also yield an empty string. For example, a template
                    // containing {1} or a lone { throws a FormatException. A template with {0}
                    // becomes the text with the current year in its place.
                    return string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Each JSON key maps to a property by the attribute's name. Keys missing from the JSON leave
    /// strings null, except for the two that default to empty.
    /// </summary>
    [Serializable]
    public class WhiteLabelingVariables
    {
        [JsonProperty("applicationId")]
        public int ApplicationId { get; set; }

        [JsonProperty("commonFiles")]
        public string CommonFiles { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("dapnexturl")]
        public string DAPNextUrl { get; set; }

        [JsonProperty("environment")]
        public string Environment { get; set; }

        [JsonProperty("whiteLabelName")]
        public string WhiteLabelName { get; set; }

        [JsonProperty("apiUrl")]
        public string ApiURL { get; set; }

        [JsonProperty("appInsightsKey")]
        public string AppInsightsKey { get; set; } = string.Empty;

        [JsonProperty("copyright")]
        public string Copyright { get; set; } = string.Empty;
    }

    /// <summary>
    /// The numbering starts at 1, so default(EnDAPEnvironment), which is 0, is not a named member.
    /// </summary>
    public enum EnDAPEnvironment
    {
        Dev = 1,
        RC = 2,
        Production = 3
    }



}

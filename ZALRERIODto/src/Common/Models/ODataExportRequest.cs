/*
 * Parses a raw OData query string and exposes its $count, $skiptoken, $filter and $orderby values
 * as Refit query properties. A value assigned through a setter takes precedence over the parsed
 * one.
 */
using System.Text.RegularExpressions;
using Refit;
using System.Web;

namespace ZALRERIO.Dto.Common.Models
{
    public class ODataExportRequest
    {
        private readonly System.Collections.Specialized.NameValueCollection _requestValues;
        /// <summary>
        /// Matches each ampersand not followed by a dollar sign, so "$filter=Name eq
        /// 'A&amp;B'&amp;$count=true" becomes "$filter=Name eq 'A%26B'&amp;$count=true". Parsing
        /// then splits only at OData options and decodes %26 back to &amp; inside the filter.
        /// </summary>
        private static readonly Regex _regex = new Regex("&(?!\\$)");
        private string _count;
        private string _skipToken;
        private string _filter;
        private string _orderby;
        private const string _ampersandEncoded = "%26";

        [AliasAs("$count")]
        public string Count
        {
            // An empty assigned value falls back to the parsed $count, lowercased, and then to
            // "false" when that is absent or empty.
            get => !string.IsNullOrEmpty(_count) ? _count :
                   !string.IsNullOrEmpty(_requestValues["$count"]) ? _requestValues["$count"].ToLower() : "false";

            set => _count = value;
        }


        [AliasAs("$skiptoken")]
        public string SkipToken
        {
            get => !string.IsNullOrEmpty(_skipToken) ? _skipToken :
                   _requestValues["$skiptoken"];
            set => _skipToken = value;
        }

        [AliasAs("$filter")]
        public string Filter
        {
            get => !string.IsNullOrEmpty(_filter) ? _filter :
                   _requestValues["$filter"];
            set => _filter = value;
        }

        [AliasAs("$orderby")]
        public string OrderBy
        {
            get => !string.IsNullOrEmpty(_orderby) ? _orderby :
                   _requestValues["$orderby"];
            set => _orderby = value;
        }

        public ODataExportRequest(string odataRequest)
        {
            odataRequest = _regex.Replace(odataRequest, _ampersandEncoded);
            _requestValues = HttpUtility.ParseQueryString(odataRequest);
        }
    }
}

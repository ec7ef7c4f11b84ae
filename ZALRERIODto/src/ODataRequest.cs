/*
 * Parses a raw OData query string once in the constructor and exposes the $count, $skip,
 * $skiptoken, $top, $filter, $orderby and $select options as Refit query parameters named by
 * AliasAs. Each getter prefers a value assigned through its setter and otherwise reads the parsed
 * collection.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Refit;

namespace ZALRERIO.Dto
{
    public class ODataRequest
    {
        private readonly System.Collections.Specialized.NameValueCollection _requestValues;
        private static readonly Regex _regex = new Regex("&(?!\\$)");
        private string _count;
        private int? _skip;
        private string _skipToken;
        private int? _top;
        private string _filter;
        private string _orderby;
        private string _select;
        private const string _ampersandEncoded = "%26";

        public ODataRequest(string odataRequest)
        {
            // Encodes each & not followed by $ as %26, so an ampersand inside a value, such as a
            // filter on 'A&B', stays in that value instead of starting a new key.
            odataRequest = _regex.Replace(odataRequest, _ampersandEncoded);
            _requestValues = HttpUtility.ParseQueryString(odataRequest);
        }

        [AliasAs("$count")]
        public string Count
        {
            // An empty assigned value falls back to the parsed $count, lowercased, and then to
            // "false".
            get => !string.IsNullOrEmpty(_count) ? _count :
                   !string.IsNullOrEmpty(_requestValues["$count"]) ? _requestValues["$count"].ToLower() : "false";

            set => _count = value;
        }

        [AliasAs("$skip")]
        public int? Skip
        {
            // Unlike the string options, an assigned 0 wins because only null falls through. A
            // non-numeric parsed value such as "abc" makes int.Parse throw a FormatException.
            get => _skip ?? (!string.IsNullOrEmpty(_requestValues["$skip"]) ?
                             (int?)int.Parse(_requestValues["$skip"]) :
                             null);
            set => _skip = value;
        }

        [AliasAs("$skiptoken")]
        public string SkipToken
        {
            get => !string.IsNullOrEmpty(_skipToken) ? _skipToken :
                   _requestValues["$skiptoken"];
            set => _skipToken = value;
        }

        [AliasAs("$top")]
        public int? Top
        {
            // Follows the same rules as Skip.
            get => _top ?? (!string.IsNullOrEmpty(_requestValues["$top"]) ?
                            (int?)int.Parse(_requestValues["$top"]) :
                            null);
            set => _top = value;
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

        [AliasAs("$select")]
        public string Select
        {
            get => !string.IsNullOrEmpty(_select) ? _select :
                   _requestValues["$select"];
            set => _select = value;
        }
    }
}

/*
 * Extends the base response with an ExceptionOccured flag. Every constructor forwards to its
 * matching base constructor and leaves the flag false, so callers must set it themselves.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses
{
    public class AzFuncBaseResponse : BaseResponse
    {
        public bool ExceptionOccured { get; set; }
        public AzFuncBaseResponse() : base() { }

        public AzFuncBaseResponse(bool success) : base(success) { }

        public AzFuncBaseResponse(IEnumerable<string> modelStateErrorMessages) : base(modelStateErrorMessages) { }

        public AzFuncBaseResponse(string errorMessage) : base(errorMessage) { }

        public AzFuncBaseResponse(bool success, string errorMessage) : base(success, errorMessage) { }
    }
}

/*
 * Parameter attribute with no data, so only its presence carries meaning; at most one per
 * parameter.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class ApiPrimitiveParameterAttribute : Attribute
    {
        public ApiPrimitiveParameterAttribute() { }
    }
}

/*
 * Attribute for an interface or a method that carries an optional policy name and a role string;
 * one per target, not inherited.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ApiAuthorizeAttribute : Attribute
    {
        public ApiAuthorizeAttribute() { }
        public ApiAuthorizeAttribute(string policy) { Policy = policy; }
        public string Policy { get; set; }
        public string Roles { get; set; }
    }
}

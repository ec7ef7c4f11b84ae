/*
 * Declares account role names as string constants, each value equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ZALRERIOAccountClaimRoles : IDAPClaimRoles
    {
        public const string ZALRERIOAccountTransactionsView = "ZALRERIOAccountTransactionsView";
        public const string ZALRERIOAccountMakePaymentView = "ZALRERIOAccountMakePaymentView";
        public const string ZALRERIOAccountInvoicesView = "ZALRERIOAccountInvoicesView";
        /// <summary>
        /// DAPInvoices is the only area here with a Full name beside its View name; the others have
        /// View alone.
        /// </summary>
        public const string ZALRERIOAccountDAPInvoicesView = "ZALRERIOAccountDAPInvoicesView";
        public const string ZALRERIOAccountDAPInvoicesFull = "ZALRERIOAccountDAPInvoicesFull";
    }
}

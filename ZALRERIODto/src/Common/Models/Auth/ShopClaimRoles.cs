/*
 * Holds shop role names as string constants; apart from ShopView, each ends in Full, and every
 * value equals its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ShopClaimRoles : IDAPClaimRoles
    {
        public const string ShopView = "ShopView";
        public const string ShopAddToCartFull = "ShopAddToCartFull";
        public const string ShopCartApproverFull = "ShopCartApproverFull";
        public const string ShopCheckoutFull = "ShopCheckoutFull";
    }
}

// Stand-in for the outside application framework's shop addresses. The shop is a billing service
// that is not rebuilt here: its offer addresses lie on this machine.
namespace AbDefault.Helper;

using AbCommons.Models;
using AbDefault.Model.Pricing.Remote.Enums;
using System;

public static class DiscountAndUrlHelper {
    public const string BaseUrl = "http://localhost/";

    /// <summary>
    /// The address of the app's offer for the dialog; a negative discount is left out.
    /// </summary>
    public static string GetOfferUrl(AppInformation appInformation, Dialog dialog, int discount) {
        string url = BaseUrl + "offer?appId=" + appInformation.AppId + "&appName=" + Uri.EscapeDataString(appInformation.AppName) + "&promoTag=" + Uri.EscapeDataString(appInformation.PromoTag) + "&dialog=" + dialog;
        return discount < 0 ? url : url + "&discount=" + discount;
    }
}

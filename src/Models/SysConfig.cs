/*
 * Holds the partner and credential codes and builds every gateway address. Each address joins the
 * configured base address, "/partners/", the partner code and the call's own path. Where a call
 * names an order, its id becomes the last path segment.
 */
using System.Configuration;

namespace asp.net.Models
{
    public class SysConfig
    {
        /// <summary>
        /// Both codes are read once, when the class is first used, and SignUtil hashes them into
        /// every sign.
        /// </summary>
        public static readonly string PartnerCode = ConfigurationManager.AppSettings["PartnerCode"];
        public static readonly string CredentialCode = ConfigurationManager.AppSettings["CredentialCode"];

        // Every call of the gateway lies under the partner's own path of its base address.
        private static string PartnerApi(string partner, string path)
        {
            // GatewayUrl is read again on each call, unlike the two codes. With base B and partner
            // P1, ExchangeRateApi gives B/partners/P1/exchange_rate.
            return ConfigurationManager.AppSettings["GatewayUrl"] + "/partners/" + partner + path;
        }

        public static string ExchangeRateApi(string partner)
        {
            return PartnerApi(partner, "/exchange_rate");
        }

        public static string CheckOrdersAPI(string partner)
        {
            return PartnerApi(partner, "/orders");
        }

        /// <summary>
        /// The id is appended unchanged, so an id containing '/' or '?' would change the path or
        /// start the query early, before AddSignToUri adds its own '?'.
        /// </summary>
        public static string QueryOrderStatusAPI(string partner, string orderId)
        {
            return PartnerApi(partner, "/orders/" + orderId);
        }

        public static string QueryDailyTransactionsAPI(string partner)
        {
            return PartnerApi(partner, "/transactions");
        }

        public static string PCQrCodeApi(string partner, string orderId)
        {
            return PartnerApi(partner, "/qrcode_orders/" + orderId);
        }

        public static string H5AlipayPaymentAPI(string partner, string orderId)
        {
            return PartnerApi(partner, "/h5_orders/" + orderId);
        }

        public static string CreateJSAPIPaymentOrderAPI(string partner, string orderId)
        {
            return PartnerApi(partner, "/jsapi_orders/" + orderId);
        }

        public static string RetailMicroPayApo(string partner, string orderId)
        {
            return PartnerApi(partner, "/micropay_orders/" + orderId);
        }
    }
}

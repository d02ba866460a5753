/*
 * Each static method calls a payment gateway endpoint whose URL comes from SysConfig, parses the
 * JSON reply with JObject.Parse and turns chosen fields into a string. That string is an HTML
 * fragment joined with <br>, a single value such as the rate or QR image, or a signed redirect
 * link. The methods keep no shared state and can be called in any order. QueryOrderStatus chains
 * two requests, taking an order id from the order list before asking for that order's status. The
 * order-creating methods PUT a hand-built JSON body under a new random order id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Net;
using System.Text;
using System.IO;

namespace asp.net.Models
{
    public class AllFunctions
    {
        public static string ExchangeRate()
        {
            string result_pull =  HttpUtil.Get(SysConfig.ExchangeRateApi("PARTNER_CODE"));

            // JObject.Parse throws on a body that is not JSON, so a gateway error page surfaces as
            // an exception rather than a null rate.
            dynamic exchange_rate = JObject.Parse(result_pull);

            var result = exchange_rate.wechat_rate;
            return result;
        }

        public static string QueryOrderStatus()
        {
            // The status is queried for the partner's newest order, the first of its order list.
            dynamic orders = JObject.Parse(HttpUtil.Get(SysConfig.CheckOrdersAPI("PARTNER_CODE")));
            // Reading data[0] fails when the list is empty, so this method needs at least one
            // existing order.
            string order_id = orders.data[0].order_id;

            string result_pull = HttpUtil.Get(SysConfig.QueryOrderStatusAPI("PARTNER_CODE", order_id));

            dynamic jsonObj = JObject.Parse(result_pull);

            // Concatenating dynamic members with strings builds the text at runtime; total_fee and
            // currency are joined with no space between them.
            string result =
            "Order Description (订单简介): " +
            jsonObj.order_description + "<br>State (状态): " +
            jsonObj.result_code + "<br>Channel (频道): " +
            jsonObj.channel + "<br>Fee (费用): " +
            jsonObj.total_fee + jsonObj.currency;

            return result;
        }

        public static string CheckOrders()
        {
            string result_pull = HttpUtil.Get(SysConfig.CheckOrdersAPI("PARTNER_CODE"));

            dynamic jsonObj = JObject.Parse(result_pull);

            // Only the first element of data is shown, so every other order in the reply is
            // ignored.
            string result =
                    "Create time (创建时间): " +
                    jsonObj.data[0].create_time +
                    "<br>Partner (合作人): " +
                    jsonObj.data[0].partner_name +
                    "<br>Channel (频道): " +
                    jsonObj.data[0].channel +
                    "<br>Total Fee (总共的费用): " +
                    jsonObj.data[0].total_fee +
                    jsonObj.data[0].currency +
                    "<br>Order Id (订单号): " +
                    jsonObj.data[0].order_id;


            return result;
        }

        public static string QueryDailyTransactions()
        {

            // This is the one call that builds its signed query and does its own HTTP request here
            // instead of going through HttpUtil.
            string TargetUrl = SysConfig.QueryDailyTransactionsAPI("PARTNER_CODE");

            string nonceStr = SignUtil.GenerateRandomStr(8);

            string timeStr = SignUtil.GetTimeStamp();

            string sign = SignUtil.GetSign(timeStr, nonceStr);

            // The date is taken in UTC, so a caller east of Greenwich gets the previous day early
            // in the morning; at 07:00 local in UTC+8 on the 2nd, the query asks for the 1st.
            string today = DateTime.Now.ToUniversalTime().ToString("yyyyMMdd");

            // The query must carry the same time and nonce_str that went into the sign, because
            // they are generated once above and reused here.
            string api = TargetUrl +
                "?date=" + today +
                "&nonce_str=" + nonceStr +
                "&time=" + timeStr +
                "&sign=" + sign;


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(api);
            request.ContentType = "application/json;charset=utf-8";
            // HttpWebRequest throws WebException for non-success status codes, so an HTTP error
            // never reaches the JSON parsing below.
            var httpResponse = (HttpWebResponse)request.GetResponse();
            // The null check turns a missing response stream into an exception here instead of a
            // failure later inside StreamReader.
            StreamReader readStream = new StreamReader(httpResponse.GetResponseStream() ?? throw new NoNullAllowedException(), Encoding.UTF8);
            string result_pull;
            try
            {
                result_pull = readStream.ReadToEnd();
            }
            finally
            {
                // The finally block closes both the reader and the response even if reading fails,
                // which releases the connection.
                readStream.Close();
                httpResponse.Close();
            }
            dynamic jsonObj = JObject.Parse(result_pull);

            string result =
                "Number of Order (订单数量): " +
                jsonObj.order_count +
                "<br>Number of Transaction (交易数量): " +
                jsonObj.transaction_count +
                "<br>Result (结果信息): " +
                jsonObj.result_code +
                "<br>Number of Refund (退款数量): " +
                jsonObj.refund_count;

            return result;
        }


        public static string CreateQRCodePayment()
        {

            // The order id is the partner prefix, a dash and ten uppercased random characters, so
            // each call creates a new order.
            string orderno = "PARTNER_CODE" + "-" + SignUtil.GenerateRandomStr(10).ToUpper();
            // The body uses single-quoted JSON, which the Newtonsoft parser accepts.
            string order =
                "{'description':'DEVELOPER TEST'," +
                "'price':1,'currency':'USD'," +
                "'channel':'Wechat'," +
                "'operator':'dev01'}";

            string result_pull = HttpUtil.Put(order, SysConfig.PCQrCodeApi("PARTNER_CODE", orderno));

            dynamic jsonObj = JObject.Parse(result_pull);

            // Only the qrcode_img field is returned, so the order id of the new order is
            // discarded.
            return jsonObj.qrcode_img;
        }

        public static string AlipayH5PaymentPage()
        {

            string random_order_id = "PARTNER_CODE" + "-" + SignUtil.GenerateRandomStr(10).ToUpper();
            string order =
                "{'description':'test'," +
                "'price':'1','currency':'USD'," +
                "'channel':'Alipay'," +
                "'operator':'dev01'}";

            string result_pull = HttpUtil.Put(order, SysConfig.H5AlipayPaymentAPI("PARTNER_CODE", random_order_id));

            dynamic jsonObj = JObject.Parse(result_pull);

            //build redirect link
            string timeStr = SignUtil.GetTimeStamp();
            // The redirect signature uses a 30-character nonce, unlike the 8-character one in
            // QueryDailyTransactions.
            string nonceStr = SignUtil.GenerateRandomStr(30);
            string sign = SignUtil.GetSign(timeStr, nonceStr);

            // The redirect target is percent-encoded so that its own ?, = and the appended order
            // id stay inside the single redirect parameter instead of splitting the outer query
            // string.
            string redirect_url = jsonObj.pay_url+
                                //global redirect url, success or failure
                                "?"+"redirect=https%3A%2F%2Fwww.your_domain.com%2Fsuccess.php%3Forder_id%3D" +
                                //order number
                                jsonObj.order_id +
                                //time
                                "&time=" + timeStr + "&nonce_str=" + nonceStr +
                                //signature
                                "&sign=" + sign;
            return redirect_url;
        }

        public static string WechatJSAPIPaymentPage()
        {
            string random_order_id = "PARTNER_CODE" + "-" + SignUtil.GenerateRandomStr(10).ToUpper();
            string order =
                "{'description':'test'," +
                "'price':'1','currency':'USD'," +
                "'channel':'Wechat'," +
                "'operator':'dev01'}";

            // This follows the same flow as AlipayH5PaymentPage, differing only in the channel and
            // the SysConfig endpoint used.
            string result_pull = HttpUtil.Put(order, SysConfig.CreateJSAPIPaymentOrderAPI("PARTNER_CODE", random_order_id));

            dynamic jsonObj = JObject.Parse(result_pull);

            //build redirect link
            string timeStr = SignUtil.GetTimeStamp();
            string nonceStr = SignUtil.GenerateRandomStr(30);
            string sign = SignUtil.GetSign(timeStr, nonceStr);

            string link =  jsonObj.pay_url +
                        //global redirect url, success or failure
                        "?redirect=https%3A%2F%2Fwww.your_domain.com%2Fsuccess.php%3Forder_id%3D" +
                        //order number
                        jsonObj.order_id +
                        //time
                        "&time=" + timeStr + "&nonce_str=" + nonceStr +
                        //signature
                        "&sign=" + sign;
            return link;
        }

        public static string RetailMicropay(string authcode)
        {
            string random_order = "PARTNER_CODE" + "-" + SignUtil.GenerateRandomStr(10).ToUpper();

            // JsonConvert.ToString with a single-quote delimiter escapes authcode, so a quote
            // inside the scanned code cannot end the string early and change the JSON body.
            string order_data =
                "{'description':'DEVELOPER TEST'," +
                "'price':1,'currency':'USD'," +
                "'auth_code':" + JsonConvert.ToString(authcode, '\'') + "," +
                "'device_id':'DEVELOPER01'}";

            string result_pull = HttpUtil.Put(order_data, SysConfig.RetailMicroPayApo("PARTNER_CODE", random_order));

            dynamic jsonObj = JObject.Parse(result_pull);

            // The result_code of the reply is shown as the state, so the caller reads success or
            // failure from this text alone.
            string result =
                "Order Description (订单简介): " +
                jsonObj.order_description + "<br>Total Fee (总费用): " +
                jsonObj.total_fee + jsonObj.currency + "<br>Channel (频道): " +
                jsonObj.channel + "<br>State (状态): " +
                jsonObj.result_code;

            return result;
        }
    }
}

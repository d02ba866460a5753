/*
 * Runs xUnit tests against the local site, fetching each page synchronously through one shared
 * HttpClient and checking the text with substrings or regular expressions. Several tests first
 * open a page that places an order, then read that order back through another page. They therefore
 * depend on the gateway keeping earlier orders for the run.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Each test opens a page of the running site (./run.sh test), which calls the stand-in gateway.
public class PageTests
{
    static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    /// <summary>
    /// .Result blocks until the body arrives. A status that is not a success throws, so a broken
    /// page fails the test with an exception rather than an assertion.
    /// </summary>
    static string Get(string path) => Client.GetStringAsync(path).Result;

    /// <summary>
    /// Takes the digits after the bilingual label. If the label is missing, the group is empty and
    /// int.Parse throws.
    /// </summary>
    static int OrdersToday() =>
        int.Parse(Regex.Match(Get("Home/QueryDailyTransactions"), @"Number of Order \(订单数量\): (\d+)").Groups[1].Value);

    [Fact]
    public void HomePageOpens() => Assert.Contains("<h1>Payment Gateway Demo</h1>", Get(""));

    [Fact]
    public void AboutAndContactShowTheirMessages()
    {
        Assert.Contains("This is a Asp.net demo", Get("Home/About"));
        Assert.Contains("please contact us", Get("Home/Contact"));
    }

    [Fact]
    public void ExchangeRateShowsTheGatewayRate() => Assert.Contains("WeChat rate: 7.1", Get("Home/ExchangeRate"));

    [Fact]
    public void QueryOrderStatusShowsTheNewestOrder()
    {
        Get("Home/AlipayH5PaymentPage");
        // The status page is expected to show the order that the H5 page has just created as the
        // newest one.
        Assert.Contains("test<br>State (状态): CREATE_SUCCESS<br>Channel (频道): Alipay<br>Fee (费用): 1USD", Get("Home/QueryOrderStatus"));
    }

    [Fact]
    public void CreateQRCodePaymentShowsAQRCode() => Assert.Contains("<img src=\"data:image/png;base64,", Get("Home/CreateQRCodePayment"));

    [Theory]
    [InlineData("AlipayH5PaymentPage", "Alipay")]
    [InlineData("WechatJSAPIPaymentPage", "Wechat")]
    public void PaymentLinkOpensTheGatewayPayPage(string page, string channel)
    {
        // The href comes HTML-encoded inside the page, so entities such as &amp; are decoded
        // before the link is fetched.
        string link = WebUtility.HtmlDecode(Regex.Match(Get("Home/" + page), "<a href=\"([^\"]+)\">Pay").Groups[1].Value);
        Assert.Contains("by " + channel, Get(link));
    }

    [Fact]
    public void AlipayJSAPIPaymentPageOpens() => Assert.Contains("<h1>Alipay JSAPI Payment</h1>", Get("Home/AlipayJSAPIPaymentPage"));

    [Fact]
    public void CheckOrdersShowsTheNewestOrder()
    {
        // The id is taken from a URL-encoded parameter in the page, where '=' appears as %3D.
        string orderId = Regex.Match(Get("Home/AlipayH5PaymentPage"), @"order_id%3D(\w+)").Groups[1].Value;
        Assert.Contains("Order Id (订单号): " + orderId, Get("Home/CheckOrders"));
    }

    [Fact]
    public void QueryDailyTransactionsCountsTodaysOrders()
    {
        int before = OrdersToday();
        Get("Home/CreateQRCodePayment");
        // The check is for any growth rather than exactly one more order, so orders placed by
        // others between the two counts do not fail it.
        Assert.True(OrdersToday() > before);
    }

    [Fact]
    public void RetailMicropayPlacesAnAlipayOrder() =>
        Assert.Contains("Total Fee (总费用): 1USD<br>Channel (频道): Alipay", Get("Home/RetailMicropay?test=280000000000000000"));

    [Fact]
    public void RetailMicropayWithAnEmptyFieldShowsTheFormAlone()
    {
        // An empty field should give only the form, with no order details and so no Channel label.
        string page = Get("Home/RetailMicropay?test=");
        Assert.Contains("<form", page);
        Assert.DoesNotContain("Channel", page);
    }
}

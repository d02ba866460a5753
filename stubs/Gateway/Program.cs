// A stand-in for the partner's payment gateway, which can't be reached from here. It serves the paths
// that the site's SysConfig builds, checks every call's sign as SignUtil makes it, answers from what it
// is sent and keeps the orders in memory while it runs. No order is ever paid.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using QRCoder;

var app = WebApplication.Create(args);
var orders = new List<JObject>();
int orderCount = 0;

app.UseRouting();
app.Use(async (context, next) =>
{
    var query = context.Request.Query;
    string valid = $"{context.GetRouteValue("partner")}&{query["time"]}&{query["nonce_str"]}&{app.Configuration["CredentialCode"]}";
    if (Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(valid))) != query["sign"])
    {
        context.Response.StatusCode = 401;
        await context.Response.WriteAsJsonAsync(new { return_code = "INVALID_SIGN" });
        return;
    }
    await next();
});

List<JObject> PartnerOrders(string partner)
{
    lock (orders) return orders.Where(o => (string)o["partner"] == partner).Reverse().ToList();
}

JObject FindOrder(string partner, string id) => PartnerOrders(partner).FirstOrDefault(o => (string)o["order_id"] == id);

app.MapGet("/partners/{partner}/exchange_rate", () => Results.Json(new { wechat_rate = app.Configuration.GetValue<decimal>("WechatRate") }));

app.MapPut("/partners/{partner}/{kind}_orders/{id}", async (HttpContext context, string partner, string kind, string id) =>
{
    var body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
    string channel = (string)body["channel"];
    if (kind == "micropay")
    {
        // The auth code's first two digits tell its wallet.
        int.TryParse(((string)body["auth_code"] ?? "").PadRight(2)[..2], out int prefix);
        channel = prefix >= 10 && prefix <= 15 ? "Wechat" : prefix >= 25 && prefix <= 30 ? "Alipay" : null;
        if (channel == null)
            return Results.Json(new { return_code = "INVALID_AUTH_CODE" }, statusCode: 400);
    }
    var order = new JObject
    {
        ["return_code"] = "SUCCESS",
        ["result_code"] = kind == "micropay" ? "PAYING" : "CREATE_SUCCESS",
        ["partner"] = partner,
        ["partner_order_id"] = id,
        ["order_description"] = body["description"],
        ["channel"] = channel,
        ["total_fee"] = body["price"],
        ["currency"] = body["currency"],
        ["create_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
        ["order_id"] = DateTime.UtcNow.ToString("yyyyMMdd") + Interlocked.Increment(ref orderCount).ToString("D6")
    };
    string payUrl = $"{context.Request.Scheme}://{context.Request.Host}/partners/{partner}/pay/{order["order_id"]}";
    if (kind == "qrcode")
    {
        order["code_url"] = payUrl;
        order["qrcode_img"] = "data:image/png;base64," + Convert.ToBase64String(PngByteQRCodeHelper.GetQRCode(payUrl, QRCodeGenerator.ECCLevel.M, 5));
    }
    else if (kind != "micropay")
        order["pay_url"] = payUrl;
    lock (orders) orders.Add(order);
    return Results.Content(order.ToString(), "application/json");
});

app.MapGet("/partners/{partner}/pay/{id}", (string partner, string id, string redirect) =>
{
    var order = FindOrder(partner, id);
    if (order == null)
        return Results.NotFound();
    string E(object value) => WebUtility.HtmlEncode(value?.ToString());
    return Results.Content($"<h1>{E(order["order_description"])}</h1><p>{E(order["total_fee"])} {E(order["currency"])} by {E(order["channel"])}</p>" +
        $"<a href=\"{E(redirect)}\">Back to the shop</a>", "text/html");
});

app.MapGet("/partners/{partner}/orders", (string partner) => Results.Content(new JObject
{
    ["data"] = new JArray(PartnerOrders(partner).Select(o => new JObject
    {
        ["order_id"] = o["order_id"],
        ["partner_order_id"] = o["partner_order_id"],
        ["create_time"] = o["create_time"],
        ["partner_name"] = app.Configuration["PartnerName"],
        ["channel"] = o["channel"],
        ["total_fee"] = o["total_fee"],
        ["currency"] = o["currency"],
        ["status"] = o["result_code"]
    }))
}.ToString(), "application/json"));

app.MapGet("/partners/{partner}/orders/{id}", (string partner, string id) =>
    FindOrder(partner, id) is JObject order ? Results.Content(order.ToString(), "application/json") : Results.NotFound());

app.MapGet("/partners/{partner}/transactions", (string partner, string date) =>
{
    string day = DateTime.ParseExact(date, "yyyyMMdd", null).ToString("yyyy-MM-dd");
    var dayOrders = PartnerOrders(partner).Where(o => ((string)o["create_time"]).StartsWith(day)).ToList();
    return Results.Json(new
    {
        order_count = dayOrders.Count,
        transaction_count = dayOrders.Count(o => (string)o["result_code"] == "PAY_SUCCESS"),
        refund_count = 0,
        result_code = "SUCCESS"
    });
});

app.Run();

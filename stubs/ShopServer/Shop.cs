// Stand-in for the shop's web API and its payment gateway (a billing service, which is not rebuilt):
// a small server on 127.0.0.1 that reads its data file at each request and keeps orders in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ShopServer
{
    public class Member
    {
        public string Name { get; set; }
        public string FBO_id { get; set; }
        public string Level { get; set; }
        public string LevelString { get; set; }
        public string NCP { get; set; }
        public string password { get; set; }
    }

    public class Product
    {
        public int prod_id { get; set; }
        public string Name { get; set; }
        public decimal sale_price { get; set; }
        public decimal dist_price { get; set; }
        public decimal nd_price { get; set; }
        public decimal CC { get; set; }
        public string image { get; set; }
        public int ProductCategory { get; set; }
        public int home { get; set; }
        public int max_order_qty { get; set; }
        public int stock_qty { get; set; }
        public string description { get; set; }
    }

    public class Address
    {
        public string dist_id { get; set; }
        public string Attn { get; set; }
        public string Tel { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Addr3 { get; set; }
        public int rid { get; set; }
    }

    public class Data
    {
        public JsonElement appstatus { get; set; }
        public List<Member> members { get; set; }
        public List<Product> products { get; set; }
        public List<string> banners { get; set; }
        public List<Address> addresses { get; set; }
    }

    public class Order
    {
        public int ord_id { get; set; }
        public string dist_id { get; set; }
        public DateTime order_date { get; set; }
        public string source { get; set; }
        public decimal total_cc { get; set; }
        public decimal grand_total { get; set; }
        public List<JsonElement> lines { get; set; }
    }

    public static class Shop
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { PropertyNamingPolicy = null };
        static int lastOrder = 5000;
        static int lastReference = 880000;

        /// <summary>The orders received, kept in memory only.</summary>
        public static List<Order> Orders { get; } = new List<Order>();

        /// <summary>
        /// The gateway answers unpaid (Rejected) unless this is set; nothing over HTTP sets it, only
        /// a test's own call in the same process.
        /// </summary>
        public static bool GatewayPays { get; set; }

        /// <summary>Starts the server on the address given (port 0 takes a free one).</summary>
        public static WebApplication Start(string url, string dataFile)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            app.Urls.Add(url);
            Func<Data> read = () => JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), json);

            app.MapGet("/api/appstatus", () => read().appstatus);
            app.MapGet("/api/fbo/{id}", (string id) => Results.Json(read().members.FirstOrDefault(m => m.FBO_id == id), json));
            app.MapGet("/api/product", (string ncp) => read().products.Select(p => new
            {
                p.Name,
                ListPrice = p.sale_price,
                memberPrice = ncp == "Y" ? p.nd_price : p.dist_price,
                p.CC,
                Image = "http://shop.example/app/FP/" + p.image,
                p.prod_id,
                p.ProductCategory,
                p.home,
                p.max_order_qty,
                p.stock_qty,
            }));
            app.MapGet("/api/banner", () => read().banners.Select(b => new { banner_url = b }));
            app.MapGet("/api/Shipaddress", (string dist_id) => read().addresses.Where(a => a.dist_id == dist_id));
            app.MapGet("/api/proddetails/{id}", (int id) => Results.Json(read().products.FirstOrDefault(p => p.prod_id == id)?.description ?? ""));
            app.MapPost("/api/Order", (List<JsonElement> lines) =>
            {
                JsonElement first = lines[0];
                var order = new Order
                {
                    ord_id = Interlocked.Increment(ref lastOrder),
                    dist_id = first.GetProperty("dist_id").GetString(),
                    order_date = DateTime.Now,
                    source = "APP",
                    total_cc = first.GetProperty("total_cc").GetDecimal(),
                    grand_total = first.GetProperty("grand_total").GetDecimal(),
                    lines = lines,
                };
                lock (Orders)
                    Orders.Add(order);
                return Results.Json(order.ord_id.ToString());
            });
            app.MapGet("/api/orderhistory", (string fbo_id) =>
            {
                lock (Orders)
                    return Orders.Where(o => o.dist_id == fbo_id)
                        .Select(o => new { o.ord_id, o.order_date, o.source, o.total_cc, o.grand_total }).ToList();
            });
            // The payment gateway's page: it sends the browser on to the return address at once.
            app.MapGet("/payment", (int ord_id, decimal amount, string return_url) =>
                Results.Redirect(return_url + "?ord_id=" + ord_id + "&result=" + (GatewayPays ? "Success" : "Rejected")
                    + "&ref=" + Interlocked.Increment(ref lastReference)));

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }
}

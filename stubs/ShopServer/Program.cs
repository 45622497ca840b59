// Stand-in for the shop's web API: ShopServer <address> <data file>.
using Microsoft.Extensions.Hosting;

namespace ShopServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var app = Shop.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", args.Length > 1 ? args[1] : "shop.json");
            System.Console.WriteLine("shop server on " + string.Join(" ", app.Urls));
            app.WaitForShutdown();
        }
    }
}

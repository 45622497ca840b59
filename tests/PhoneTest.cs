using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// App's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvdeMex.Tests
{
    /// <summary>
    /// Starts the app as the start command does (MainActivity on the Android stand-in) against the
    /// shop server stand-in, run in-process on a free port with a copy of its data file, and drives
    /// it with the phone's commands. Everything the phone prints is kept in one log.
    /// </summary>
    public abstract class PhoneTest
    {
        static readonly StringBuilder log = new StringBuilder();
        static readonly string data = Path.Combine(Path.GetTempPath(), "evdemex-shop-" + Environment.ProcessId + ".json");
        static string server;
        readonly global::Phone.Phone phone;
        int mark;

        protected PhoneTest()
        {
            // Written, not copied: a copy locks the file, which a request from the last test may still be reading.
            File.WriteAllText(data, File.ReadAllText("shop.json"));
            if (server == null)
            {
                Console.SetOut(new LogWriter());
                server = ShopServer.Shop.Start("http://127.0.0.1:0", data).Urls.First() + "/";
            }
            ShopServer.Shop.GatewayPays = false;
            phone = global::Phone.Phone.Start(server);
        }

        protected static string Server => server;

        /// <summary>Changes the server's data file; the server reads it at each request.</summary>
        protected static void EditData(string from, string to) =>
            File.WriteAllText(data, File.ReadAllText(data).Replace(from, to));

        static string Since(int from)
        {
            lock (log)
                return log.ToString(from, log.Length - from);
        }

        /// <summary>Runs commands; what they print and what follows them is looked at by Until.</summary>
        protected string Do(params string[] commands)
        {
            lock (log)
                mark = log.Length;
            foreach (string command in commands)
                phone.Run(command);
            return Since(mark);
        }

        protected string Show()
        {
            int from;
            lock (log)
                from = log.Length;
            phone.Run("show");
            return Since(from);
        }

        /// <summary>Waits until the text has been printed since the last Do, and returns the screen.</summary>
        protected string Until(string text, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                string screen = Show();
                if (Since(mark).Contains(text))
                    return screen;
                Assert.True(DateTime.Now < end, "not seen: " + text + "\n" + screen);
                Thread.Sleep(100);
            }
        }

        protected void SignIn(string id = "1003", string password = "3333")
        {
            Do("type fboid " + id, "type txtpassword " + password, "tap 登入");
            Until("== Home ==");
        }

        /// <summary>From Home or a page with its bar: finds the product by number and adds it.</summary>
        protected string AddToCart(int prod_id, int qty)
        {
            Do("tap cmdHome", "type txt_search " + prod_id, "tap cmdSearch", "tap " + prod_id + ".png " + prod_id);
            return Do("type order_qty " + qty, "tap 加到購物車");
        }

        class LogWriter : TextWriter
        {
            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (log)
                    log.Append(value);
            }

            public override void Write(string value)
            {
                lock (log)
                    log.Append(value);
            }
        }
    }
}

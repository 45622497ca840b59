// Stand-in for the phone: starts the Android head's MainLauncher activity as Android would, then
// reads commands from standard input, one a line, and prints the screen as text.
using System;

namespace Phone
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var phone = Phone.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
            Console.WriteLine("EvdeMex started; commands: show, tap, type, pick, menu, back, wait, quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                phone.Run(line);
        }
    }
}

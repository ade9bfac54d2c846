// Stand-in for the phone's user (no touch screen here): starts the app on the phone and turns the
// commands read from standard input, typed or piped, into taps, typing and the other things a user
// does; `screen` shows what the phone displays.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Widget;

namespace AndroidHost
{
    public static class Program
    {
        private const string Usage = "usage: AndroidHost <data folder> [--backend <root, e.g. http://127.0.0.1:5080/{0}>]";

        private const string Commands = @"commands: screen | type <view-id> <text> | tap <view-id> | menu <item-id> | item <list-id> <index> | back
  | answer <button text> | date <yyyy-mm-dd> | time <hh:mm> | picture <image file> | notification <id> | push key=value|key=""some words"" ...
  | network off|on | wait <seconds> | quit";

        public static int Main(string[] args)
        {
            var backend = args.SkipWhile(a => a != "--backend").Skip(1).FirstOrDefault();
            var data = args.Where((a, i) => a != "--backend" && (i == 0 || args[i - 1] != "--backend")).FirstOrDefault();
            if (data == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var phone = new Phone(data, backend);
            phone.Launch();
            Console.Write(Screen.Show(phone));
            Console.WriteLine();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words[0] == "quit") break;
                    Run(phone, words, line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }

            return 0;
        }

        private static void Run(Phone phone, string[] words, string line)
        {
            string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException("missing argument; " + Commands);
            var ui = phone.Ui;
            switch (words[0])
            {
                case "screen":
                    ui.Invoke(() => Console.Write(Screen.Show(phone)));
                    Console.WriteLine();
                    return;
                case "type":
                    ui.Invoke(() =>
                    {
                        var view = (TextView)phone.Find(Arg(1));
                        view.RequestFocus();
                        view.Text = words.Length > 2 ? words[2] : string.Empty;
                    });
                    break;
                case "tap":
                    ui.Invoke(() => phone.Find(Arg(1)).PerformClick());
                    break;
                case "menu":
                    ui.Invoke(() => phone.Menu(Arg(1)));
                    break;
                case "item":
                    ui.Invoke(() => ((Android.Views.ViewGroup)phone.Find(Arg(1))).GetChildAt(int.Parse(Arg(2))).PerformClick());
                    break;
                case "back":
                    ui.Invoke(phone.Back);
                    break;
                case "answer":
                    ui.Invoke(() => phone.Answer(line.Substring(line.IndexOf(' ') + 1).Trim()));
                    break;
                case "date":
                    ui.Invoke(() => phone.Pick(DateTime.ParseExact(Arg(1), "yyyy-MM-dd", CultureInfo.InvariantCulture), false));
                    break;
                case "time":
                    ui.Invoke(() => phone.Pick(DateTime.ParseExact(Arg(1), "H:mm", CultureInfo.InvariantCulture), true));
                    break;
                case "picture":
                    ui.Invoke(() => phone.Picture(line.Substring(line.IndexOf(' ') + 1).Trim()));
                    break;
                case "notification":
                    ui.Invoke(() => phone.Notification(int.Parse(Arg(1))));
                    break;
                case "push":
                    phone.Push(Regex.Matches(line.Substring(4), @"(\S+?)=(""[^""]*""|\S*)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim('"')));
                    break;
                case "network":
                    phone.Network(Arg(1) == "on");
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(Arg(1), CultureInfo.InvariantCulture)));
                    break;
                default:
                    throw new ArgumentException("unknown command; " + Commands);
            }

            phone.Settle();
        }
    }
}

// Stand-in reader device (test double, not the product): the console program around
// ReaderDevice. Options (also one per line in --file, with or without the leading "--"):
//   --port 3000  --version bd-2.2.1.6  --uhf 01  --hf 0  --br2d 0B  --br1d 0  --battery 4
//   --serial X  --password X  --mac 02:00:00:00:00:01  --barcode 03B0123456789
//   --tag EPC[,TID[,USER]] (repeatable)  --notify <ip>  --file <path>  --quiet
// Then it reads commands from stdin: key [state], mode N, power N, scan, tag EPC[,TID[,USER]],
// barcode TEXT, quit. When stdin ends it keeps running until killed.
using System;
using System.IO;
using System.Threading;

namespace stubs
{
    public static class Program
    {
        static int port = 3000;
        static string notify;

        public static int Main(string[] args)
        {
            ReaderDevice device = new ReaderDevice();
            device.Verbose = true;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string name = args[i].TrimStart('-');
                    string value = (name == "quiet" || i + 1 >= args.Length) ? "" : args[++i];
                    Apply(device, name, value);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("bad option: " + e.Message);
                return 2;
            }

            device.Start(port);
            if (notify != null)
                device.StartNotify(notify);
            Console.WriteLine("listening on 127.0.0.1:" + device.Port);

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] p = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0)
                    continue;
                try
                {
                    switch (p[0])
                    {
                        case "key": device.SendKey(p.Length > 1 ? int.Parse(p[1]) : 1); break;
                        case "mode": device.SendMode(int.Parse(p[1])); break;
                        case "power": device.SendPower(int.Parse(p[1])); break;
                        case "scan": device.Scan(); break;
                        case "tag": device.Tags.Add(Tag.Parse(p[1])); break;
                        case "barcode": device.Barcode = p[1]; break;
                        case "quit": device.Stop(); return 0;
                        default: Console.WriteLine("commands: key [state], mode N, power N, scan, tag EPC[,TID[,USER]], barcode TEXT, quit"); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("bad command: " + e.Message);
                }
            }

            // No more input (e.g. run in the background): serve until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Apply(ReaderDevice device, string name, string value)
        {
            switch (name)
            {
                case "port": port = int.Parse(value); break;
                case "version": device.Version = value; break;
                case "uhf": device.UhfModule = value; break;
                case "hf": device.HfModule = value; break;
                case "br2d": device.Br2dModule = value; break;
                case "br1d": device.Br1dModule = value; break;
                case "battery": device.Battery = int.Parse(value); break;
                case "serial": device.SerialNumber = value; break;
                case "password": device.Password = value; break;
                case "mac": device.Mac = value; break;
                case "barcode": device.Barcode = value; break;
                case "tag": device.Tags.Add(Tag.Parse(value)); break;
                case "notify": notify = value; break;
                case "quiet": device.Verbose = false; break;
                case "file":
                    foreach (string raw in File.ReadAllLines(value))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#"))
                            continue;
                        string[] p = line.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        Apply(device, p[0].TrimStart('-'), p.Length > 1 ? p[1].Trim() : "");
                    }
                    break;
                default:
                    throw new ArgumentException("unknown option --" + name);
            }
        }
    }
}

// Stands in for the Android Debug Bridge command-line program (adb): no phone is attached, so every
// command that needs a device fails the way adb reports it, and "devices" lists none.
using System;
using System.Linq;

namespace Adb
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var words = args.ToList();
            // "-s <serial>" picks a device; the serial is named in the message when given.
            string serial = null;
            int s = words.IndexOf("-s");
            if (s >= 0 && s + 1 < words.Count)
            {
                serial = words[s + 1];
                words.RemoveRange(s, 2);
            }
            string command = words.FirstOrDefault() ?? "";
            switch (command)
            {
                case "devices":
                    Console.Write("List of devices attached\n\n");
                    return 0;
                case "connect":
                    string host = words.Skip(1).FirstOrDefault() ?? "";
                    Console.WriteLine($"cannot connect to {host}: no device answers at this address");
                    return 1;
                default:
                    Console.Error.WriteLine(serial == null
                        ? "adb: no devices/emulators found"
                        : $"adb: device '{serial}' not found");
                    return 1;
            }
        }
    }
}

using System;
using System.Linq;

namespace Stubs
{
    /// <summary>
    /// Starts one of the stand-ins in this folder by its command name.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            string[] rest = args.Skip(1).ToArray();
            switch (command)
            {
                case "mobile911-server": Mobile911Server.Serve(); return 0;
                case "mobile911-call": return Mobile911Server.Call(rest);
                case "send": return AlarmProgram.Send(rest[0]);
                case "notifier": AlarmProgram.ServeNotifier(); return 0;
                case "viewlinc": ViewLincServer.Serve(rest[0], rest[1], rest[2], rest[3]); return 0;
                default:
                    Console.Error.WriteLine("usage: Stubs.exe mobile911-server | mobile911-call OP ARGS... | send XML | notifier | viewlinc PREFIX USER PASSWORD EVENTS.json");
                    return 2;
            }
        }
    }
}

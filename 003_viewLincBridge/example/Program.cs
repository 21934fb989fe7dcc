using System;
using System.Threading;
using viewLinc_Bridge;

namespace viewLinc_Bridge_Example
{
    /// <summary>
    /// Plays the host program's part: viewLincBridgeExample.exe ADDRESS USER PASSWORD [ID ACTION COMMENT]
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            BridgeController controller = new BridgeController();

            Console.WriteLine("Connect: " + controller.Connect("example", args[0], args[1], args[2]));

            if (args.Length >= 6)
            {
                Console.WriteLine("Ack: " + controller.Ack("example", args[3], args[4], args[5]));
            }

            // Long enough for one poll, which writes the acked alarm again.
            Thread.Sleep(6000);

            Console.WriteLine("Disconnect: " + controller.Disconnect("example"));
            controller.Stop();
        }
    }
}

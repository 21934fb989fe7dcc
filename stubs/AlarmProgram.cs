// Stand-in for the alarm program's two pipes, which cannot be had here: it writes one request
// to the outbound bridge's pipe, or serves the notifier pipe that the inbound bridge forwards to.
// Byte mode, as Mono refuses message mode.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Stubs
{
    internal static class AlarmProgram
    {
        public static int Send(string request)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "WIN911SmartphoneBridge", PipeDirection.InOut))
            {
                pipe.Connect(5000);
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                pipe.Write(bytes, 0, bytes.Length);
                pipe.Flush();
                // The bridge closes the pipe after its answer.
                using (StreamReader reader = new StreamReader(pipe, Encoding.ASCII))
                    Console.WriteLine(reader.ReadToEnd());
            }
            return 0;
        }

        public static void ServeNotifier()
        {
            byte[] buffer = new byte[65536];
            Console.WriteLine("notifier stand-in serving WIN911SmartphoneNotifier");
            while (true)
            {
                try
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream("WIN911SmartphoneNotifier", PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
                    {
                        pipe.WaitForConnection();
                        int bytesRead = pipe.Read(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            Console.WriteLine("client closed without a message");
                            continue;
                        }
                        Console.WriteLine("received: " + Encoding.ASCII.GetString(buffer, 0, bytesRead));
                        byte[] ok = Encoding.ASCII.GetBytes("OK");
                        pipe.Write(ok, 0, ok.Length);
                        pipe.Flush();
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine("pipe error: " + e.Message);
                }
            }
        }
    }
}

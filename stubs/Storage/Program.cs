// Starts the storage stand-in: `Storage [PORT] [CONTENT_VERSION]`; port 0 takes a free one. It prints
// the port it listens on and serves until it is stopped.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 0;
        int version = args.Length > 1 ? int.Parse(args[1]) : 1;
        var server = new StorageServer(port, version, Path.Combine(AppContext.BaseDirectory, "sample-quran.txt"));
        Console.WriteLine("storage listening on " + server.Port);
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}

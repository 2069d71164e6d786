using System;
using System.IO;

/// <summary>
/// The start: builds the startup scene and reads commands, one per line, from the file named on the
/// command line or from standard input, until `quit` or the end of the input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Host host = new Host(Console.Out);
        host.Start();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (!host.Execute(line))
            {
                return 0;
            }
        }
        host.Execute("quit");
        return 0;
    }
}

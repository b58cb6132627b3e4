// Asks the serial-validation server about one serial and prints its answer.
// Usage: mono MelnoRioExample.exe SERIAL [HEADER]
using System;

namespace MelnoRioExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(MelnoRio.MelnoRio.CheckStFaceZSerial(args[0], args.Length > 1 ? args[1] : ""));
        }
    }
}

// Runs the pseudo-terminal GPS stand-in: prints the port to open, then feeds it the sentences of
// an emulated Garmin eTrex Vista until Enter is pressed or the process ends.
using System;
using TorveLin.Gps.Emulators;

namespace GpsPty
{
    internal static class Program
    {
        private static void Main()
        {
            using (PseudoTerminalGps terminal = new PseudoTerminalGps(new GarminEtrexVistaNmeaEmulator()))
            {
                Console.WriteLine(terminal.PortName);
                Console.ReadLine();
            }
        }
    }
}

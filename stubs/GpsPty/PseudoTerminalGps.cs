// Stand-in for a GPS receiver on a serial line: a Linux pseudo-terminal whose other end is fed
// with the sentences of an emulator, so that SerialDevice can open the terminal's path as its port.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using TorveLin.Gps.Emulators;

namespace GpsPty
{
    public sealed class PseudoTerminalGps : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, F_SETFL = 4;

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);
        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);
        [DllImport("libc")]
        private static extern int fcntl(int fd, int command, int argument);
        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")]
        private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")]
        private static extern int close(int fd);

        private readonly int pMaster;
        private readonly int pSlave;
        private readonly string pPath;
        private readonly Stream pEmulator;
        private readonly Thread pFeeder;
        private volatile bool pIsOpen = true;

        /// <summary>Opens a pseudo-terminal in raw mode and starts to feed it the emulator's output.</summary>
        public PseudoTerminalGps(Emulator emulator)
        {
            pMaster = posix_openpt(O_RDWR | O_NOCTTY);
            if (pMaster < 0 || grantpt(pMaster) != 0 || unlockpt(pMaster) != 0)
                throw new IOException("No pseudo-terminal could be opened.");
            pPath = Marshal.PtrToStringAnsi(ptsname(pMaster));
            // The feeder holds the terminal's port open, so the line stays up between readers.
            pSlave = open(pPath, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(pSlave, termios);
            cfmakeraw(termios);
            tcsetattr(pSlave, 0, termios);
            // What no reader takes is dropped once the terminal's buffer is full.
            fcntl(pMaster, F_SETFL, O_RDWR | O_NONBLOCK);
            pEmulator = emulator;
            pFeeder = new Thread(Feed);
            pFeeder.IsBackground = true;
            pFeeder.Start();
        }

        /// <summary>The port to open, such as /dev/pts/3.</summary>
        public string PortName
        {
            get { return pPath; }
        }

        private void Feed()
        {
            byte[] buffer = new byte[512];
            while (pIsOpen)
            {
                int count = pEmulator.Read(buffer, 0, buffer.Length);
                if (count > 0)
                    write(pMaster, buffer, (IntPtr)count);
                else
                    Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            pIsOpen = false;
            pFeeder.Join();
            pEmulator.Close();
            close(pSlave);
            close(pMaster);
        }
    }
}

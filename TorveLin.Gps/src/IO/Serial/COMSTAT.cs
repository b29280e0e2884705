/*
 * Sequential struct of status flags followed by input and output queue counts.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveLin.IO.Serial
{
    [StructLayout( LayoutKind.Sequential )]
    internal struct COMSTAT
    {
        public COMSTATFlags Flags;
        public int InQue;
        public int OutQue;
    }
}

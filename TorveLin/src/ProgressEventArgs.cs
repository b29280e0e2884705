/*
 * Event data reporting progress as Current out of Total. Empty is 0 of 0.
 */
using System;

namespace TorveLin
{
    public class ProgressEventArgs : EventArgs
    {
        public static readonly ProgressEventArgs Empty = new ProgressEventArgs(0, 0);
        private int pCurrent;
        private int pTotal;

        /// <summary>
        /// Current keeps its default of 0 here.
        /// </summary>
        public ProgressEventArgs(int total)
        {
            pTotal = total;
        }

        public ProgressEventArgs(int current, int total)
        {
            pCurrent = current;
            pTotal = total;
        }

        public int Total
        {
            get { return pTotal; }
        }

        public int Current
        {
            get { return pCurrent; }
        }
    }
}

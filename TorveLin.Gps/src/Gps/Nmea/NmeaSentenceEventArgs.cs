/*
 * Carries one NMEA sentence to event handlers; the sentence is set once at construction.
 */
using System;

namespace TorveLin.Gps.Nmea
{
	public sealed class NmeaSentenceEventArgs : EventArgs
	{
		private NmeaSentence oSentence;

		public NmeaSentenceEventArgs(NmeaSentence sentence)
		{
			oSentence = sentence;
		}

		public NmeaSentence Sentence
		{
			get { return oSentence; }
		}
	}
}

using System;
using System.Globalization;
using System.Text;
using TorveLin.IO;

namespace TorveLin.Gps.Nmea
{
    /// <summary>
    /// One NMEA 0183 sentence, such as "$GPRMC,...*6B": its text, its comma-separated words and
    /// whether its checksum holds. The classes of the sentence types read and write the words.
    /// </summary>
    public class NmeaSentence : Packet
    {
        private string pSentence = string.Empty;
        private string[] pWords = new string[0];
        private bool pIsValid;

        /// <summary>
        /// When true, the sentence classes read the words of a sentence whose checksum fails.
        /// </summary>
        public static bool IsPartialSentenceParsingAllowed;

        /// <summary>Numbers in sentences are written in the invariant culture.</summary>
        public static readonly CultureInfo NmeaCultureInfo = CultureInfo.InvariantCulture;

        /// <summary>The decimals of the minutes that positions are written and rounded to.</summary>
        public static int MaximumPrecisionDigits = 4;

        /// <summary>Starts an empty sentence for a composing constructor to fill.</summary>
        protected NmeaSentence()
        {
        }

        public NmeaSentence(string sentence)
        {
            SetSentence(sentence);
        }

        /// <summary>The whole sentence, from "$" to the checksum.</summary>
        public string Value
        {
            get { return pSentence; }
        }

        /// <summary>The words between "$" and "*"; the first is the sentence identifier.</summary>
        public string[] Words
        {
            get { return pWords; }
        }

        public int WordCount
        {
            get { return pWords.Length; }
        }

        /// <summary>Whether the sentence ends in "*hh" and hh is its checksum.</summary>
        public bool IsValid
        {
            get { return pIsValid; }
        }

        /// <summary>Whether the library reads this type of sentence; the base type is not read.</summary>
        public virtual bool IsSupported
        {
            get { return false; }
        }

        /// <summary>The checksum: the XOR of the characters between "$" and "*".</summary>
        private static string Checksum(string sentence)
        {
            int end = sentence.IndexOf('*');
            if (end < 0)
                end = sentence.Length;
            int checksum = 0;
            for (int index = 1; index < end; index++)
                checksum ^= sentence[index];
            return checksum.ToString("X2", NmeaCultureInfo);
        }

        protected void SetSentence(string sentence)
        {
            pSentence = sentence.Trim();
            int star = pSentence.IndexOf('*');
            pWords = (star < 0 ? pSentence : pSentence.Substring(0, star)).Split(',');
            pIsValid = pSentence.StartsWith("$") && star > 0 && pSentence.Length == star + 3
                && string.Compare(pSentence.Substring(star + 1), Checksum(pSentence), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>Writes the checksum of the sentence at its end, replacing any there.</summary>
        protected void SetChecksum()
        {
            int star = pSentence.IndexOf('*');
            string body = star < 0 ? pSentence : pSentence.Substring(0, star);
            SetSentence(body + "*" + Checksum(body));
        }

        /// <summary>The whole part of the value, toward zero.</summary>
        public static int Truncate(double value)
        {
            return (int)Math.Truncate(value);
        }

        /// <summary>
        /// The position as a sentence writes it: minutes rounded to MaximumPrecisionDigits.
        /// </summary>
        public static Position RoundToNmea(Position position)
        {
            return new Position(
                new Latitude(0, Math.Round(Math.Abs(position.Latitude.DecimalDegrees) * 60.0, MaximumPrecisionDigits), position.Latitude.Hemisphere),
                new Longitude(0, Math.Round(Math.Abs(position.Longitude.DecimalDegrees) * 60.0, MaximumPrecisionDigits), position.Longitude.Hemisphere));
        }

        public static NmeaSentence Parse(string sentence)
        {
            return new NmeaSentence(sentence);
        }

        /// <summary>Appends the UTC time as hhmmss.sss.</summary>
        internal static void AppendTime(StringBuilder builder, DateTime utcDateTime)
        {
            builder.Append(utcDateTime.ToString("HHmmss.fff", NmeaCultureInfo));
        }

        /// <summary>Appends the position as the four words ddmm.mmmm,N,dddmm.mmmm,E.</summary>
        internal static void AppendPosition(StringBuilder builder, Position position)
        {
            string minutes = "".PadLeft(MaximumPrecisionDigits, 'm');
            builder.Append(position.Latitude.ToString("hhmm." + minutes, NmeaCultureInfo).Replace("-", ""));
            builder.Append(",");
            builder.Append(position.Latitude.ToString("i"));
            builder.Append(",");
            builder.Append(position.Longitude.ToString("hhhmm." + minutes, NmeaCultureInfo).Replace("-", ""));
            builder.Append(",");
            builder.Append(position.Longitude.ToString("i"));
        }

        public override byte[] GetBytes()
        {
            return Encoding.ASCII.GetBytes(pSentence);
        }

        public override string ToString()
        {
            return pSentence;
        }
    }
}

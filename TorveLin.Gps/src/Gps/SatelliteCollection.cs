using System;
using System.Collections;
using System.Collections.Generic;

namespace TorveLin.Gps
{
    /// <summary>
    /// The satellites a receiver knows of.
    /// </summary>
    public sealed class SatelliteCollection : List<Satellite>
    {
        private static Random Generator = new Random();

        public object SyncRoot
        {
            get { return ((ICollection)this).SyncRoot; }
        }

        /// <summary>
        /// The satellites used in the fix.
        /// </summary>
        public SatelliteCollection FixedSatellites
        {
            get
            {
                SatelliteCollection result = new SatelliteCollection();
                foreach (Satellite satellite in this)
                {
                    if (satellite.IsFixed)
                        result.Add(satellite);
                }
                return result;
            }
        }

        /// <summary>
        /// Replaces each satellite whose pseudorandom number the other collection holds too, and
        /// adds those it does not hold yet.
        /// </summary>
        public void MergeWith(SatelliteCollection satellites)
        {
            foreach (Satellite satellite in satellites)
            {
                int index = FindIndex(delegate(Satellite item) { return item.PseudorandomNumber == satellite.PseudorandomNumber; });
                if (index < 0)
                    Add(satellite);
                else
                    this[index] = satellite;
            }
        }

        /// <summary>
        /// A plausible sky: eight to twelve distinct GPS satellites at random places, most of
        /// them heard well enough to be used in a fix.
        /// </summary>
        public static SatelliteCollection Random()
        {
            SatelliteCollection result = new SatelliteCollection();
            lock (Generator)
            {
                int count = Generator.Next(8, 13);
                List<int> numbers = new List<int>();
                while (numbers.Count < count)
                {
                    int number = Generator.Next(1, 33);
                    if (!numbers.Contains(number))
                        numbers.Add(number);
                }
                foreach (int number in numbers)
                {
                    result.Add(new Satellite(number, new Azimuth(Generator.Next(360)), Generator.Next(5, 90),
                        new SignalToNoiseRatio(Generator.Next(10, 50))));
                }
            }
            return result;
        }
    }
}

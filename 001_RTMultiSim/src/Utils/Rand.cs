using System;

namespace RTMultiSim.Utils
{
    /// <summary>
    /// One random number source shared by the genetic search, so draws made in different classes
    /// do not repeat each other's sequence.
    /// </summary>
    public class Rand
    {
        protected static Rand instance;
        protected Random _random;

        protected Rand()
        {
            _random = new Random();
        }

        public static Rand GetInstance()
        {
            if (instance == null)
            {
                instance = new Rand();
            }
            return instance;
        }

        /// <summary>
        /// A number from min up to but not including max.
        /// </summary>
        public int Next(int min, int max)
        {
            return _random.Next(min, max);
        }

        /// <summary>
        /// A number from 0 up to but not including 1.
        /// </summary>
        public double NextDouble()
        {
            return _random.NextDouble();
        }
    }
}

namespace RTMultiSim.Utils
{
    /// <summary>
    /// A mutable triple of values, such as a CPU use: CPU, start tick and length.
    /// </summary>
    public class Triple<TFirst, TSecond, TThird>
    {
        private TFirst _first;
        private TSecond _second;
        private TThird _third;

        public TFirst First
        {
            get { return _first; }
            set { _first = value; }
        }

        public TSecond Second
        {
            get { return _second; }
            set { _second = value; }
        }

        public TThird Third
        {
            get { return _third; }
            set { _third = value; }
        }
    }
}

namespace RTMultiSim.Utils
{
    /// <summary>
    /// A pair with a third value, such as a CPU use: CPU, start tick and length.
    /// </summary>
    public class Triple<TFirst, TSecond, TThird> : Pair<TFirst, TSecond>
    {
        private TThird _third;

        public TThird Third
        {
            get { return _third; }
            set { _third = value; }
        }
    }
}

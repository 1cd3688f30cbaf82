/*
 * Mutable holder of two values of independent types, exposed as the read-write First and Second
 * properties.
 */
namespace RTMultiSim.Utils
{
    public class Pair<TFirst, TSecond>
    {
        private TFirst _first;
        private TSecond _second;
        
        public TFirst First
        {
	        get { return _first;}
	        set { _first = value;}
        }

        public TSecond Second
        {
	        get { return _second;}
	        set { _second = value;}
        }
    }
}

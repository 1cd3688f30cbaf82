/*
 * Models one gene of a genetic-algorithm individual: an integer value tied to either a discrete
 * set of allowed values or an inclusive interval. The Value setter checks every assignment against
 * the domain and stores -1 when it falls outside. Mutation and Mutation1 draw a new value from the
 * shared Rand instance and write the field directly. Like tests whether two genes carry the same
 * value over the same domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Utils;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;

namespace RTMultiSim.GA
{
    public class Gene
    {
        private int _value;
        /// <summary>
        /// For an interval gene, positions 0 and 1 hold the inclusive low and high bounds. For a
        /// discrete gene, it holds the allowed values.
        /// </summary>
        private List<int> _domain;
        //0 = discret domain
        //1 = interval domain
        private int _domainType;

        public int Value
        {
            get { return _value; }
            // Example: with interval domain [3, 10], assigning 10 is kept but 11 stores -1. With
            // discrete domain {0, 2}, assigning 1 stores -1. A type other than 0 or 1 also stores
            // -1.
            set
            {
                if (_domainType == 1){//interval
                    if (value >= _domain[0] && value <= _domain[1])
                    {
                        _value = value;
                        return;
                    }
                }

                if (_domainType == 0){//discret
                    if (_domain.Contains(value))
                    {
                        _value = value;
                        return;
                    }
                }

                _value = -1;
            }
        }

        public int DomainType
        {
            get { return _domainType; }
            set { _domainType = value; }
        }

        public List<int> Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        public Gene(int v, int dt, List<int> d) 
        {
            // Type and domain are set before Value, because the setter reads both to accept or
            // reject v.
            _domainType = dt;
            _domain = d;
            Value = v;
        }

        /// <summary>
        /// If drawing or indexing throws, the value, and for an interval gene its bounds, are
        /// printed. The value is left unchanged, since the assignment comes after the draw.
        /// </summary>
        public void Mutation()
        {
            Rand rand = Rand.GetInstance();
            int index = -1;
            try
            {
                if (_domainType == 1)
                {
                    index = rand.Next(_domain[0], _domain[1] + 1);
                    _value = index;
                }
                if (_domainType == 0)
                {
                    index = rand.Next(0, _domain.Count);
                    _value = _domain[index];
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                System.Console.WriteLine(e.StackTrace);
                System.Console.WriteLine(_value);
                if (_domainType == 1)
                {
                    System.Console.WriteLine(_domain[0].ToString() + "-" + _domain[1].ToString());
                }
            }
        }

        public void Mutation1(int dist)
        {
            Rand rand = Rand.GetInstance();
            int index;
            if (_domainType == 1)
            {
                // The step is the interval width divided by dist, raised to at least 1. A dist of
                // 0 throws on the integer division.
                int proc = (_domain[1] - _domain[0]) / dist;
                if (proc == 0)
                    proc = 1;
                // Example: domain [0, 100], dist 10 gives proc 10. With value 50, the draw starts
                // at 50 with 70 as the limit, and subtracting 10 lands the result near 40 to 60.
                // The limit is capped so that the result stays at most domain[1].
                int left = _value + 2 * proc;
                if (left - proc > _domain[1])
                    left = _domain[1] + proc;
                index = rand.Next(_value, left+1);
                // A draw that would land below the lower bound is clamped to it.
                if (index - proc < _domain[0])
                    _value = _domain[0];
                else
                    _value = index - proc;
            }

            // Discrete genes ignore dist and draw uniformly over the whole list, as Mutation does.
            if (_domainType == 0)
            {
                index = rand.Next(0, _domain.Count);
                _value = _domain[index];
            }
        }


        public bool Like(Gene gene)
        {
            if (Value == gene.Value)
            {
                if (_domainType == gene.DomainType)
                {
                    // Interval genes are alike only when both bounds match exactly.
                    if (_domainType == 1)
                    {
                        if (_domain[0] == gene._domain[0] && _domain[1] == gene._domain[1])
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (_domainType == 0)
                    {
                        // The loop returns true at the first value of this domain that sits at the
                        // same index in the other gene's list. Because an absent value gives -1
                        // there, an empty domain, or one sharing no positioned value, returns
                        // false.
                        foreach (int i in _domain)
                        {
                            if (_domain.IndexOf(i) == gene._domain.IndexOf(i))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }
    }

}

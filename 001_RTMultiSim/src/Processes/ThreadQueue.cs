/*
 * A list of Thread objects with no members of its own.
 */
using System.Collections.Generic;

namespace RTMultiSim.Processes
{
    public class ThreadQueue : List<Thread>
    {
        public ThreadQueue()
            : base()
        {}
    }
}

using System.Collections.Generic;

namespace RTMultiSim.Processes
{
    /// <summary>
    /// Central processing queue for processes.
    /// </summary>
    public class ProcessQueue : List<Process>
    {
        /// <summary>
        /// Creates an empty queue
        /// </summary>
        public ProcessQueue()
        {

        }
    }
}

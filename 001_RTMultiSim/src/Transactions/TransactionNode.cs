using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Tasks;

namespace RTMultiSim.Transactions
{
    /// <summary>
    /// One task in a transaction plus its child tasks.
    /// </summary>
    public class TransactionNode
    {
        protected Task _task; 
        
        protected List<Task> _children;

        /// <summary>
        /// Only a getter. Set through constructor only.
        /// Copy initialization.
        /// </summary>
        public Task task
        {
            get { return _task; }
        }

        /// <summary>
        /// Deep copy of the task.
        /// </summary>
        /// <param name="t"></param>
        public TransactionNode(Task t)
        {    
            _task = t.Copy();
            _children = new List<Task>();
        }

        /// <summary>
        /// Adds the task as a child of this node.
        /// </summary>
        /// <param name="t"></param>
        public void AddChild(Task t)
        {
            // Children are stored as given, and a task may be added more than once.
            _children.Add(t);
        }

        public void RemoveChild(Task t)
        {
            _children.Remove(t);
        }

        public List<Task> Children()
        {
            return _children;
        }

        /// <summary>
        /// Ordinal ID comparison; the first match wins.
        /// </summary>
        public bool HasChild(string ID)
        {
            foreach (Task t in _children) {
                if (t.ID.Equals(ID))
                    return true;
            }
            return false;
        }

        public void RemoveChild(int index)
        {
            _children.RemoveAt(index);
        }

        /// <summary>
        /// Only direct children count. Example: own time 5, children 3 and 4 give 12; with no
        /// children, the result is the node's own time.
        /// </summary>
        public int ExecutionTimeWithChildren()
        {
            int et = _children.Select(x => x.ExecTime).Sum();
            et = et + task.ExecTime;          
            
            return et;
        }
     }
}

using System.Collections.Generic;
using System.Linq;

namespace RTMultiSim.Transactions
{
    /// <summary>
    /// A periodic chain of tasks with an end-to-end deadline: nodes in file order, each naming
    /// the tasks that follow it.
    /// </summary>
    public class Transaction
    {
        protected List<TransactionNode> _nodes;
        protected int _period;
        protected int _deadline;

        public Transaction(int period, int deadline)
        {
            _period = period;
            _deadline = deadline;
            _nodes = new List<TransactionNode>();
        }

        public string ID { get; set; }

        public int Period
        {
            get { return _period; }
        }

        public int Deadline
        {
            get { return _deadline; }
        }

        /// <summary>
        /// The node's task runs once every period of the transaction.
        /// </summary>
        public void AddNode(TransactionNode node)
        {
            node.task.Period = _period;
            _nodes.Add(node);
        }

        public TransactionNode GetNode(int index)
        {
            return _nodes[index];
        }

        public int Size()
        {
            return _nodes.Count;
        }

        /// <summary>
        /// True when another node of this transaction names the node's task as its child.
        /// </summary>
        public bool HasParent(TransactionNode node)
        {
            return _nodes.Any(x => x.HasChild(node.task.ID));
        }

        /// <summary>
        /// The execution on the longest chain of nodes before this one.
        /// </summary>
        public int ExecutionTimeBefore(TransactionNode node)
        {
            return _nodes.Where(x => x.HasChild(node.task.ID))
                .Select(x => x.task.ExecTime + ExecutionTimeBefore(x)).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The execution on the longest chain of nodes after this one.
        /// </summary>
        public int ExecutionTimeAfter(TransactionNode node)
        {
            return _nodes.Where(x => node.HasChild(x.task.ID))
                .Select(x => x.task.ExecTime + ExecutionTimeAfter(x)).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The earliest release of each node after the transaction's release: the execution
        /// before it.
        /// </summary>
        public List<int> ComputeReleaseTime()
        {
            return _nodes.Select(x => ExecutionTimeBefore(x)).ToList();
        }
    }

    public class TransactionSet
    {
        protected List<Transaction> _transactions = new List<Transaction>();

        public void Add(Transaction t)
        {
            _transactions.Add(t);
        }

        public Transaction Get(int index)
        {
            return _transactions[index];
        }

        public int Size()
        {
            return _transactions.Count;
        }
    }
}

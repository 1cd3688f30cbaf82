/*
 * Wraps a list of tasks with indexed access, removal by position and a linear ID search. The ID
 * search uses case-sensitive Equals.
 */
using System;
using System.Collections.Generic;

namespace RTMultiSim.Tasks
{
    public class TaskSet
    {
        protected List<Task> _tasks;

        public TaskSet()
        {
            _tasks = new List<Task>();
        }

        public void Add(Task t)
        {
            _tasks.Add(t);
        }

        public Task Get(int index)
        {
            return _tasks[index];
        }

        public void Remove(int index)
        {
            _tasks.RemoveAt(index);
        }

        public bool Contains(string ID)
        {
            foreach (Task t in _tasks)
            {
                if (t.ID.Equals(ID))
                    return true;
            }
            return false;
        }

        public int Size()
        {
            return _tasks.Count;
        }

        /// <summary>
        /// This returns a new list, so callers can remove entries, as the partitioner does, without
        /// changing the set.
        /// </summary>
        public List<Task> GetTasks()
        {
            List<Task> tasks = new List<Task>();
            foreach (Task t in _tasks)
            {
                tasks.Add(t);
            }
            return tasks;
        }
    }
}

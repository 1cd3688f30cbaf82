/*
 * Holds the processor count, processor groups and transaction set that the simulation and GA read.
 * A lock flag makes the procNo and procGroups setters ignore assignments while locked. Lock and
 * Unlock raise their events only when the flag actually changes. ReadTransactionSetFromFile fills
 * the model from a text file whose sections are separated by lines holding only "/". The sections
 * give, in order, the processor count, the task lines, and the transactions with their node lines.
 * The third "/" ends reading at the next line.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RTMultiSim
{
    public class TransactionSystemModel
    {
        public event LockedEventHandler Locked;
        public event UnlockedEventHandler Unlocked;

        public TransactionSystemModel()
        {
            _ts = new Transactions.TransactionSet();
            _procGroups = new List<List<int>>();
            _procNo = 0;
            _locked = false;
        }

        protected virtual void OnLocked(EventArgs e)
        {
            if (Locked != null)
                Locked(this, e);
        }

        protected virtual void OnUnlocked(EventArgs e)
        {
            if (Unlocked != null)
                Unlocked(this, e);
        }

        protected bool _locked;
        /// <summary>
        /// Calling this while already unlocked does nothing and raises no event; Lock behaves the
        /// same way in reverse.
        /// </summary>
        public void Unlock()
        {
            if (_locked)
            {
                _locked = !_locked;
                OnUnlocked(EventArgs.Empty);
            }
        }

        public void Lock()
        {
            if (!_locked)
            {
                _locked = !_locked;
                OnLocked(EventArgs.Empty);
            }
        }

        protected List<List<int>> _procGroups;
        public List<List<int>> procGroups
        {
            get { return _procGroups; }
            set
            {
                if (!_locked)
                { _procGroups = value; }
            }
        }

        protected int _procNo;
        public int procNo
        {
            get { return _procNo; }
            set
            {
                if (!_locked)
                { _procNo = value; }
            }
        }

        protected Transactions.TransactionSet _ts;
        public Transactions.TransactionSet ts
        {
            get { return _ts; }
        }

        /// <summary>
        /// Returns the first task whose ID matches exactly, or null.
        /// </summary>
        private Tasks.Task RetreiveTask(List<Tasks.Task> tasks, string taskID){
            foreach(Tasks.Task t in tasks){
                if (taskID.Equals(t.ID))
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets _procNo directly, so the processor count is read even while the model is locked.
        /// </summary>
        public void ReadTransactionSetFromFile(string filename)
        {
            List<Tasks.Task> tasks = new List<Tasks.Task>();
            Transactions.Transaction tr = null;
            Transactions.TransactionNode trnode = null;
            Tasks.Task tt = null;

            StreamReader sr = File.OpenText(filename);
            string str = sr.ReadLine();
            string[] tokens, tokens1;
            int state = 0;
            int no = 0; //transaction id, incrementat.
            try
            {
                while (str != null)
                {
                    // state counts the "/" separators: 0 for the processor count, 1 for tasks, 2
                    // for transactions, and 3 to stop.
                    if (str.Trim().Equals("/"))
                    {
                        state++;
                    }
                    else
                    {
                        // A ";a,b" line in any section closes the pending transaction, giving it
                        // the next sequential ID, and opens a new one from the two integers.
                        if (str.Trim().StartsWith(";"))
                        {
                            if (tr != null)
                            {
                                tr.ID = no.ToString();
                                no++;
                                _ts.Add(tr);
                            }
                            string temp = str.Trim().Substring(1);
                            tokens = temp.Split(',');
                            tr = new Transactions.Transaction(int.Parse(tokens[0]), int.Parse(tokens[1]));
                        }
                        else
                        {
                            if (state == 1)
                            {
                                tokens = str.Split(',');
                                if (!tokens[0].Equals("") && !tokens[1].Equals(""))
                                {
                                    try
                                    {

                                        // Task lines read "ID,execTime,cpu,cpu...". A parse
                                        // failure anywhere skips the whole task without any
                                        // message.
                                        tt = new Tasks.Task(tokens[0].Trim(),
                                            int.Parse(tokens[1]));
                                        if (tokens.Length > 2)
                                        {
                                            for (int i = 2; i < tokens.Length; i++)
                                            {
                                                    tt.AddCPU(int.Parse(tokens[i].Trim()));
                                            }
                                        }
                                        tasks.Add(tt);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }

                            if (state == 2)
                            {
                                tokens = str.Split(' ');
                                // Tokens are split on single spaces, so the child list must contain no
                                // spaces. Child IDs that name no section-1 task are skipped; a line with
                                // no space, or whose node names no such task, adds nothing. A node line
                                // before any ";" line fails inside the try and is only printed.
                                if (!tokens[0].Equals("") && tokens.Length > 1 && tokens[1].Trim().ToLower().Equals("child"))
                                {
                                    try
                                    {
                                        // Node lines read "taskID child c1,c2". Each node holds a
                                        // copy of the named task, while its children are the
                                        // parsed task objects themselves.
                                        tt = RetreiveTask(tasks, tokens[0].Trim());
                                        trnode = null;
                                        if (tt != null)
                                        {
                                            trnode = new Transactions.TransactionNode(tt);
                                            tr.AddNode(trnode);
                                        }
                                        if (tokens.Length > 2)
                                        {
                                            tokens1 = tokens[2].Split(',');
                                            foreach (string t in tokens1)
                                            {
                                                tt = RetreiveTask(tasks, t.Trim());
                                                if (tt != null && trnode != null)
                                                {
                                                    trnode.AddChild(tt);  
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception aa)
                                    {
                                        System.Console.WriteLine(aa.Message);
                                    }
                                }
                            }

                            if (state == 0)
                            {
                                if (!str.Trim().Equals(""))
                                {
                                    try
                                    {
                                        // Non-numeric lines are ignored, and the last number
                                        // parsed wins.
                                        _procNo = int.Parse(str);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            // This runs on the first line after the third "/". The open
                            // transaction takes the current ID without advancing it, and is set to
                            // null so the check after the loop cannot add it twice.
                            if (state == 3)
                            {
                                if (tr != null)
                                {
                                    tr.ID = no.ToString();
                                    _ts.Add(tr);
                                    tr = null;
                                }
                                sr.Close();
                                break;
                            }
                        }
                    }

                    str = sr.ReadLine();
                }//while
            }
            finally
            {
                sr.Close();
            }
            // This is reached when the file ends before any line follows a third "/". The pending
            // transaction is then added here instead.
            if (tr != null)
            {
                tr.ID = no.ToString();
                _ts.Add(tr);
            }
        }//ReadTransactionSetFromFile
    }//class
}

using System;

namespace RTMultiSim.Sim
{
    /*This class implements the behaviour of the global clock of the simulated system.
     This class is implemented as a Singleton*/
    public class GlobalClock
    {
        /*Attribute to hold the Instance of the clock*/
        protected static GlobalClock instance;

        /*Atribute to hold the value of the clock*/
        protected int time;

        /*Constructor of the Clock class*/
        protected GlobalClock()
        {
            time = 0;
        }

        /*This operation checks if theere's an Instance of the clock.
         If there's not, it creates a new one*/
        public static GlobalClock getInstance()
        {
            if (GlobalClock.instance == null)
            {
                GlobalClock.instance = new GlobalClock();
            }
            return GlobalClock.instance;
        }

        /*static function to reset the clock*/
        public static GlobalClock Reset()
        {
            if (GlobalClock.instance == null)
            {
                GlobalClock.instance = new GlobalClock();
            }
            else
                GlobalClock.instance.time = 0;
            return GlobalClock.instance;
        }

        /*Operation to get the current value of the clock*/
        public int GetTime()
        {
            return this.time;
        }

        /*Operation to increment 1 tick on the clock*/
        public int Tick()
        {
            this.time = this.time + 1;
            return this.time;
        }
    }
}

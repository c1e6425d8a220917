/*
 * Tracks four indices, F, WellID, T and Z, starting at F=1, WellID=1, T=0 and Z=0. The property
 * setters are private, so callers change the indices only through the Set methods. Each Set method
 * stores the value and raises the matching change event with it, but only when canEvent is true.
 * Every event starts with an empty handler, so raising it with no subscribers does not throw.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    public class MainWindowCursor
    {
        private int f = 1;
        public int F
        {
            get
            {
                return f;
            }
            private set
            {
                f = value;
            }
        }

        private int wellID = 1;
        public int WellID
        {
            get
            {
                return wellID;
            }
            private set
            {
                wellID = value;
            }
        }

        private int t;
        public int T 
        { 
            get
            {
                return t;
            }
            private set
            {
                t = value;
            }
        }

        private int z;
        public int Z 
        { 
            get
            {
                return z;
            }
            private set
            {
                z = value;
            }
        }

        /// <summary>
        /// Initialized with a no-op lambda so the Set methods can invoke events without a null
        /// check.
        /// </summary>
        public event Action<int> ChangeTime = item => { };
        public event Action<int> ChangeField = item => { };
        public event Action<int> ChangeZ = item => { };
        public event Action<int> ChangeWell = item => { };

        public void SetW(int w, bool canEvent)
        {
            this.WellID = w;
            if (canEvent)
            {
                ChangeWell(w);
            }
        }

        public void SetF(int f, bool canEvent)
        {
            this.F = f;
            if (canEvent)
            {
                ChangeField(F);
            }
        }

        public void SetZ(int z, bool canEvent)
        {
            this.Z = z;
            if (canEvent)
            {
                ChangeZ(Z);
            }
        }

        /// <summary>
        /// Unlike the other setters, canEvent defaults to true here, so a plain SetT(t) call raises
        /// ChangeTime.
        /// </summary>
        public void SetT(int t, bool canEvent = true)
        {
            this.T = t;
            if (canEvent)
            {
                ChangeTime(t);
            }
        }
    }
}

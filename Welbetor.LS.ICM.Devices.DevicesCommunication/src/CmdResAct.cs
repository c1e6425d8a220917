using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    [Serializable]
    public class CmdResAct : ICmdResAct, INotifyPropertyChanged, ICloneable, IComparable, IEquatable<CmdResAct>
    {
        /// <summary>
        /// The empty default handler lets setters raise PropertyChanged without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private Func<string[], ICmdResAct, bool> actQuery;
        private Func<string[], ICmdResAct, bool> actWrite;
        /// <summary>
        /// Default actions read returnsError at call time, so they succeed only while ReturnsError
        /// is false.
        /// </summary>
        public CmdResAct()
        {
            actQuery = (prms, it) => !returnsError;
            actWrite = (prms, it) => !returnsError;
        }
        /// <summary>
        /// Handler for one command name. It answers writes and queries with the same action, which
        /// tells them apart by the parameters it gets.
        /// </summary>
        public CmdResAct(string matchStr, Func<string[], ICmdResAct, bool> act)
            : this((List<CmdResAct>)null, matchStr, act)
        {
        }
        /// <summary>
        /// Handler added to a group list. The first handler of a name in the list writes and the
        /// second answers queries, so a set/query pair under one name acts as one command whichever
        /// of the two is looked up; further handlers of the name take over the pair's actions.
        /// </summary>
        public CmdResAct(List<CmdResAct> list, string matchStr, Func<string[], ICmdResAct, bool> act)
            : this()
        {
            this.matchStr = matchStr;
            var head = list?.Find(x => x.MatchStr == matchStr);
            if (head == null)
            {
                actQuery = act;
                actWrite = act;
            }
            else
            {
                if (head.ActQuery == head.ActWrite)
                {
                    head.ActQuery = act;
                }
                actWrite = head.ActWrite;
                actQuery = head.ActQuery;
            }
            list?.Add(this);
        }
        /// <summary>
        /// Handler of a command that several sensors share: matchStrs are the sensor numbers that
        /// the command is answered for.
        /// </summary>
        public CmdResAct(IEnumerable<string> matchStrs, string command, Func<string[], ICmdResAct, bool> act)
            : this((List<CmdResAct>)null, command, act)
        {
            this.SubMatchStrs = matchStrs.ToList();
        }
        /// <summary>
        /// Handler whose match string is the comma-joined names (empty for none).
        /// </summary>
        public CmdResAct(IEnumerable<string> matchStrs, Func<string[], ICmdResAct, bool> act, bool returnsError)
            : this((List<CmdResAct>)null, string.Join(",", matchStrs), act)
        {
            this.returnsError = returnsError;
        }
        /// <summary>
        /// Sensor numbers a shared command answers for; null for a plain handler.
        /// </summary>
        [XmlIgnore]
        public List<string> SubMatchStrs { get; private set; }
        private string matchStr;
        public virtual string MatchStr
        {
            get { return this.matchStr; }
            set { this.matchStr = value; PropertyChanged(this, new PropertyChangedEventArgs("MatchStr")); }
        }
        public virtual string ResStr
        {
            get { return this.resStr; }
            set { this.resStr = value; PropertyChanged(this, new PropertyChangedEventArgs("ResStr")); }
        }
        private string resStr;
        public virtual string ErrCode
        {
            get { return this.errCode; }
            set { this.errCode = value; PropertyChanged(this, new PropertyChangedEventArgs("ErrCode")); }
        }
        private string errCode;
        public virtual bool ReturnsError
        {
            get { return this.returnsError; }
            set { this.returnsError = value; PropertyChanged(this, new PropertyChangedEventArgs("ReturnsError")); }
        }
        private bool returnsError;
        /// <summary>
        /// XmlSerializer skips the actions, so a deserialized rule gets the constructor defaults.
        /// </summary>
        [XmlIgnore]
        public virtual Func<string[], ICmdResAct, bool> ActQuery { get { return this.actQuery; } set { this.actQuery = value; } }
        [XmlIgnore]
        public virtual Func<string[], ICmdResAct, bool> ActWrite { get { return this.actWrite; } set { this.actWrite = value; } }
        /// <summary>
        /// Shallow copy: delegates and event subscribers are shared, and default actions still read
        /// the source's ReturnsError.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Fields split on commas compare numerically when both parse, so "2,10" sorts after "2,9".
        /// With all shared fields equal, a longer left list gives -1 and a shorter one gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var ns1 = this.MatchStr?.Split(','); var ns2 = (obj as CmdResAct)?.MatchStr?.Split(',');
            int res = 0;
            for (int i = 0; i < ns1.Length; i++)
            {
                if (i >= ns2.Length) return -1;
                int nn1, nn2;
                if (int.TryParse(ns1[i], out nn1) && int.TryParse(ns2[i], out nn2))
                {
                    res = nn1.CompareTo(nn2);
                }
                else
                {
                    res = ns1[i].CompareTo(ns2[i]);
                }
                if (res != 0) break;
            }
            if (res == 0 && ns1.Length < ns2.Length) return 1;
            return res;
        }
        public override string ToString()
        {
            return this.MatchStr;
        }
        /// <summary>
        /// A constant hash keeps rules with equal MatchStr hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
        public override bool Equals(object obj)
        {
            var arg = obj as CmdResAct;
            if (arg == null) return false;
            return this.Equals(arg);
        }
        public bool Equals(CmdResAct other)
        {
            if (other == null) return false;
            return other.MatchStr == this.MatchStr;
        }
    }
}

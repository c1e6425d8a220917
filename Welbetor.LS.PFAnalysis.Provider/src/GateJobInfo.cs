/*
 * Holds one gate update job as plain get/set properties with no checks: the kind of update, the
 * target node and gate names, and the gate's info and settings, with ToString giving a short text
 * form.
 */
using Welbetor.LS.PFAnalysis.Model;
namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Change has value zero, so an unassigned UpdateGateType field reads as Change, not None.
    /// </summary>
    public enum UpdateGateType
    {
        Change, New, Delete, None
    }
    public class GateJobInfo
    {
        UpdateGateType updateGateType;
        string targetNodeName;
        string gateName;
        GateInfo gateInfo;
        GateSetting gateSetting;

        public UpdateGateType UpdateGateType
        {
            get { return updateGateType; }
            set { updateGateType = value; }
        }
        public string TargetNodeName
        {
            get {  return targetNodeName; }
            set {  targetNodeName = value; }
        }
        public string GateName
        {
            get {  return gateName; }
            set { gateName = value; }
        }
        public GateInfo GateInfo
        {
            get { return gateInfo; }
            set { gateInfo = value; }
        }
        public GateSetting GateSetting
        {
            get { return gateSetting; }
            set { gateSetting = value; }
        }
        public override string ToString()
        {
            // GateInfo and GateSetting are left out, and a null name adds nothing, because string
            // concatenation treats null as empty.
            return "UpdateGateType=" + UpdateGateType.ToString() + ",TargetNodeName =" + TargetNodeName +
                ",GateName=" +GateName;
        }
    } 
}

/*
 * Defines the common contract for every step in an ActionList. It covers XML serialization, a
 * display description, and flags for live options, WriteSpace allocation and 3D behaviour. It also
 * declares accessors for the Z offset, the connected action and the live option, plus a static
 * helper that compares channel lists.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    public abstract class ActionItem : IXmlDataSerializable
    {
        public abstract string Description { get; }

        public abstract XElement SerializeToXml();

        public abstract void DeserializeFromXml(XElement element);


        /// <summary>
        /// 連動撮影つき
        /// </summary>
        public abstract bool HasLiveOption { get; }

        /// <summary>
        /// 連動撮影が繋がっている
        /// </summary>
        public abstract bool IsConnectedLiveOption { get; }

        /// <summary>
        /// WriteSpaceに領域を確保する
        /// </summary>
        public abstract bool IsWrite { get; }

        /// <summary>
        /// WriteSpaceに領域を確保する 3Dでの動作
        /// </summary>
        public abstract bool IsWirte3D { get; }

        /// <summary>
        /// 3D撮影での必要な撮影を行うかどうか
        /// </summary>
        public abstract bool IsAction3D { get; }

        /// <summary>
        /// Subclasses return null when no Z offset applies, as ActionSoftFocus always does.
        /// </summary>
        public abstract double? GetZOffset();

        public abstract int GetConnectedAction();

        public abstract LiveOption GetLiveOption();

        /// <summary>
        /// Compares element by element in order, so [1,2] and [2,1] differ while two empty lists
        /// are equal; a null argument throws NullReferenceException.
        /// </summary>
        public static bool CompareChList(List<int> ch1, List<int> ch2)
        {
            if (ch1.Count != ch2.Count)
            {
                return false;
            }

            for (int i = 0; i < ch1.Count; i++)
            {
                if (ch1[i] != ch2[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}

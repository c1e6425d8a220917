/*
 * Generates unused internal names and display captions for detection objects, link trees and link
 * nodes in an analysis protocol, and validates captions typed by users. GetNameList and
 * GetCaptionList gather every name or caption already taken, including string values of
 * imaging-method parameters described by AnalysisObjectValueInfo. GetNewName then appends the
 * smallest counter, starting at 1, that is not in that set. The caption checks build on each
 * other: length, file-name characters and reserved prefixes first, then duplicates, then the
 * link-node caption shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.Analysis
{
    public class AnalysisProtocolNameManager
    {
        /// <summary>
        /// These prefixes are also compiled into ReservedWordRegex when the type initializes, so
        /// user captions starting with them are rejected. Reassigning them later changes generated
        /// names but not the reserved patterns, which are built only once.
        /// </summary>
        public static string DetectObjectNamePrefix = "DObj";
        public static string LinkTreeName = "LTree";
        public static string LinkNodeNamePrefix = "LNode";
        public static string DetectObjectCaptionPrefix = "Object";
        public static string LinkTreeCaption = "Cell";

        /// <summary>
        /// Matches any text, one whitespace, then a parenthesized part at the end. For example,
        /// "Cell (Object1)" matches, while "Cell(Object1)" does not, because no whitespace comes
        /// before "(".
        /// </summary>
        public static Regex LinkNodeAutoCaptionRegex = new Regex(@"^.+\s\(.+\)$", RegexOptions.IgnoreCase);

        public static string WORKINGDATA { get { return ImageAnalyzingInformation.WORKINGDATA; } }
        public static string PREVIOUSOUTPUT { get { return ImageAnalyzingInformation.PREVIOUSOUTPUT; } }
        public static string INVALIDOBJECT { get { return "Invalid"; } }
        public static string SRCCH { get { return ImageAnalyzingInformation.SRCCH; } }
        public static string YCVCH { get { return ImageAnalyzingInformation.YCVCH; } }
        public static string YCVDC { get { return ImageAnalyzingInformation.YCVDC; } }
        public static string LINKTREES { get { return ImageAnalyzingInformation.LINKTREES; } }
        public static string TEMPTREE { get { return ImageAnalyzingInformation.TEMPTREE; } }
        public static string TEMPPATH { get { return ImageAnalyzingInformation.TEMPPATH; } }
        public static string LINKNAMETODETECTNAMEDID { get { return ImageAnalyzingInformation.LINKNAMETODETECTNAMEDID; } }
        public static string UNIQUEID { get { return ImageAnalyzingInformation.UNIQUEID; } }
        public static string OBJECTID { get { return ImageAnalyzingInformation.OBJECTID; } }
        public static string OBJECTIDGENERATOR { get { return ImageAnalyzingInformation.OBJECTIDGENERATOR; } }

        /// <summary>
        /// The first two patterns are anchored at both ends and reject only exact matches. The rest
        /// are anchored only at the start, so "invalidCells" fails on "^Invalid" and "dobjA" fails
        /// on "^DObj", case-insensitively. The values are concatenated without Regex.Escape, so
        /// they are read as regex syntax.
        /// </summary>
        public static List<Regex> ReservedWordRegex = new List<Regex>()
        {
            new Regex("^" + WORKINGDATA + "$", RegexOptions.IgnoreCase),
            new Regex("^" + PREVIOUSOUTPUT + "$", RegexOptions.IgnoreCase),
            new Regex("^" + INVALIDOBJECT, RegexOptions.IgnoreCase),
            new Regex("^" + SRCCH, RegexOptions.IgnoreCase),
            new Regex("^" + YCVCH, RegexOptions.IgnoreCase),
            new Regex("^" + YCVDC, RegexOptions.IgnoreCase),
            new Regex("^" + LINKTREES, RegexOptions.IgnoreCase),
            new Regex("^" + TEMPTREE, RegexOptions.IgnoreCase),
            new Regex("^" + TEMPPATH, RegexOptions.IgnoreCase),
            new Regex("^" + LINKNAMETODETECTNAMEDID, RegexOptions.IgnoreCase),
            new Regex("^" + UNIQUEID, RegexOptions.IgnoreCase),
            new Regex("^" + OBJECTID, RegexOptions.IgnoreCase),
            new Regex("^" + OBJECTIDGENERATOR, RegexOptions.IgnoreCase),

            new Regex("^" + DetectObjectNamePrefix, RegexOptions.IgnoreCase),
            new Regex("^" + LinkTreeName, RegexOptions.IgnoreCase),
            new Regex("^" + LinkNodeNamePrefix, RegexOptions.IgnoreCase)
        };

        /// <summary>
        /// Returned through the out parameter of the Check methods. The over-max-length prefix gets
        /// the limit and "." appended, while the link-caption text is used as is.
        /// </summary>
        public static string Error_NameIsNotAvailable_Message { get { return "Name is not available."; } }
        public static string Error_SameName_Message { get { return "Same name exists."; } }
        public static string Error_OverMaxLength_MessagePrefix { get { return "Characters is too long. Max length is "; } }
        public static string Error_SameLinkCaptionRule_MessagePrefix { get { return "Characters is same as rule of link node caption."; } }

        /// <summary>
        /// Extra names in nonUseNameList join the taken set, so the result also avoids names not
        /// yet stored in the protocol. For example, with DObj1 in the protocol and DObj2 passed in,
        /// the result is DObj3.
        /// </summary>
        public static string GetDetectObjectName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
            {
                foreach (var name in nonUseNameList)
                {
                    nameList.Add(name);
                }
            }
            return GetNewName(DetectObjectNamePrefix, nameList, false);
        }
        /// <summary>
        /// Passes isNothingNumberStart as true, so the bare "LTree" is returned while it is free,
        /// and "LTree1", "LTree2", and so on once it is taken.
        /// </summary>
        public static string GetLinkTreeName(AnalysisProtocol protocol)
        {
            return GetNewName(LinkTreeName, GetNameList(protocol), true);
        }
        public static string GetLinkName(AnalysisProtocol protocol)
        {
            return GetNewName(LinkNodeNamePrefix, GetNameList(protocol), false);
        }
        /// <summary>
        /// Uses the case-insensitive caption set, so an existing "object1" blocks "Object1" and
        /// gives "Object2".
        /// </summary>
        public static string GetDetectObjectCaption(AnalysisProtocol protocol)
        {
            return GetNewName(DetectObjectCaptionPrefix, GetCaptionList(protocol), false);
        }
        public static string GetLinkTreeCaption(AnalysisProtocol protocol)
        {
            return GetNewName(LinkTreeCaption, GetNameList(protocol), true);
        }

        /// <summary>
        /// Tries prefix+1, prefix+2 and so on until a candidate is absent, so gaps are filled
        /// first: with {DObj2} the result is DObj1, and with {DObj1, DObj2} it is DObj3. Contains
        /// uses the set's own comparer. The loop ends because the set is finite.
        /// </summary>
        static string GetNewName(string prefix, HashSet<string> nameList, bool isNothingNumberStart)
        {
            if (isNothingNumberStart && !nameList.Contains(prefix))
                return prefix;

            var i = 1;
            string newName;
            bool nameExsits = false;
            do
            {
                newName = prefix + i.ToString();
                i += 1;
                nameExsits = nameList.Contains(newName);
            } while (nameExsits);

            return newName;
        }

        /// <summary>
        /// The set uses the default case-sensitive comparer, unlike GetCaptionList. A null protocol
        /// yields an empty set.
        /// </summary>
        public static HashSet<string> GetNameList(AnalysisProtocol protocol)
        {
            var result = new HashSet<string>();
            if (protocol == null)
                return result;

            //Object Detect
            if (protocol.ObjectDetectSettingList != null)
            {
                foreach (var det in protocol.ObjectDetectSettingList)
                {
                    result.Add(det.Name);
                    // ImagingAlgorithm must be non-null here, because it is enumerated directly.
                    SetUsedNameInImagingAlgorithm(det.ImagingAlgorithm, ref result);
                }
            }

            //Link Tree
            if (protocol.ObjectLinkSetting != null)
            {
                result.Add(protocol.ObjectLinkSetting.Name);
                // SubLinkList is enumerated without a null check, so a non-null ObjectLinkSetting
                // requires a non-null SubLinkList.
                foreach (var link in protocol.ObjectLinkSetting.SubLinkList)
                {
                    result.Add(link.Name);
                }
            }

            return result;
        }

        public static HashSet<string> GetCaptionList(
            AnalysisProtocol protocol,
            bool excludeDetectCaption = false,
            bool excludeLinkTreeCaption = false,
            bool excludeOneToOneLink = false,
            bool excludeOneToManyLink = false
            )
        {
            // The comparison ignores case under the current culture, so every caption check
            // against this set treats "Cell" and "cell" as the same caption.
            var result = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            if (protocol == null)
                return result;

            //Object Detect
            if (protocol.ObjectDetectSettingList != null)
            {
                foreach (var det in protocol.ObjectDetectSettingList)
                {
                    if (!excludeDetectCaption)
                    {
                        result.Add(det.Caption);
                    }
                    // Parameter values from imaging algorithms are added even when
                    // excludeDetectCaption is true; only the detect captions themselves are
                    // skipped.
                    SetUsedNameInImagingAlgorithm(det.ImagingAlgorithm, ref result);
                }
            }

            //Link Tree
            if (protocol.ObjectLinkSetting != null)
            {
                if (!excludeLinkTreeCaption)
                {
                    result.Add(protocol.ObjectLinkSetting.Caption);
                }
                foreach (var link in protocol.ObjectLinkSetting.SubLinkList)
                {
                    // Links with any other relationship type are always added, whatever the two
                    // flags say.
                    if (excludeOneToOneLink && link.Relationship == RelationshipType.OneToOne)
                        continue;
                    if (excludeOneToManyLink && link.Relationship == RelationshipType.OneToMany)
                        continue;
                    result.Add(link.Caption);
                }
            }

            return result;
        }

        static void SetUsedNameInImagingAlgorithm(ImagingAlgorithm algorithm, ref HashSet<string> list)
        {
            foreach (ImagingMethod method in algorithm)
            {
                // Every method in the algorithm must have an entry under its MethodName in
                // MethodInfoDic for this lookup.
                var methodInfo = ImagingMethodInfoProvider.MethodInfoDic[method.MethodName];
                foreach (var param in method.ParameterList)
                {
                    // SingleOrDefault throws if two parameter infos share the same name, and
                    // yields null when none matches, in which case the parameter is skipped.
                    var paramInfo = methodInfo.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                    if (paramInfo != null && paramInfo.ValueInfo is AnalysisObjectValueInfo)
                    {
                        // A ValueObj that is not a string becomes null through "as", and that null
                        // is still added to the set.
                        var value = param.ValueObj as string;
                        list.Add(value);
                    }
                }
            }
        }


        /// <summary>
        /// Set Message if error.
        /// </summary>
        /// <param name="message">error message</param>
        /// <returns>No Error then return true.</returns>
        public static bool CheckCaption(string str, out string message, int maxLength = 25)
        {
            // A null or empty caption also gets the over-length message. With the default limit of
            // 25, a 26-character caption fails with "...Max length is 25.".
            if (string.IsNullOrEmpty(str) || str.Length > maxLength)
            {
                message = Error_OverMaxLength_MessagePrefix + maxLength.ToString() + ".";
                return false;
            }

            // The message from FileUtil is passed back unchanged when its character check fails.
            if (!FileUtil.CheckInvalidCharInFileName(str))
            {
                message = FileUtil.Error_InvalidChar_Message;
                return false;
            }

            if (!CheckReservedWordRegex(str))
            {
                message = Error_NameIsNotAvailable_Message;
                return false;
            }

            // On success the message is null, which callers can test instead of the return value.
            message = null;
            return true;
        }
        /// <summary>
        /// Duplicate detection follows checkList's comparer. With a set from GetCaptionList, "cell"
        /// collides with "Cell", but with GetNameList it does not. When an earlier check fails, its
        /// message is kept.
        /// </summary>
        public static bool CheckCaption(string str, HashSet<string> checkList , out string message, int maxLength = 25)
        {
            if (!CheckCaption(str, out message, maxLength))
                return false;

            if (checkList != null && checkList.Contains(str))
            {
                message = Error_SameName_Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Object Detect Caption Check
        /// </summary>
        public static bool CheckCaptionOfObjectDetect(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            if (!CheckCaption(str, checkList, out message, maxLength))
                return false;

            // Rejects captions shaped like automatic link-node captions, such as "A (B)", so user
            // captions cannot be mistaken for them.
            if (LinkNodeAutoCaptionRegex.Match(str).Success)
            {
                message = Error_SameLinkCaptionRule_MessagePrefix;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Link Tree Caption Check
        /// </summary>
        public static bool CheckCaptionOfLinkTree(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            // Link-tree captions follow exactly the same rules as object-detect captions.
            if (!CheckCaptionOfObjectDetect(str, checkList, out message, maxLength))
                return false;

            return true;

        }
        public static bool CheckReservedWordRegex(string str)
        {
            // Null or empty input is treated as reserved. The loop stops at the first matching
            // pattern.
            if (str == null || str == "")
                return false;

            foreach (Regex regex in ReservedWordRegex)
            {
                if (regex.Match(str).Success)
                    return false;
            }

            return true;
        }
    }
}

/*
 * Generates unique default names and captions for analysis-protocol items and checks captions
 * typed by users. Each generator collects the strings already in use from the protocol or feature
 * settings into a HashSet, adds any caller-supplied names, and hands the set to GetNewName or
 * GetNewNameAlphabet, which append a rising counter to a prefix until the result is not in the
 * set. The CheckCaption overloads run in layers: length, characters and reserved words first, then
 * duplicates, then rules for each kind of item. UpdateLinkCaption carries detect-setting caption
 * changes into link node captions. The reserved-word patterns, InvalidChars and FeatureCaptions
 * are static state built once when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class AnalysisProtocolNameManager
    {
        /// <summary>
        /// These values are also compiled into ReservedWordRegex, so captions that equal them, or
        /// start with them, are refused.
        /// </summary>
        public static string WORKINGDATA => ImageAnalyzingInformation.WORKINGDATA;
        public static string PREVIOUSOUTPUT => ImageAnalyzingInformation.PREVIOUSOUTPUT;
        public static string REFERENCENONE => ImageAnalyzingInformation.REFERENCENONE;
        public static string SRCCH => ImageAnalyzingInformation.SRCCH;
        public static string YCVCH => ImageAnalyzingInformation.YCVCH;
        public static string CPX => ImageAnalyzingInformation.CPX;
        public static string CPY => ImageAnalyzingInformation.CPY;
        public static string LINKTREES => ImageAnalyzingInformation.LINKTREES;
        public static string TEMPTREE => ImageAnalyzingInformation.TEMPTREE;
        public static string LINKNAMETODETECTNAMEDID => ImageAnalyzingInformation.LINKNAMETODETECTNAMEDID;
        public static string UNIQUEID => ImageAnalyzingInformation.UNIQUEID;
        public static string OBJECTID => ImageAnalyzingInformation.OBJECTID;
        public static string TRACKINGID => ImageAnalyzingInformation.TRACKINGID;
        public static string OBJECTIDGENERATOR => ImageAnalyzingInformation.OBJECTIDGENERATOR;
        public static string ONEANALYSISPARAM => ImageAnalyzingInformation.ONEANALYSISPARAM;
        public static string TRACKINGPARAM => ImageAnalyzingInformation.TRACKINGPARAM;

        /// <summary>
        /// These are non-readonly fields, but the first three are read into ReservedWordRegex only
        /// once, during type initialization. Assigning a new value later changes generated names
        /// but not the reserved patterns. They must stay declared above ReservedWordRegex, because
        /// static initializers run in textual order. If they came later they would still be null,
        /// "^" + null would give "^", and that pattern matches every string.
        /// </summary>
        public static string DetectObjectNamePrefix = "DObj";
        public static string LinkTreeNamePrefix = "LTree";
        public static string LinkNodeNamePrefix = "LNode";
        public static string GateNamePrefix = "Gate";
        public static string GraphNamePrefix = "Graph";
        public static string UserExpressionPrefix = "Ex";

        public static string UserExpressionPropertyPrefix => "Value";

        /// <summary>
        /// Prefixes for generated captions, such as "Object1", "Cell1" or "Expression1".
        /// </summary>
        public static string DetectObjectCaptionPrefix = "Object";
        public static string LinkTreeCaptionPrefix = "Cell";
        public static string UserExpressionCaptionPrefix = "Expression";

        /// <summary>
        /// These messages are handed back through the out parameter of the Check methods.
        /// </summary>
        public static string Error_NameIsNotAvailable_Message => "Name is not available.";
        public static string Error_SameName_Message => "Same name exists.";

        /// <summary>
        /// CheckCaption appends the limit and a period, giving for example "Characters is too long.
        /// Max length is 25."
        /// </summary>
        public static string Error_OverMaxLength_MessagePrefix
        {
            get => "Characters is too long. Max length is ";
        }

        public static string Error_SameLinkCaptionRule_MessagePrefix => "Characters is same as rule of link node caption.";

        /// <summary>
        /// Matches any caption of the form "text (text)": at least one character, a whitespace
        /// character, and non-empty parenthesized text at the end. "Nucleus (Cell1)" matches;
        /// "Nucleus(Cell1)" does not, because the space is missing. Captions for channels, detect
        /// objects, link trees and gates are refused when they match.
        /// </summary>
        public static System.Text.RegularExpressions.Regex LinkNodeAutoCaptionRegex
            = new System.Text.RegularExpressions.Regex("^.+\\s\\(.+\\)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// CheckCaptionOfUserExpression refuses any user expression caption containing one of these
        /// strings, after the general checks pass.
        /// </summary>
        public static List<string> UserExpressionInvalidChars = new List<string> { "(" };

        /// <summary>
        /// Loaded once at type initialization. CheckCaptionOfUserExpression compares a caption
        /// against it after stripping the trailing digits.
        /// </summary>
        public static HashSet<string> FeatureCaptions = AnalysisProtocolUtility.GetAllFeatureCaptionList();

        /// <summary>
        /// All patterns ignore case. The three WORKINGDATA/PREVIOUSOUTPUT/REFERENCENONE patterns
        /// and "TrackLine" are anchored at both ends, so only an exact match is refused. The others
        /// are anchored only at the start, so any caption that begins with them is refused. For
        /// example, "dobj7", "DObjects" and "InvalidArea" all fail, which keeps user captions away
        /// from the generated "DObj", "LTree" and "LNode" names.
        /// </summary>
        public static List<System.Text.RegularExpressions.Regex> ReservedWordRegex
            = new List<System.Text.RegularExpressions.Regex>()
            {
                new System.Text.RegularExpressions.Regex("^" + WORKINGDATA + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + PREVIOUSOUTPUT + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + REFERENCENONE + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^Invalid", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + SRCCH, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + YCVCH, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + CPX, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + CPY, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + LINKTREES, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + TEMPTREE, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + LINKNAMETODETECTNAMEDID, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + UNIQUEID, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + OBJECTID, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + TRACKINGID, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + OBJECTIDGENERATOR, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + ONEANALYSISPARAM, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + TRACKINGPARAM, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + DetectObjectNamePrefix, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + LinkTreeNamePrefix, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^" + LinkNodeNamePrefix, System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                new System.Text.RegularExpressions.Regex("^TrackLine$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
            };

        /// <summary>
        /// Set by the static constructor. CheckInvalidChar tests captions against it.
        /// </summary>
        public static char[] InvalidChars;

        /// <summary>
        /// Runs after the field initializers. It copies FileUtil.InvalidCharsOfFile and adds '.',
        /// ',' and '\\', so captions follow the file-name character rules plus these three
        /// characters.
        /// </summary>
        static AnalysisProtocolNameManager()
        {
            // Three slots are added at indexes Length, Length + 1 and Length + 2 for the extra
            // characters written below.
            var invalidChars = new char[FileUtil.InvalidCharsOfFile.Length + 3];
            for (int i = 0; i < Welbetor.LS.PF.Utility.FileUtil.InvalidCharsOfFile.Length; i++)
            {
                invalidChars[i] = FileUtil.InvalidCharsOfFile[i];
            }
            invalidChars[Welbetor.LS.PF.Utility.FileUtil.InvalidCharsOfFile.Length] = '.';
            invalidChars[Welbetor.LS.PF.Utility.FileUtil.InvalidCharsOfFile.Length + 1] = ',';
            invalidChars[Welbetor.LS.PF.Utility.FileUtil.InvalidCharsOfFile.Length + 2] = '\\';
            // The field is assigned only once the array is fully filled.
            InvalidChars = invalidChars;
        }

        public static string METHOD_PARAMETER_NAME => "method";
        public static string DIVISIONMODE_PARAMETER_NAME => "divisionMode";
        /// <summary>
        /// This is declared const because it is used as the default value of maxLength in every
        /// Check method, and default parameter values must be compile-time constants.
        /// </summary>
        public const int CaptionMaxLengthOfChannel = 25;

        /// <summary>
        /// Names from every kind of item share one case-sensitive set, so a generated name is
        /// unique across detect objects, links, gates, graphs and algorithm parameter values.
        /// Example: if "DObj1" and "DObj3" are in use, the result is "DObj2". With a null protocol,
        /// only nonUseNameList is considered.
        /// </summary>
        public static string GetDetectObjectName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewName(DetectObjectNamePrefix, nameList, false);
        }

        /// <summary>
        /// Uses the same shared name set as GetDetectObjectName, with the "LTree" prefix.
        /// </summary>
        public static string GetLinkTreeName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewName(LinkTreeNamePrefix, nameList, false);
        }

        /// <summary>
        /// Uses the same shared name set, with the "LNode" prefix.
        /// </summary>
        public static string GetLinkName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewName(LinkNodeNamePrefix, nameList, false);
        }

        /// <summary>
        /// Uses the same shared name set, but the counter is turned into its suffix by
        /// WellNameConvertor.ConvertRowNormal instead of being written as a number.
        /// </summary>
        public static string GetGateName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewNameAlphabet(GateNamePrefix, nameList, false);
        }

        /// <summary>
        /// Passes a null protocol, so no protocol names are checked. Feeding back the growing list
        /// as nonUseNameList makes each call skip the names already produced, which yields count
        /// distinct names in counter order. A count of zero or less returns an empty list.
        /// </summary>
        public static List<string> GetGateNames(int count)
        {
            var nameList = new List<string>();
            for (var i = 0; i < count; i++)
            {
                nameList.Add(GetGateName(null, nameList));
            }
            return nameList;
        }

        /// <summary>
        /// Gate graph names are part of the shared set, so a new graph name never repeats an
        /// existing gate's GraphName.
        /// </summary>
        public static string GetGraphName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetNameList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewName(GraphNamePrefix, nameList, false);
        }

        /// <summary>
        /// Only the Name values of expression features are checked here, so an "Ex" name may repeat
        /// a name used elsewhere in the protocol.
        /// </summary>
        public static string GetNewExpressionFeatureName(
            FeatureSettingList featureSettingList, List<string> nonUseNameList = null)
        {
            var nameList = GetExpressionNameList(featureSettingList);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            return GetNewName(UserExpressionPrefix, nameList, false);
        }

        /// <summary>
        /// The caption set ignores case, so an existing "object1" blocks "Object1". Numbering
        /// always starts at 1, even when the bare prefix is free.
        /// </summary>
        public static string GetDetectObjectCaption(AnalysisProtocol protocol)
        {
            var nameList = GetCaptionList(protocol);
            return GetNewName(DetectObjectCaptionPrefix, nameList, false);
        }

        /// <summary>
        /// With a null protocol the set is empty and the bare prefix "Cell" is returned. With a
        /// protocol, numbering starts at "Cell1" even if "Cell" is unused.
        /// </summary>
        public static string GetLinkTreeCaption(AnalysisProtocol protocol)
        {
            var nameList = GetCaptionList(protocol);
            var isProtocolNull = protocol == null ? true : false;
            return GetNewName(LinkTreeCaptionPrefix, nameList, isProtocolNull);
        }

        /// <summary>
        /// The prefix is empty, so with a protocol the caption is just the ConvertRowNormal value
        /// of the first counter whose result is not already a caption, compared without regard to
        /// case.
        /// </summary>
        public static string GetGateCaption(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            var nameList = GetCaptionList(protocol);
            if (nonUseNameList != null)
                foreach (var s in nonUseNameList) nameList.Add(s);
            var isProtocolNull = protocol == null ? true : false;
            return GetNewNameAlphabet("", nameList, isProtocolNull);
        }

        public static string GetUserExpressionCaption(FeatureSettingList featureSettingList)
        {
            var nameList = GetExpressionCaptionList(featureSettingList);
            return GetNewName(UserExpressionCaptionPrefix, nameList, false);
        }

        /// <summary>
        /// Returns the lowest free suffix, so gaps are reused. Example: with {"Cell", "Cell1",
        /// "Cell3"} and isNothingNumberStart true, "Cell" is taken, "Cell1" is taken, and "Cell2"
        /// is returned. Whether case matters depends on the comparer of nameList. nameList must be
        /// non-null whenever the early return is not taken. The loop ends because the set is
        /// finite.
        /// </summary>
        public static string GetNewName(string prefix, HashSet<string> nameList, bool isNothingNumberStart)
        {
            if (isNothingNumberStart && !nameList.Contains(prefix))
            {
                return prefix;
            }
            var num = 1;
            string newName;
            var isExist = false;
            do
            {
                // num is incremented after building the candidate, so when the loop exits, newName
                // holds the free name rather than the next one.
                newName = prefix + num;
                num++;
                isExist = nameList.Contains(newName);
            } while (isExist);
            return newName;
        }

        /// <summary>
        /// Same search as GetNewName, except that each counter value is converted by
        /// WellNameConvertor.ConvertRowNormal before being appended.
        /// </summary>
        private static string GetNewNameAlphabet(string prefix, HashSet<string> nameList, bool isNothingNumberStart)
        {
            if (isNothingNumberStart && !nameList.Contains(prefix))
            {
                return prefix;
            }
            var num = 1;
            string newName;
            var isExist = false;
            do
            {
                newName = prefix + Welbetor.LS.PF.Utility.WellNameConvertor.ConvertRowNormal(num);
                num++;
                isExist = nameList.Contains(newName);
            } while (isExist);
            return newName;
        }

        /// <summary>
        /// Builds the set that every name generator checks against. It uses the default comparer,
        /// so the check is case-sensitive. A null protocol gives an empty set. Otherwise
        /// protocol.ImagingAnalysisProtocol and each link setting's SubLinkSettingList are
        /// dereferenced and must be non-null.
        /// </summary>
        public static HashSet<string> GetNameList(AnalysisProtocol protocol)
        {
            var nameList = new HashSet<string>();
            if (protocol == null)
            {
                return nameList;
            }
            var detectSettingList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            if (detectSettingList != null)
            {
                foreach (var detectSetting in detectSettingList)
                {
                    nameList.Add(detectSetting.Name);
                    // Adds the string values of algorithm parameters typed as analysis objects, so
                    // those names count as used even though no setting carries them as its Name.
                    SetUsedNameInImagingAlgorithm(detectSetting.ImagingAlgorithm, ref nameList);
                }
            }
            var linkSettingList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            if (linkSettingList != null)
            {
                foreach (var linkSetting in linkSettingList)
                {
                    nameList.Add(linkSetting.Name);
                    foreach (var subLinkSetting in linkSetting.SubLinkSettingList)
                    {
                        nameList.Add(subLinkSetting.Name);
                    }
                }
            }
            var gateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
            if (gateSettingList != null)
            {
                foreach (var gateSetting in gateSettingList)
                {
                    foreach (var item in gateSetting.GateInfoList)
                    {
                        nameList.Add(item.Name);
                        // Both the gate name and its graph name are taken, because names for gates
                        // and graphs come from the same set.
                        nameList.Add(item.GraphName);
                    }
                }
            }
            return nameList;
        }

        /// <summary>
        /// Collects only expression feature names, using the default case-sensitive comparer. A
        /// null list gives an empty set.
        /// </summary>
        public static HashSet<string> GetExpressionNameList(FeatureSettingList featureSettingList)
        {
            var nameList = new HashSet<string>();
            if (featureSettingList == null)
            {
                return nameList;
            }
            foreach (var featureSetting in featureSettingList)
            {
                foreach (var item in featureSetting.ExpressionFeatureInfoList)
                {
                    nameList.Add(item.Name);
                }
            }
            return nameList;
        }

        /// <summary>
        /// Each flag removes one category from the set, so a caption can be checked against all
        /// other captions without clashing with a chosen kind. excludeDetectCaption drops only the
        /// detect captions; the algorithm parameter values are still added. excludeLinkTreeCaption
        /// affects only top-level link settings, while sub-links are filtered by their
        /// Relationship.
        /// </summary>
        public static HashSet<string> GetCaptionList(AnalysisProtocol protocol, bool excludeDetectCaption = false, bool excludeLinkTreeCaption = false, bool excludeOneToOneLink = false, bool excludeOneToManyLink = false, bool excludeGate = false)
        {
            // Captions are compared by the current culture without regard to case, so
            // CheckCaption's duplicate test treats "Cell1" and "cell1" as the same caption.
            var nameList = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            if (protocol == null)
            {
                return nameList;
            }
            var detectSettingList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            if (detectSettingList != null)
            {
                foreach (var detectSetting in detectSettingList)
                {
                    if (!excludeDetectCaption) nameList.Add(detectSetting.Caption);
                    SetUsedNameInImagingAlgorithm(detectSetting.ImagingAlgorithm, ref nameList);
                }
            }
            var linkSettingList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            if (linkSettingList != null)
            {
                foreach (var linkSetting in linkSettingList)
                {
                    if (!excludeLinkTreeCaption) nameList.Add(linkSetting.Caption);
                    foreach (var subLinkSetting in linkSetting.SubLinkSettingList)
                    {
                        // A sub-link is skipped only when its own Relationship type is excluded.
                        // Sub-links of any other relationship are always added.
                        if ((excludeOneToOneLink && subLinkSetting.Relationship == RelationshipType.OneToOne)
                            || (excludeOneToManyLink && subLinkSetting.Relationship == RelationshipType.OneToMany))
                        {
                            continue;
                        }
                        nameList.Add(subLinkSetting.Caption);
                    }
                }
            }
            var gateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
            // excludeGate skips every gate caption at once.
            if (gateSettingList != null && !excludeGate)
            {
                foreach (var gateSetting in gateSettingList)
                {
                    foreach (var item in gateSetting.GateInfoList)
                    {
                        nameList.Add(item.Caption);
                    }
                }
            }
            return nameList;
        }

        /// <summary>
        /// Finds each method's metadata in ImagingMethodInfoManager.MethodInfoDic, keyed by
        /// MethodName.ToString(). The indexer throws if the key is absent, and SingleOrDefault
        /// throws if two parameter infos share one name. A matching parameter whose value is not a
        /// string becomes null through the as cast, and that null is added to the set.
        /// </summary>
        private static void SetUsedNameInImagingAlgorithm(ImagingAlgorithm algorithm, ref HashSet<string> list)
        {
            foreach (var method in algorithm)
            {
                var info = ImagingMethodInfoManager.MethodInfoDic[method.MethodName.ToString()];
                foreach (var param in method.ParameterList)
                {
                    var valueInfo = info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                    if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                    {
                        var name = param.ValueObj as string;
                        list.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the default case-sensitive comparer, unlike GetCaptionList. A null list gives an
        /// empty set.
        /// </summary>
        public static HashSet<string> GetExpressionCaptionList(FeatureSettingList featureSettingList)
        {
            var nameList = new HashSet<string>();
            if (featureSettingList == null)
            {
                return nameList;
            }
            foreach (var featureSetting in featureSettingList)
            {
                foreach (var item in featureSetting.ExpressionFeatureInfoList)
                {
                    nameList.Add(item.Caption);
                }
            }
            return nameList;
        }

        /// <summary>
        /// Returns true when the string passes, meaning none of the InvalidChars occur in it. Null
        /// or empty returns false. Example: "a.b" returns false because '.' was added to
        /// InvalidChars.
        /// </summary>
        public static bool CheckInvalidChar(string str)
        {
            if (str == null || str == "") return false;
            return (str.IndexOfAny(InvalidChars) < 0);
        }

        /// <summary>
        /// Checks run in order, and the first failure sets the message: length, then characters,
        /// then reserved words. str must be non-null, because Length is read before any null test.
        /// An empty string passes the length check and then fails CheckInvalidChar, so it reports
        /// the invalid-character message.
        /// </summary>
        public static bool CheckCaption(string str, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (str.Length > maxLength)
            {
                message = Error_OverMaxLength_MessagePrefix + maxLength + ".";
                return false;
            }
            if (!CheckInvalidChar(str))
            {
                message = FileUtil.Error_InvalidChar_Message;
                return false;
            }

            if (!CheckReservedWordRegex(str))
            {
                message = Error_NameIsNotAvailable_Message;
                return false;
            }
            // On success the message is null, and callers of the overloads rely on that value when
            // they return true.
            message = null;
            return true;
        }

        /// <summary>
        /// A null checkList skips the duplicate test. Whether "Cell1" clashes with "cell1" depends
        /// on the comparer of checkList; sets from GetCaptionList ignore case.
        /// </summary>
        public static bool CheckCaption(string str, HashSet<string> checkList, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (!CheckCaption(str, out message, maxLength))
            {
                return false;
            }
            if (checkList != null && checkList.Contains(str))
            {
                message = Error_SameName_Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no duplicate check. Beyond the basic rules, it refuses only captions shaped like an
        /// automatic link node caption.
        /// </summary>
        public static bool CheckCaptionOfChannel(string str, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (!CheckCaption(str, out message, maxLength))
            {
                return false;
            }
            // Example: "DAPI (Cell1)" matches and is refused with
            // Error_SameLinkCaptionRule_MessagePrefix.
            if (LinkNodeAutoCaptionRegex.Match(str).Success)
            {
                message = Error_SameLinkCaptionRule_MessagePrefix;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the duplicate check first and then the link-caption pattern, so a caption that
        /// is both a duplicate and pattern-shaped reports Error_SameName_Message.
        /// </summary>
        public static bool CheckCaptionOfObjectDetect(string str, HashSet<string> checkList, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (!CheckCaption(str, checkList, out message, maxLength))
            {
                return false;
            }
            if (LinkNodeAutoCaptionRegex.Match(str).Success)
            {
                message = Error_SameLinkCaptionRule_MessagePrefix;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Link tree captions follow exactly the rules for object detect captions.
        /// </summary>
        public static bool CheckCaptionOfLinkTree(string str, HashSet<string> checkList, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (!CheckCaptionOfObjectDetect(str, checkList, out message, maxLength))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order is: the basic and duplicate checks, then the characters in
        /// UserExpressionInvalidChars, then a comparison against feature captions with trailing
        /// digits removed.
        /// </summary>
        public static bool CheckCaptionOfUserExpression(string str, HashSet<string> checkList, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            if (!CheckCaption(str, checkList, out message, maxLength))
            {
                return false;
            }

            foreach (var item in UserExpressionInvalidChars)
            {
                if (str.Contains(item))
                {
                    message = FileUtil.Error_InvalidChar_Message;
                    return false;
                }
            }

            // \d in .NET also matches non-ASCII Unicode digits. Example: if FeatureCaptions holds
            // "Area", then both "Area" and "Area12" are refused, while "12Area" is compared whole
            // and passes.
            string baseCaption = System.Text.RegularExpressions.Regex.Replace(str, "\\d*$", "");
            if (FeatureCaptions.Contains(baseCaption))
            {
                message = Error_NameIsNotAvailable_Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gate captions follow the same rules as link tree captions, and so the same rules as
        /// object detect captions.
        /// </summary>
        public static bool CheckCaptionOfGate(string str, HashSet<string> checkList, out string message, int maxLength = CaptionMaxLengthOfChannel)
        {
            return CheckCaptionOfLinkTree(str, checkList, out message, maxLength);
        }

        /// <summary>
        /// Returns true when the string is allowed. Null or empty returns false. It stops at the
        /// first pattern that matches.
        /// </summary>
        public static bool CheckReservedWordRegex(string str)
        {
            if (str == null || str == "") return false;
            foreach (var item in ReservedWordRegex)
            {
                if (item.Match(str).Success)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches new detect settings to old ones by Name and records the old and new caption of
        /// each one that changed. It then walks the nodes of each link and passes each change to
        /// the node whose TrgetNode names that setting, using StringUtil.ReplaceFirstItem. The
        /// protocol's nodes are changed in place.
        /// </summary>
        public static void UpdateLinkCaption(ImagingAnalysisProtocol targetProtocol,
            ObjectDetectSettingList oldDetectSettingList)
        {
            var newDetectSettingList = targetProtocol.ObjectDetectSettingList;
            var detectSettingChangeItemDic
                = new Dictionary<string, System.Tuple<string, string>>();

            foreach (var newItem in newDetectSettingList)
            {
                // SingleOrDefault throws if oldDetectSettingList holds two settings with the same
                // Name. The Add below throws if the new list holds two changed settings with the
                // same Name.
                var oldItem = oldDetectSettingList.SingleOrDefault(item => item.Name == newItem.Name);
                if (oldItem != null && oldItem.Caption != newItem.Caption)
                {
                    detectSettingChangeItemDic.Add(newItem.Name,
                        new System.Tuple<string, string>(oldItem.Caption, newItem.Caption));
                }
            }

            foreach (var linkSetting in targetProtocol.ObjectLinkSettingList)
            {
                // This is rebuilt for each link and filled while that link's nodes are walked. A
                // child can therefore pick up its parent's change only if GetNodeList returns the
                // parent earlier.
                var linkSettingChangeItemDic
                    = new Dictionary<string, System.Tuple<string, string>>();
                foreach (var nodeSetting in linkSetting.GetNodeList())
                {
                    if (detectSettingChangeItemDic.ContainsKey(nodeSetting.TrgetNode))
                    {
                        var item = detectSettingChangeItemDic[nodeSetting.TrgetNode];
                        var oldLink = nodeSetting.Caption;
                        // The node's caption is rewritten with the detect setting's old and new
                        // caption, and the change is recorded under the node's Name so that its
                        // sub-links can apply it too.
                        var name = StringUtil.ReplaceFirstItem(nodeSetting.Caption, item.Item1, item.Item2);
                        linkSettingChangeItemDic.Add(nodeSetting.Name,
                            new System.Tuple<string, string>(oldLink, name));
                        nodeSetting.Caption = name;
                    }
                    // Only nodes changed through their own TrgetNode are recorded, so this parent
                    // rule reaches direct children of those nodes. A node that matches both rules
                    // has the second substitution applied to its already-updated caption.
                    if (nodeSetting is SubLinkSetting
                        && linkSettingChangeItemDic.ContainsKey(((SubLinkSetting) nodeSetting).ParentNode))
                    {
                        var sub = (SubLinkSetting) nodeSetting;
                        var par = linkSettingChangeItemDic[sub.ParentNode];
                        var name = StringUtil.ReplaceFirstItem(sub.Caption, par.Item1, par.Item2);
                        nodeSetting.Caption = name;
                    }
                }
            }
        }
    }
}

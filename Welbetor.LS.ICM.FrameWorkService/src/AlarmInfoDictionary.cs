/*
 * Looks up alarm text by code. The constructor loads an XML definition file, reads its language
 * list and selects the first language. GetAlarmInfo then fills an AlarmInfo from that file in
 * SelectedLanguage, or, for UI cultures other than en-US, from compiled resources first with the
 * file as fallback. Codes that cannot be found come back titled "Unknown Alarm Code" rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Welbetor.LS.ICM.FrameWorkService.Properties;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class AlarmInfoDictionary
    {
        private XElement root;

        public AlarmInfoDictionary(string alarmDefineFolder, string alarmDefineFile)
        {
            this.Initialize(Path.Combine(alarmDefineFolder, alarmDefineFile));
        }

        /// <summary>
        /// Initializes from the specified alarm define file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void Initialize(string fileName)
        {
            // Any load or parse failure is swallowed, leaving root, Languages and SelectedLanguage
            // null; later lookups from the definition file then report an unknown alarm code.
            try
            {
                // AlarmDefine.xmlを読み込んで、言語リソースの一覧を取得する
                root = XElement.Load(fileName);

                // Expects Langs/Lang children under the root, each with a ShortName attribute and
                // the display name as text. A Lang without ShortName throws here and leaves
                // SelectedLanguage null.
                IEnumerable<XElement> xe = root.Element("Langs").Elements("Lang");
                Languages = new List<Lang>();
                foreach (var item in xe)
                {
                    var lang = new Lang()
                    {
                        ShortName = item.Attribute("ShortName").Value,
                        Name = item.Value,
                    };

                    Languages.Add(lang);
                }

                // The first listed language is the default; an empty list makes First throw, which
                // is swallowed below.
                SelectedLanguage = Languages.First();
            }
            catch (Exception)
            {
            }
        }

        public List<Lang> Languages { get; private set; }

        public Lang SelectedLanguage { get; set; }

        /// <summary>
        /// Gets the alarm information.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public AlarmInfo GetAlarmInfo(int code)
        {
            var result = new AlarmInfo()
            {
                Code = code
            };

            if (Thread.CurrentThread.CurrentUICulture.Name.Equals("en-US", StringComparison.OrdinalIgnoreCase))
            {
                GetAlarmInfoFromAlarmDefineXML(ref result);
            }
            else
            {
                // 言語リソースから取得
                GetAlarmInfoFromLanguageResources(ref result);

                // 言語リソースに情報がなければ、リソースファイルから取得
                if (result.Title == null)
                    GetAlarmInfoFromAlarmDefineXML(ref result);
            }

            return result;
        }

        /// <summary>
        /// Gets the alarm information from alarm define XML.
        /// </summary>
        /// <param name="alarmInfo">The alarm information.</param>
        public void GetAlarmInfoFromAlarmDefineXML(ref AlarmInfo alarmInfo)
        {
            // 必ずどれかの言語情報が含まれるはず
            int code = alarmInfo.Code;
            if (root == null || SelectedLanguage == null)
            {
                alarmInfo.Title = "Unknown Alarm Code";
                return;
            }
            var alarmDefine =
                from e in root.Elements("AlarmDefine")
                where (int.TryParse(e.Attribute("Code").Value, out int c) ? c : 0) == code
                select e;

            // SingleOrDefault throws when two AlarmDefine elements share the same code, and yields
            // null when none does.
            var xe = alarmDefine.SingleOrDefault();
            if (xe == null)
            {
                alarmInfo.Title = "Unknown Alarm Code";
                return;
            }

            // Each Title, Message and Action has one child per language, picked by a Lang
            // attribute equal to the selected ShortName. Single throws if none or several of them
            // match.
            var select = new Func<XElement, bool>(e => e.Attribute("Lang").Value == SelectedLanguage.ShortName);

            var notify = xe.Attribute("IsNotifyExternalControl");
            if (notify != null)
            {
                // Only an explicit attribute overrides the default of true set in AlarmInfo.
                alarmInfo.IsNotifyExternalControl = (bool)notify;
            }

            var elmTitle = xe.Elements("Title");
            if (elmTitle != null)
            {
                alarmInfo.Title = elmTitle.Single(select).Value;
            }
            if (xe.Elements("Message") != null)
            {
                alarmInfo.Message = xe.Elements("Message").Single(select).Value;
            }
            var elemAction = xe.Elements("Action");
            // Action is optional, so it is looked up only when at least one Action element exists.
            // Title and Message are read unconditionally.
            if (elemAction != null && elemAction.Count() > 0)
            {
                alarmInfo.Action = xe.Elements("Action").Single(select).Value;
            }
            // Figure is not language-specific: the first Figure element's text is used as is.
            if (xe.Element("Figure") != null)
            {
                alarmInfo.Figure = xe.Element("Figure").Value;
            }
        }

        /// <summary>
        /// Gets the alarm information from language resources.
        /// </summary>
        /// <param name="alarmInfo">The alarm information.</param>
        private void GetAlarmInfoFromLanguageResources(ref AlarmInfo alarmInfo)
        {
            // Resource keys are the decimal code plus a suffix. For example, code 1203 reads
            // 1203_Title, then 1203_Message, 1203_Action and 1203_Figure.
            alarmInfo.Title = Resources.ResourceManager.GetString(alarmInfo.Code.ToString() + "_Title");

            if (alarmInfo.Title != null)
            {
                alarmInfo.Message = Resources.ResourceManager.GetString(alarmInfo.Code.ToString() + "_Message");
                alarmInfo.Action = Resources.ResourceManager.GetString(alarmInfo.Code.ToString() + "_Action");
                alarmInfo.Figure = Resources.ResourceManager.GetString(alarmInfo.Code.ToString() + "_Figure");
            }
        }
    }
}

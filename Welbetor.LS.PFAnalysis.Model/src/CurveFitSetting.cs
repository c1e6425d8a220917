/*
 * Holds the settings for the curve-fitting Python process: the path of its compiled script and the
 * list of network nodes used to reach it. GetInstance reads an instance from an XML element, and
 * GetElement writes it back under the same element names. GenDefault supplies the default path and
 * a single node. GetCurveFitSetting returns a clone with the user's port list applied, and Clone
 * copies the path and every node so that the copy shares neither with the source.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.Security;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Utility.Univ;
using Welbetor.LS.PF.Utility.Univ.Conditions;
using Welbetor.LS.PF.Utility.Univ.Logger;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Log;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 曲線回帰設定クラス
    /// </summary>
    [Serializable]
    public class CurveFitSetting :ICloneable
    {
        #region Xml Element Name
        /// <summary>
        /// Both GetElement and SetValuesFromXElement use these element names, which keeps writing
        /// and reading symmetric; every name is qualified with PFSchemaUtil.NS.
        /// </summary>
        public const string Element_Name = "CurveFitSetting";
        public const string CurveFitPythonFile_Element_Name = "CurveFitPythonFile";
        public const string CommunicationList_Element_Name = "CommunicationList";
        #endregion

        #region Constant Definition
        /// <summary>
        /// 曲線回帰Pythonのデフォルトパス
        /// </summary>
        private const string DefaultCurveFitPythonFile = @"Python\ipc_curvefit.pyc";

        /// <summary>
        /// ポート番号の開始値
        /// </summary>
        private const int DefaultBasePortNum = 51001;
        #endregion

        #region Fields
        /// <summary>
        /// 曲線回帰Pythonのファイルパス
        /// </summary>
        private ValueData<string> curveFitPythonFile;

        /// <summary>
        /// 通信情報
        /// </summary>
        private List<NetworkNode> portList;
        #endregion

        #region Property
        /// <summary>
        /// 曲線回帰Pythonのファイルパス
        /// </summary>
        public ValueData<string> CurveFitPythonFile
        {
            get { return this.curveFitPythonFile; }
            set { this.curveFitPythonFile = value; }
        }

        /// <summary>
        /// 通信情報
        /// </summary>
        public List<NetworkNode> PortList
        {
            get { return this.portList; }
            set { this.portList = value; }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// ユーザー設定を踏まえた曲線回帰向け設定
        /// </summary>
        public CurveFitSetting GetCurveFitSetting(UserSetting userSetting)
        {
            // The work is done on a clone, so the receiver is not modified and the caller gets an
            // object it can change on its own.
            CurveFitSetting retSetting = this.Clone() as CurveFitSetting;

            // ユーザー推論設定を反映
            if (userSetting != null && userSetting.CurveFitUserSetting != null)
            {
                // ユーザー設定値の整合性を維持するためにクローンを作成して
                CurveFitUserSetting usCopy = userSetting.CurveFitUserSetting.Clone() as CurveFitUserSetting;

                // 通信情報を設定
                retSetting.PortList = usCopy.PortList;
            }


            // The port list is replaced whenever a user curve-fit setting exists, and its contents
            // are not checked; the Python file path always comes from this instance.
            return retSetting;
        }

        #region GetInstance
        /// <summary>
        /// Reading applies no defaults, unlike DeepLearningEngineSetting, so the element is
        /// expected to carry both the CurveFitPythonFile and CommunicationList children.
        /// </summary>
        public static CurveFitSetting GetInstance(XElement element)
        {
            CurveFitSetting instance = new CurveFitSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        /// <summary>
        /// The Python file element is written first and the communication list second.
        /// SetValuesFromXElement looks children up by name, so this order matters only to other
        /// readers of the XML. Both properties must be set, because methods are called on them.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // 曲線回帰Python.pycファイルの絶対パス
            element.Add(this.CurveFitPythonFile.GetElement(CurveFitPythonFile_Element_Name));

            // ネットワーク情報リスト
            element.Add(this.GetElementCommunicationList(ns, CommunicationList_Element_Name, this.PortList));

            return element;
        }
        #endregion
        #region SetValuesFromXElement
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 曲線回帰Python.pycファイルの絶対パス
            this.CurveFitPythonFile = ValueData<string>.GetInstance(element.Element(ns + CurveFitPythonFile_Element_Name));

            // ネットワーク情報リスト
            this.PortList = GetInstanceCommunicationList(element.Element(ns + CommunicationList_Element_Name));
        }
        #endregion

        #region GetElementCommunicationList
        /// <summary>
        /// Communication情報 To XElement
        /// </summary>
        /// <returns></returns>
        private XElement GetElementCommunicationList(XNamespace ns, string targetElementName, List<NetworkNode> outputList)
        {
            XElement element = new XElement(ns + targetElementName);
            
            // 出力する通信情報リストを回して要素を作成
            for (int i = 0; i < outputList.Count; i++)
            {
                // Each node writes its own NetworkNode element, and the XML keeps the list order.
                element.Add(outputList[i].GetElement());
            }

            return element;
        }
        #endregion
        #region GetInstanceCommunicationList
        /// <summary>
        /// XElement To Communication情報
        /// </summary>
        /// <returns></returns>
        private static List<NetworkNode> GetInstanceCommunicationList(XElement element)
        {
            List<NetworkNode> instance = new List<NetworkNode>();

            // Port情報の要素を取得
            var NetworkElmList = element.Elements();

            // Port情報の要素を回してLIst情報を作成
            foreach (XElement NetworkElm in NetworkElmList)
            {
                // Every child element is parsed as a node whatever its name, so any other child
                // inside CommunicationList would also go through NetworkNode.GetInstance.
                instance.Add(NetworkNode.GetInstance(NetworkElm));
            }

            return instance;
        }
        #endregion
        #endregion
        #region GenDefault
        /// <summary>
        /// 設定クラスのデフォルト値定義
        /// </summary>
        /// <returns></returns>
        public static CurveFitSetting GenDefault()
        {
            // The default has the DefaultCurveFitPythonFile path and an empty list, which the loop
            // below fills.
            CurveFitSetting retSetting = new CurveFitSetting()
            {
                CurveFitPythonFile = new ValueData<string>() { Value = DefaultCurveFitPythonFile },
                PortList = new List<NetworkNode>()
            };

            // ポート
            for (int i = 0; i < 1; i++)
            {
                // The loop runs only once, so i is 0, giving port 51001 and local port 51002. Each
                // node takes two consecutive numbers, so a further iteration would use 51003 and
                // 51004.
                int port = DefaultBasePortNum + i * 2;

                NetworkNode networkNode = new NetworkNode()
                {
                    IP = "localhost",
                    Port = port,
                    LocalIP = "localhost",
                    LocalPort = port + 1
                };

                retSetting.portList.Add(networkNode);
            }

            return retSetting;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns>このインスタンスのコピー</returns>
        public object Clone()
        {
            // 値型とインスタンス共通のものをコピーする
            CurveFitSetting copyInstance = this.MemberwiseClone() as CurveFitSetting;

            // MemberwiseClone leaves both reference members shared, so each is replaced here: the
            // path with its own Clone, and the list with a new list of cloned nodes.
            copyInstance.CurveFitPythonFile = this.CurveFitPythonFile.Clone() as ValueData<string>;
            
            // IP情報
            copyInstance.PortList = new List<NetworkNode>();
            foreach (NetworkNode port in this.PortList)
            {
                copyInstance.PortList.Add(port.Clone() as NetworkNode);
            }

            return copyInstance;
        }
        #endregion
    }
}

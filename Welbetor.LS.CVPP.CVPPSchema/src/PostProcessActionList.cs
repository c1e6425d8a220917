/*
 * Groups the actions a post-process job runs: one optional move action, which may be a MoveAction
 * or a CorrectMoveAction, a list of send-to-analysis actions, and one optional data registration
 * action. GetElement nests each present action's element in that order, and SetValuesFromXElement
 * rebuilds them by element name. GetActionText joins the actions' display texts into one English
 * phrase. Setters raise PropertyChanged, queued on the WPF dispatcher from background threads.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;
using System;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// 実行するアクションのリストクラス
    /// </summary>
    [Serializable]
    public class PostProcessActionList : INotifyPropertyChanged
    {
        /// <summary>
        /// Element name that PostProcess looks up to find this list among its children.
        /// </summary>
        public static readonly string Schema_Name = "PostProcessActionList";

        /// <summary>
        /// Typed as the IMoveAction interface so either move variant can be held; GetElement writes
        /// whichever concrete element it is.
        /// </summary>
        private IMoveAction moveAction;
        /// <summary>
        /// 移動アクション
        /// </summary>
        public IMoveAction MoveAction
        {
            get { return moveAction; }
            set
            {
                moveAction = value;
                OnPropertyChanged("MoveAction");
            }
        }

        private List<SendAnalysisAction> sendAnalysisActionList;
        /// <summary>
        /// 解析へ転送アクションリスト
        /// </summary>
        public List<SendAnalysisAction> SendAnalysisActionList
        {
            get { return sendAnalysisActionList; }
            set
            {
                sendAnalysisActionList = value;
                OnPropertyChanged("SendAnalysisActionList");
            }
        }

        private DataRegistrationAction dataRegistrationAction;
        /// <summary>
        /// データ登録アクション
        /// </summary>
        public DataRegistrationAction DataRegistrationAction
        {
            get { return dataRegistrationAction; }
            set
            {
                dataRegistrationAction = value;
                OnPropertyChanged("DataRegistrationAction");
            }
        }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            // Each part is optional: a null move or registration action and a null send list write
            // nothing, so an empty list yields an empty element.
            if (this.MoveAction != null)
            {
                element.Add(this.MoveAction.GetElement(ns));
            }

            if (SendAnalysisActionList != null)
            {
                for (int index = 0; index < SendAnalysisActionList.Count; index++)
                {
                    element.Add(SendAnalysisActionList[index].GetElement(ns));
                }
            }

            if (this.DataRegistrationAction != null)
            {
                element.Add(this.DataRegistrationAction.GetElement(ns));
            }
            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A child-less element leaves all three properties as they were; for a freshly
            // constructed list they all stay null, including the send list.
            if (element.HasElements)
            {
                // Children are scanned in document order, and the first one named as either move
                // type wins; the loop stops there, so any later move element is ignored.
                foreach (var node in element.Elements())
                {
                    // The type is fully qualified because inside this class MoveAction names the
                    // IMoveAction property, which has no Schema_Name.
                    if (node.Name == ns + Welbetor.LS.CVPP.CVPPSchema.MoveAction.Schema_Name)
                    {
                        this.MoveAction = new MoveAction();
                        this.MoveAction.SetValuesFromXElement(node, ns);
                        break;
                    }

                    if (node.Name == ns + CorrectMoveAction.Schema_Name)
                    {
                        this.MoveAction = new CorrectMoveAction();
                        this.MoveAction.SetValuesFromXElement(node, ns);
                        break;
                    }
                }

                // Whenever the element has children, the send list is rebuilt, possibly empty,
                // from every child with the SendAnalysisAction name, keeping their document order.
                this.SendAnalysisActionList = new List<SendAnalysisAction>();
                var collection = element.Elements(ns + SendAnalysisAction.Schema_Name);

                foreach (var node in collection)
                {
                    var sav = new SendAnalysisAction();
                    sav.SetValuesFromXElement(node, ns);
                    this.SendAnalysisActionList.Add(sav);
                }

                XElement dataRegistrationActionNode = element.Element(ns + DataRegistrationAction.Schema_Name);
                if (dataRegistrationActionNode != null)
                {
                    this.DataRegistrationAction = new DataRegistrationAction();
                    this.DataRegistrationAction.SetValuesFromXElement(dataRegistrationActionNode, ns);
                }
                else
                {
                    // Cleared explicitly so that a registration action from before this load does
                    // not survive when the element has none.
                    this.DataRegistrationAction = null;
                }
            }
        }

        /// <summary>
        /// 新しいインスタンスを取得する
        /// </summary>
        /// <returns>アクションリストのインスタンス</returns>
        public static PostProcessActionList GetDefaultValue()
        {
            // Unlike a list made with new, the send list here is an empty list rather than null.
            return new PostProcessActionList
            {
                MoveAction = null,
                SendAnalysisActionList = new List<SendAnalysisAction>(),
                DataRegistrationAction = null
            };
        }

        /// <summary>
        /// 実行するアクションのテキストを取得する
        /// </summary>
        /// <returns>アクションのテキスト</returns>
        public string GetActionText()
        {
            List<string> actions = new List<string>();

            // Texts are collected as move, then registration, then send, whatever order the
            // elements had in the file.
            if (this.MoveAction != null)
            {
                actions.Add(this.MoveAction.ActionText);
            }

            if (this.DataRegistrationAction != null)
            {
                actions.Add(this.DataRegistrationAction.ActionText);
            }

            // Send actions contribute one shared text, SendAnalysisAction.ActionText, however many
            // there are.
            if (this.SendAnalysisActionList != null && sendAnalysisActionList.Count > 0)
            {
                actions.Add(SendAnalysisAction.ActionText);
            }

            string actionsText = "";
            var count = actions.Count;
            // Three texts A, B and C become "A, B and C", two become "A and B", one is returned as
            // is, and none gives an empty string.
            if (count > 1)
            {
                actionsText = string.Join(", ", actions.Take(count - 1)) + " and " + actions.Last();
            }
            else if (count == 1)
            {
                actionsText = actions.First();
            }

            return actionsText;
        }

        /// <summary>
        /// INotifyPropertyChangedの実装
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティが変更した時に通知する
        /// </summary>
        /// <param name="name">プロパティ名称</param>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                // Background-thread changes are posted to the WPF dispatcher; other threads notify
                // at once.
                if (Thread.CurrentThread.IsBackground)
                {
                    Action action = () =>
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                    };
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
                }
                else
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}

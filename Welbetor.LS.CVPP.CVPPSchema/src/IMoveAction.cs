using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// The move action of a post-process, either MoveAction or
    /// CorrectMoveAction, with the members PostProcessActionList calls.
    /// </summary>
    public interface IMoveAction
    {
        string ActionText { get; }

        XElement GetElement(XNamespace ns);

        void SetValuesFromXElement(XElement element, XNamespace ns);
    }
}

using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The protocol's object and link steps beneath their view models (AssembleObjectViewModel and
    /// EditLinkSettingViewModel raise their changes through the PF ViewModelBase, which asks WPF's
    /// Application, so Mono cannot run them). The objects' threshold steps are left out: the caption
    /// and name lists look each step up in the method infos, which ImageAnalyzingMethods (WPF) makes.
    /// </summary>
    public class ObjectAndLinkStepTests
    {
        internal static AnalysisProtocol NewProtocolWithTwoObjects()
        {
            var protocol = new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.TwoD }, ImagingAnalysisProtocol = new ImagingAnalysisProtocol() };
            var imaging = protocol.ImagingAnalysisProtocol;
            for (int ch = 1; ch <= 2; ch++)
            {
                var detect = DefaultProtocolCreator.GetDefaultObjectDetectSetting(ProtocolProvider.GetDetectObjectName(protocol), ProtocolProvider.GetDetectObjectCaption(protocol), ch, ZTargetEnum.TwoD);
                detect.ImagingAlgorithm = new ImagingAlgorithm();
                imaging.ObjectDetectSettingList.Add(detect);
                if (ch == 1)
                    imaging.ObjectLinkSettingList.Add(ProtocolProvider.GetDefaultObjectLinkSetting(ProtocolProvider.GetLinkTreeName(protocol), ProtocolProvider.GetLinkTreeCaption(protocol), detect));
            }
            return protocol;
        }

        /// <summary>
        /// The object step's first caption pass (AssembleObjectViewModel.ValidateCaption, on open) after the link
        /// step added the second object under the root with its defaults (the sub-link takes the object's caption):
        /// with the link step's flags no object is flagged, while a tree's caption still is.
        /// </summary>
        [Fact]
        public void ObjectStepAfterADefaultLink_FirstCaptionPassFlagsNoObjectButATreesCaption()
        {
            var nameChecking = NewProtocolWithTwoObjects().Clone() as AnalysisProtocol;
            var imaging = nameChecking.ImagingAnalysisProtocol;
            // As GetDefaultSubLinkSetting gives it (its IncludeToMany method comes from the WPF method catalogue).
            var child = imaging.ObjectDetectSettingList[1];
            imaging.ObjectLinkSettingList[0].SubLinkSettingList.Add(new SubLinkSetting { Name = ProtocolProvider.GetLinkName(nameChecking), LinkNode = child.Name, Caption = child.Caption, Relationship = RelationshipType.OneToMany });
            var captions = ProtocolProvider.GetCaptionList(nameChecking, true, false, true, true, false);

            foreach (var detect in imaging.ObjectDetectSettingList)
                Assert.True(ProtocolProvider.CheckCaptionOfObjectDetect(detect.Caption.Trim(), captions, out string none, 25), detect.Caption + ": " + none);
            Assert.False(ProtocolProvider.CheckCaptionOfObjectDetect(imaging.ObjectLinkSettingList[0].Caption, captions, out string message, 25));
            Assert.Equal(ProtocolProvider.Error_SameName_Message, message);
        }

        /// <summary>
        /// A root is one-to-one, the relationship that takes children (OpenAddNodeView_CanExecute); the
        /// second object added under it as the add step makes it (Include, one-to-many) validates, and a
        /// second tree taking the same object one-to-many is refused.
        /// </summary>
        [Fact]
        public void LinkStep_ARootTakesTheSecondObjectOneToMany_OnlyInOneTree()
        {
            var protocol = NewProtocolWithTwoObjects();
            var imaging = protocol.ImagingAnalysisProtocol;
            var child = imaging.ObjectDetectSettingList[1];
            SubLinkSetting AddChild(ObjectLinkSetting tree, string name)
            {
                var sub = new SubLinkSetting { Name = name, LinkNode = child.Name, Caption = child.Caption, ParentNode = tree.RootLinkSetting.Name, Relationship = RelationshipType.OneToMany, ImagingMethod = new ImagingMethod { MethodName = AnalysisMethodName.IncludeToMany } };
                tree.SubLinkSettingList.Add(sub);
                return sub;
            }
            var tree1 = imaging.ObjectLinkSettingList[0];
            var sub1 = AddChild(tree1, ProtocolProvider.GetLinkName(protocol));

            Assert.DoesNotContain(ProtocolProvider.CheckRelationOfTargetNode(tree1, imaging.ObjectLinkSettingList).Values, result => result.HasError);

            var tree2 = ProtocolProvider.GetDefaultObjectLinkSetting(ProtocolProvider.GetLinkTreeName(protocol), "Cell2", imaging.ObjectDetectSettingList[0]);
            imaging.ObjectLinkSettingList.Add(tree2);
            AddChild(tree2, ProtocolProvider.GetLinkName(protocol));
            var results = ProtocolProvider.CheckRelationOfTargetNode(tree1, imaging.ObjectLinkSettingList);
            Assert.Equal("other tree linked one to many.", results[sub1].GetSingleErrorMessage());
        }

        /// <summary>
        /// The link step's Add (GetDefaultSubLinkSetting reads IncludeToMany's info) and its node editor
        /// (the catalogue's Func_PFA_INHERITANCE_PARENTNODE methods) take the link methods from the method
        /// catalogue, which joins each to its parameters and info.
        /// </summary>
        [Fact]
        public void LinkStep_TheMethodCatalogueHoldsTheLinkMethods()
        {
            var catalogue = ImageAnalyzingInformation.Get(new Dictionary<int, ImageAnalyzingMethods>());

            foreach (var name in new[] { LinkMethodName.Include, LinkMethodName.IncludeToMany, LinkMethodName.Neighbor, LinkMethodName.NeighborToMany })
            {
                Assert.Equal(AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE, catalogue[name.ToString()].ImagingMethodInfo.MethodType);
                Assert.Contains("linkNode", catalogue[name.ToString()].ValueInfoMap.Keys);
            }
        }
    }
}

/*
 * An object-dictionary step that also carries a Delegate; GenerateIDAction invokes it with
 * DynamicInvoke.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using System;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public interface IImageProcessorAction : IUpdateObjectDicAction
    {
        Delegate Function { get; set; }
    }
}

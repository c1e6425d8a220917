/*
 * Declares sampling restrictions: Z bottom and top limits, messages, a well point test, AF-data
 * lookup by stage pulses and optional time index, and an image-view AF check.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface ISamplingRestrictedModel
    {
        decimal RestrictionMinimumZBottom { get; }

        decimal RestrictionMaximumZTop { get; }

        string ErrorMessageOfOutsideSampling { get; }
        string WarningChangedZ { get; }

        bool IsEnableCenterPoint(int wellID, decimal posX, decimal posY);
        Tuple<bool, string> HasAFData(int stageXPulse, int stageYPulse, Nullable<int> tIndex);

        bool CheckAFDataOfImageView(out string message);

    }
}

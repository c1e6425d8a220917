/*
 * Contract for a view model that adds and clears classes, builds a sample view, returns its
 * IMLClass list, answers a train-command check and yields thumbnail bytes.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Windows;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface IEditMLCommonDeepClassViewModel
    {
        

        void AddClass();

        void RemoveAllClass();

        void CreateSampleViewFromMap();



        List<IMLClass> GetMLClassList();


        bool CanExcuteTrainCommad();


        byte[] GetDeepBinaryHeaderThumbnailImage();
    }
}

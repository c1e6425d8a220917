using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The parameter edit chain beneath the imaging-method views: the factory that gives each
    /// method parameter its edit view model. (Setting a value raises PropertyChanged through the
    /// PF ViewModelBase, which asks WPF's Application, so only the building runs under Mono.)
    /// </summary>
    public class ParameterEditTests
    {
        [Fact]
        public void MethodParameters_GetEditViewModels_HiddenOnesNone()
        {
            var peakEnergy = ImageProcessorValueInfo.ValueInfo["PeakEnergy"];

            // The mask size, an int parameter, is edited as a number within the method's range.
            var maskSize = new ValueData<int> { Name = "maskSize", Value = 5 };
            var vm = Assert.IsType<NumericValueDataViewModel>(
                ValueDataViewModelFactory.Create(typeof(int), maskSize, peakEnergy["maskSize"], null));
            Assert.Equal(5m, vm.Value);
            Assert.Equal(3m, vm.Minimum);
            Assert.Equal(1001m, vm.Maximum);
            Assert.Equal("MaskSize [pixel]", vm.CaptionStr);
            Assert.Equal("maskSize", vm.Name);

            // isRoundZero has no attribute: it is not shown, so it gets no edit view model.
            Assert.Null(ValueDataViewModelFactory.Create(typeof(bool), new ValueData<bool> { Name = "isRoundZero", Value = true },
                peakEnergy["isRoundZero"], null));
        }

        [Fact]
        public void AnAnalysisObjectParameter_ShowsItsOwnCaptionAndDescription()
        {
            var info = new AnalysisObjectValueInfo { ObjectType = AnalysisObjectType.Image, Attribute = new ItemAttr { Caption = "Source", Description = "Input image" } };

            var vm = Assert.IsType<AnalysisObjectValueInfoViewModel>(
                ValueDataViewModelFactory.Create(typeof(string), new ValueData<string> { Name = "src", Value = "Ch1" }, info, null));
            Assert.Equal("Source", vm.Caption);
            Assert.Equal("Input image", vm.Description);
        }
    }
}

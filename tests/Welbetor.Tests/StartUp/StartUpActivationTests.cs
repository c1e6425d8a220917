using System.IO;
using Welbetor.LS.ICM.ActivationView;
using Xunit;

namespace Welbetor.Tests
{
    public class StartUpActivationTests
    {
        [Fact]
        public void StartupActivation_WithNoLicence_RefusesAndAsksForShutdown()
        {
            // The folder is only named and never created, so no licence can be found.
            var folder = Path.Combine(Path.GetTempPath(), "icm-activation-none-" + System.Guid.NewGuid().ToString("N"));
            // result starts non-null, so the null assert later proves the callback really ran and
            // passed null.
            CQVActivationCode result = new CQVActivationCode();
            bool? shutDown = null;
            var command = new ActivationSettingCommandModel { ShareActivationPath = folder };
            command.ActivationCompleted = (code, isShutDown) => { result = code; shutDown = isShutDown; };

            // Only the true argument is accepted.
            Assert.True(command.CanExecute(true));
            Assert.False(command.CanExecute(false));
            command.Execute(true, true);

            Assert.Null(result);
            Assert.True(shutDown);
        }

        [Fact]
        public void ActivationView_WithNoLicence_IsLockedAndShowsTheDialog()
        {
            // A null info folder leaves no activation directory. The view must then start locked,
            // with the dialog shown.
            using (var vm = new ActivationSettingViewModel { InfoFolderPath = null })
            {
                vm.Initialize();

                Assert.Equal(EActivationStatus.Locked, vm.ActivationStatus);
                Assert.False(vm.IsActivationStatusLicensed);
                Assert.True(vm.IsShowDialog);
                Assert.Null(vm.ActivatedResult);
                Assert.Contains("Activation directory does not exist.", vm.Message);
                Assert.False(vm.ActivationModeViewModel.CanContinueExecute());

                // Continue with a typed code still refuses.
                vm.ActivationCode = "AAAA-BBBB-CCCC";
                vm.SaveActivationInfo();
                Assert.Null(vm.ActivatedResult);
                Assert.Equal("LOCKED", vm.Status);
            }
        }
    }
}

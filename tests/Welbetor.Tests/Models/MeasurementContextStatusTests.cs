using System;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Model.ViewModels;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The statuses of the measurement context: every change of a status, and every handler the
    /// start (LoaderICM) hooks to one, looks its status object up by value, which throws when two
    /// names of the enum share that value.
    /// </summary>
    public class MeasurementContextStatusTests
    {
        static void EveryValueHasOneStatusObject<E>(StatusManager<E> manager) where E : Enum
        {
            foreach (E value in Enum.GetValues(typeof(E)))
            {
                Assert.Equal(value, manager.GetStatusObject(value).Status);
            }
        }

        [Fact]
        public void EveryStatusOfTheContext_HasOneStatusObjectPerValue()
        {
            var context = new MeasurementContextViewModel(new MeasurementContext());

            EveryValueHasOneStatusObject(context.MeasurementStatus);
            EveryValueHasOneStatusObject(context.RecordingMode);
            EveryValueHasOneStatusObject(context.EcquipmentStatus);
            EveryValueHasOneStatusObject(context.EquipmentSystemState);
            EveryValueHasOneStatusObject(context.ProtocolStatus);
            EveryValueHasOneStatusObject(context.WaterImmersionLensStatus);
        }
    }
}

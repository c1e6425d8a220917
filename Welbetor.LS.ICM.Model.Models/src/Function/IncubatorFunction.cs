/*
 * Gives each incubator device type a common Clean operation. The non-generic base exposes Clean
 * and the cleaning parameters. The generic layer stores the device and takes its parameters from
 * the system setting. Each concrete class drives its device back and forth between two commands
 * for the configured number of wipes, sleeping the configured delay after every command. Clean
 * blocks the calling thread for the whole cycle.
 */
using System.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Function
{
    /// <summary>
    /// 各インキュベータの各機能でのインタフェースが異なるので，それを統一する．
    /// </summary>
    public abstract class IncubatorFunction
    {
        public abstract void Clean();

        /// <summary>
        /// Set once, by the generic constructor; the concrete Clean methods read the wipe count and
        /// the delay from it.
        /// </summary>
        public virtual CleaningParameter CleaningParameter { get; protected set; }
    }

    /// <summary>
    /// 差分だけ実装する
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class IncubatorFunction<T> : IncubatorFunction
    {
        public IncubatorFunction(T incubator, SystemSetting setting)
        {
            Incubator = incubator;
            // A null setting, or a setting without cleaning parameters, falls back to a default
            // CleaningParameter, so Clean does not dereference a null parameter object.
            CleaningParameter = setting?.CleaningParameter ?? new CleaningParameter();
        }

        public T Incubator { get; private set; }
    }

    /// <summary>
    /// StageIncubator
    /// </summary>
    public class IncubatorFunctionIStageIncubatorSS2K : IncubatorFunction<IStageIncubatorSS2K>
    {
        public IncubatorFunctionIStageIncubatorSS2K(IStageIncubatorSS2K incubator, SystemSetting setting) : base(incubator, setting)
        {
        }

        public override void Clean()
        {
            //初期位置でインキュベータプレートを動かすと、差し込み部を壊す恐れがあるため、初期位置から離してから動かす
            for (int i = 0; i < CleaningParameter.CleanWipes; i++)
            {
                Incubator.SetPosition(StageCh.CH1, StagePosition.DEJEWS1D);
                Thread.Sleep(CleaningParameter.CleanDelay);
                Incubator.SetPosition(StageCh.CH1, StagePosition.DEJEWS2D);
                Thread.Sleep(CleaningParameter.CleanDelay);
            }
        }
    }

    /// <summary>
    /// SampleRack
    /// </summary>
    public class IncubatorFunctionISampleRack : IncubatorFunction<ISampleRack>
    {
        public IncubatorFunctionISampleRack(ISampleRack incubator, SystemSetting setting) : base(incubator, setting)
        {
        }

        public override void Clean()
        {
            for (int i = 0; i < CleaningParameter.CleanWipes; i++)
            {
                // Alternates a move to the wipe position with a SetMove(0) call, sleeping the
                // delay after each.
                Incubator.SetPosition(SampleRackPosition.DEW1S1);
                Thread.Sleep(CleaningParameter.CleanDelay);
                Incubator.SetMove(0);//エラーをなくす処理
                Thread.Sleep(CleaningParameter.CleanDelay);
            }
        }
    }
}

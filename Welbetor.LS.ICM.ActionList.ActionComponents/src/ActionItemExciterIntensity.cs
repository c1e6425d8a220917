/*
 * Sends each selected channel's light power to its source: laser channels go to the beam combiner
 * and lamp channels to the bright-field LED. BeamModel's recorded laser power is kept in step. On
 * a device error the model entry is set to null and the exception is rethrown. Channels with other
 * source types are left untouched.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;


namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemExciterIntensity : ActionItem
    {
        private AliasObject<Channel> currentChannelAlias;
        public AliasObject<Channel> CurrentChannelAlias
        {
            get { return currentChannelAlias; }
            set { currentChannelAlias = value; }
        }
        private SelectedChannelModel channelModel;
        public SelectedChannelModel ChannelModel
        {
            get { return channelModel; }
            set { channelModel = value; }
        }

        private BeamModel beamModel;
        public BeamModel BeamModel
        {
            get { return beamModel; }
            set { beamModel = value; }
        }

        private IBeam deviceBeamCombiner;

        public IBeam DeviceBeamCombiner
        {
            get { return deviceBeamCombiner; }
            set { deviceBeamCombiner = value; }
        }

        private IBrightField deviceBF;

        public IBrightField DeviceBF
        {
            get { return deviceBF; }
            set { deviceBF = value; }
        }



        public ActionItemExciterIntensity() { }

        public override ExecResult Exec()
        {
            foreach (var ch in ChannelModel.CurrentChannels)
            {
                // lasor
                if (ch.LightSource.Type == LightSourceType.Laser)
                {
                    // Beam
                    // ND:Position, Laser:PowerParamter, 
                    if (((Laser)ch.LightSource.Target).NDFilter != null)
                    {
                        try
                        {
                            // With an ND filter present the power goes to SetPos, otherwise to
                            // SetIntensity. In both cases the call targets the channel's
                            // LightSourceIndex and the power is cast to float.
                            DeviceBeamCombiner.SetPos(ch.LightSource.LightSourceIndex, (float)ch.LightSource.Power);
                        }
                        catch (Exception e)
                        {
                            // Clearing the entry before rethrowing leaves no earlier power value
                            // recorded for this beam.
                            BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = null;
                            throw e;
                        }
                    }
                    else
                    {
                        try
                        {
                            DeviceBeamCombiner.SetIntensity(ch.LightSource.LightSourceIndex, (float)ch.LightSource.Power);
                        }
                        catch (Exception e)
                        {
                            BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = null;
                            throw e;
                        }
                    }
                    // Reached only when the device call succeeded. The same index selects both the
                    // device channel and the BeamModel entry.
                    BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = ch.LightSource.Power;
                }

                if (ch.LightSource.Type == LightSourceType.Lamp)
                {
                    // Bright Field LED
                    try
                    {
                        // Adds 0.5 before truncating, so 42.5 gives 43 and 42.4 gives 42.
                        DeviceBF.SetIntensity((int)(ch.LightSource.Power + 0.5m));
                    }
                    catch (Exception e)
                    {
                        BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = null;
                        throw e;
                    }
                    
                }
            }

            // Returns the shared OK once every channel is done. An exception stops the loop
            // partway, leaving earlier channels already set.
            return base.Exec();
        }
    }
}

/*
 * Builds a protocol that only trains a deep-learning model. It carries the same default file
 * information as the analysis default and a single enabled train-only preprocess holding the given
 * setting. No range, channel, imaging or post-process settings are created.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
  public class DefaultTrainProtocolCreator
  {
    public static AnalysisProtocol Create(string userName, DeepLearningTrainSetting setting)
    {
      var now = DateTimeOffset.Now;
      var protocol = new AnalysisProtocol
      {
        IsValid = true,
        StructVersion = "1.0",
        ProtocolInformation = new FileInformation()
        {
          Name = "Default",
          CreateTime = now,
          CreateUser = userName,
          LastUpdateTime = now,
          LastUpdateUser = userName,
          Version = "1.0"
        },
        PreProcessList = new PreProcessList { new PreProcess { IsValid = true, ProcessType = PreProcessType.DeepLearningTrainOnly, DeepLearningTrainSetting = setting } },
      };
      return protocol;
    }
  }
}

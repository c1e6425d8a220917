/*
 * Upgrades an equipment configuration by repeatedly applying the function registered for its
 * current file version, until the version is "1.0" or has no registered function.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models
{
    public class EquipmentConfigurationUpdater
    {
        private Dictionary<string, Func<EquipmentConfiguration, EquipmentConfiguration>> UpdateFuncDic = new Dictionary<string, Func<EquipmentConfiguration, EquipmentConfiguration>>();


        public EquipmentConfigurationUpdater() { }


        public EquipmentConfiguration Update(EquipmentConfiguration equipmentConfiguration)
        {
            // Each function must move the version to a different key, or this loop never ends; an
            // unregistered version returns the input unchanged.
            while (equipmentConfiguration.FileInformation.Version != "1.0" && UpdateFuncDic.ContainsKey(equipmentConfiguration.FileInformation.Version))
            {
                var func = UpdateFuncDic[equipmentConfiguration.FileInformation.Version];
                equipmentConfiguration = func.Invoke(equipmentConfiguration);
            }
            return equipmentConfiguration;
        }
    }
}

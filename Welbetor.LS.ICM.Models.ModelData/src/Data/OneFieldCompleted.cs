/*
 * Holds a list of MethodPreviewCallbackInfo items, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class OneFieldCompleted
    {
        public List<MethodPreviewCallbackInfo> MethodPreviewCallbackInfoList { get; set; } 
    }
}

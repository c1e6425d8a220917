/*
 * Gives MakeCommandManager a parameterless constructor that does no work.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public partial class MakeCommandManager
    {
        public MakeCommandManager()
        {
        }
    }
}

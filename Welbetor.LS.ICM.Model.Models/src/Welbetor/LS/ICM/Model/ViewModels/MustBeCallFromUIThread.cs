/*
 * Marker attribute for methods, delegates and properties; it holds no data and checks nothing.
 */
using System;

namespace Welbetor.LS.ICM.Model.ViewModels
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Delegate | AttributeTargets.Property)]
    public class MustBeCallFromUIThread : Attribute
    {
        public MustBeCallFromUIThread()
            : base()
        {
        }

    }
}

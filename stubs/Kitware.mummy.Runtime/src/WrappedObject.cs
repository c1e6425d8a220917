// Stand-in written for this project for ActiViz's Kitware.mummy.Runtime: the base class of the
// wrapped VTK objects of the Kitware.VTK stand-in. Nothing native is wrapped, so disposing only
// marks the object as disposed.
using System;

namespace Kitware.mummy.Runtime
{
    public class WrappedObject : IDisposable
    {
        ~WrappedObject()
        {
            Dispose(false);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }
    }
}

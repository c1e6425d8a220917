// Stand-in written for this project for Kitware ActiViz (Kitware.VTK): the object base, the
// events and the collections that the 3D views call. Nothing native is wrapped and no event is
// raised by the stand-in itself: nothing is rendered and no mouse reaches a render window.
using System;
using System.Collections.Generic;
using Kitware.mummy.Runtime;

namespace Kitware.VTK
{
    public class vtkObjectBase : WrappedObject
    {
        /// <summary>True when this class or one of its bases carries the given name.</summary>
        public int IsA(string type)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                if (t.Name == type)
                {
                    return 1;
                }
            }
            return 0;
        }
    }

    public class vtkObjectEventArgs : EventArgs
    {
    }

    public class vtkObject : vtkObjectBase
    {
        public delegate void vtkObjectEventHandler(vtkObject sender, vtkObjectEventArgs e);

        private static long _clock;

        /// <summary>When the object was last modified, on one clock for all objects.</summary>
        internal ulong MTime;

        internal static ulong Tick() => (ulong)System.Threading.Interlocked.Increment(ref _clock);

        public virtual void Modified() => MTime = Tick();

        public event vtkObjectEventHandler EndEvt;
        public event vtkObjectEventHandler InteractionEvt;
        public event vtkObjectEventHandler LeftButtonPressEvt;
        public event vtkObjectEventHandler MiddleButtonPressEvt;
        public event vtkObjectEventHandler RightButtonPressEvt;
        public event vtkObjectEventHandler MouseMoveEvt;
        public event vtkObjectEventHandler MouseWheelForwardEvt;
        public event vtkObjectEventHandler MouseWheelBackwardEvt;

        public void RemoveAllHandlersForAllEvents()
        {
            EndEvt = null;
            InteractionEvt = null;
            LeftButtonPressEvt = null;
            MiddleButtonPressEvt = null;
            RightButtonPressEvt = null;
            MouseMoveEvt = null;
            MouseWheelForwardEvt = null;
            MouseWheelBackwardEvt = null;
        }
    }

    public class vtkCollection : vtkObject
    {
        internal readonly List<vtkObject> Items = new List<vtkObject>();
        private int _traversal;

        public int GetNumberOfItems() => Items.Count;

        public void InitTraversal() => _traversal = 0;

        internal vtkObject GetNextItemAsObject() => _traversal < Items.Count ? Items[_traversal++] : null;

        public vtkCollectionIterator NewIterator()
        {
            var it = new vtkCollectionIterator();
            it.SetCollection(this);
            return it;
        }
    }

    public class vtkCollectionIterator : vtkObject
    {
        private vtkCollection _collection;
        private int _index;

        internal void SetCollection(vtkCollection collection)
        {
            _collection = collection;
            _index = 0;
        }

        public vtkObject GetCurrentObject() => _collection != null && _index < _collection.Items.Count ? _collection.Items[_index] : null;
    }

    public class vtkPropCollection : vtkCollection
    {
        public vtkProp GetLastProp() => Items.Count > 0 ? (vtkProp)Items[Items.Count - 1] : null;
    }

    public class vtkVolumeCollection : vtkPropCollection
    {
    }

    public class vtkRendererCollection : vtkCollection
    {
        public vtkRenderer GetFirstRenderer() => Items.Count > 0 ? (vtkRenderer)Items[0] : null;
    }

    public class vtkLightCollection : vtkCollection
    {
        public vtkLight GetNextItem() => (vtkLight)GetNextItemAsObject();
    }
}

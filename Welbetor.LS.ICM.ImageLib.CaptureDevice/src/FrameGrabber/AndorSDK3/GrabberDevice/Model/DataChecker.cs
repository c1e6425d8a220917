/*
 * Keeps the addresses of queued buffers as a rotating list, in the order the camera should return
 * them. IsFirstData checks a returned value against the head, and MoveFirstToLast moves the head
 * to the tail once that buffer is queued again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    public class DataChecker<T> where T : struct
    {
        private LinkedList<T> datalist;


        public DataChecker(T[] dataarray)
        {
            datalist = new LinkedList<T>(dataarray);
        }


        public bool IsFirstData(T val)
        {
            return val.Equals(FirstData);
        }
        

        /// <summary>
        /// The list length never changes here; only the order rotates.
        /// </summary>
        public void MoveFirstToLast()
        {
            if(datalist != null)
            {
                T first = datalist.First();
                datalist.RemoveFirst();
                datalist.AddLast(first);
            }
        }


        /// <summary>
        /// Returns a copy for logging, or null when there is no list.
        /// </summary>
        public T[] Dump
        {
            get
            {
                T[] datarray = null;
                if(datalist != null)
                {
                    datarray = datalist.ToArray();
                }

                return datarray;
            }
        }


        private T FirstData
        {
            get
            {
                T first = default(T);
                if (datalist != null)
                {
                    first = datalist.First();
                }

                return first;
            }
        }
    }
}

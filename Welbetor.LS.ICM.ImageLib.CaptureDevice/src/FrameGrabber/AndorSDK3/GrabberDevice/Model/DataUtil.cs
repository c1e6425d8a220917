/*
 * Copies camera frames out of raw buffers, and computes 8-byte aligned sizes and addresses for
 * allocating buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice.Model
{
    public class DataUtil
    {
        /// <summary>
        /// コピー処理
        /// </summary>
        /// <param name="dst">先アドレス</param>
        /// <param name="src">元アドレス</param>
        /// <param name="size">コピーサイズ</param>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr dst, IntPtr src, int size);

        /// <summary>
        /// Allocates a new width*height array on every call and copies each row's width*2 bytes
        /// from offset stride*row, dropping the padding at the end of each row. For example, a
        /// 100-pixel row with a 208-byte stride copies 200 bytes and skips 8. With metadata, the 8
        /// bytes starting 16 bytes before imageSize are read as the clock value. Always returns 0.
        /// </summary>
        public static unsafe int GetActualImage(IntPtr buffer, int width, int height, int stride, ref ushort[] imageArray, bool useMetaData, int imageSize, ref Int64 time)
        {
            imageArray = new ushort[height * width];
            int nCopyByteSize = width * 2;

            fixed (ushort* ptr = imageArray)
            {
                for (int i = 0; i < height; i++)
                {
                    IntPtr dst = new IntPtr(ptr + (width * i));
                    IntPtr src = new IntPtr(((byte*)buffer.ToPointer()) + (stride * i));

                    CopyMemory(dst, src, nCopyByteSize);
                }

                // timestampclock value is sent as 8 bytes at the end of each frame.
                if (useMetaData)
                {
                    int nMetadataSize = 16;
                    Int64 timestampClock = 0;
                    IntPtr src = new IntPtr(((byte*)buffer.ToPointer()) + imageSize - nMetadataSize);

                    CopyMemory(new IntPtr(&timestampClock), src, 8); 
                    time = timestampClock;
                }
            }
            return 0;
        }

        /// <summary>
        /// 8バイト境界換算のバッファサイズを返します
        /// </summary>
        /// <param name="imageSizeBytes">イメージバッファのバイトサイズ</param>
        /// <returns>8バイト境界換算のバッファサイズ</returns>
        public static Int64 Get8ByteAlignedSize(Int64 imageSizeBytes)
        {
            return GetByteAlignedSize(imageSizeBytes, 8);
        }

        /// <summary>
        /// Adds alignment-1 bytes, the furthest GetByteAlignedAddr can move a start address
        /// forward.
        /// </summary>
        private static Int64 GetByteAlignedSize(Int64 imageSizeBytes, int alignment)
        {
            return imageSizeBytes + alignment - 1;
        }

        /// <summary>
        /// 8バイト境界換算のバッファアドレスを返します
        /// </summary>
        /// <param name="addr">バッファアドレス</param>
        /// <returns>8バイト境界換算のバッファアドレス</returns>
        public static Int64 Get8ByteAlignedAddr(Int64 addr)
        {
            return GetByteAlignedAddr(addr, 8);
        }

        /// <summary>
        /// Rounds up by adding alignment-1 and clearing the low bits: with alignment 8, 0x1003
        /// becomes 0x1008 and 0x1008 stays 0x1008. The mask works only when alignment is a power of
        /// two.
        /// </summary>
        private static Int64 GetByteAlignedAddr(Int64 addr, int alignment)
        {
            ulong inverted = (~(ulong)(alignment - 1));
            return ((addr + alignment - 1) & (Int64)inverted);
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PF.Utility.MediaFoundation
{
    /// <summary>
    /// The Media Foundation calls (mfplat.dll, mfreadwrite.dll) that MMSinkWriter makes. Each
    /// returns the HRESULT, which MFUtil.ThrowExceptionForHR turns into an exception.
    /// </summary>
    public static class Methods
    {
        /// <summary>
        /// Version is the MF version constant of mfapi.h. MFStartup must succeed before the other
        /// calls, and each successful call pairs with one MFShutdown.
        /// </summary>
        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFStartup(int Version, MFStartup dwFlags);

        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFShutdown();

        /// <summary>
        /// With a null byte stream, the writer creates the file at the URL and picks the container
        /// from its extension. Null attributes use the defaults.
        /// </summary>
        [DllImport("mfreadwrite.dll", ExactSpelling = true)]
        public static extern int MFCreateSinkWriterFromURL(
            [MarshalAs(UnmanagedType.LPWStr)] string pwszOutputURL,
            IMFByteStream pByteStream,
            IMFAttributes pAttributes,
            out IMFSinkWriter ppSinkWriter);

        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFCreateMediaType(out IMFMediaType ppMFType);

        /// <summary>
        /// The result is in 100-nanosecond units. Example: 30/1 gives 333333.
        /// </summary>
        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFFrameRateToAverageTimePerFrame(int unNumerator, int unDenominator, out long punAverageTimePerFrame);

        /// <summary>
        /// The new buffer starts with a current length of 0, so SetCurrentLength must be called
        /// after filling it.
        /// </summary>
        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFCreateMemoryBuffer(int cbMaxLength, out IMFMediaBuffer ppBuffer);

        /// <summary>
        /// Copies dwLines rows of dwWidthInBytes each, and the strides may be larger than the
        /// width. Example: a 640-pixel RGB32 row is 2560 bytes.
        /// </summary>
        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFCopyImage(IntPtr pDest, int lDestStride, IntPtr pSrc, int lSrcStride, int dwWidthInBytes, int dwLines);

        [DllImport("mfplat.dll", ExactSpelling = true)]
        public static extern int MFCreateSample(out IMFSample ppIMFSample);

        /// <summary>
        /// Width in the high 32 bits and height in the low 32 bits of one UINT64 attribute, as the
        /// inline MFSetAttributeSize of mfapi.h does.
        /// </summary>
        public static void MFSetAttributeSize(IMFMediaType pAttributes, Guid guidKey, uint unWidth, uint unHeight)
        {
            // The cast to ulong must come before the shift, because in C# a uint shifted by 32 is
            // not shifted at all. Example: 1920 x 1080 gives 0x0000078000000438.
            pAttributes.SetUINT64(guidKey, ((ulong)unWidth << 32) | unHeight);
        }

        /// <summary>
        /// Numerator in the high 32 bits and denominator in the low 32 bits, as the inline
        /// MFSetAttributeRatio of mfapi.h does.
        /// </summary>
        public static void MFSetAttributeRatio(IMFMediaType pAttributes, Guid guidKey, uint unNumerator, uint unDenominator)
        {
            // Example: 30000/1001 gives 0x00007530000003E9.
            pAttributes.SetUINT64(guidKey, ((ulong)unNumerator << 32) | unDenominator);
        }
    }

    public static class MFUtil
    {
        /// <summary>
        /// A failed HRESULT (negative) is thrown as its exception; success codes pass.
        /// </summary>
        public static void ThrowExceptionForHR(int hr)
        {
            // Only the sign is tested, so S_FALSE and other success codes return normally.
            if (hr < 0)
            {
                // Marshal picks the exception type from the code. A code it does not map becomes a
                // COMException.
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    /// <summary>
    /// Attribute keys and media type GUIDs of mfapi.h / mfidl.h.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// These values must match the SDK headers exactly. A wrong one still compiles, and only
        /// shows at runtime as a failed HRESULT or an attribute that is not recognized.
        /// </summary>
        public static readonly Guid MF_MT_MAJOR_TYPE = new Guid("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
        public static readonly Guid MF_MT_SUBTYPE = new Guid("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
        public static readonly Guid MF_MT_AVG_BITRATE = new Guid("20332624-fb0d-4d9e-bd0d-cbf6786c102e");
        public static readonly Guid MF_MT_INTERLACE_MODE = new Guid("e2724bb8-e676-4806-b4b2-a8d6efb44ccd");
        public static readonly Guid MF_MT_FRAME_SIZE = new Guid("1652c33d-d6b2-4012-b834-72030849a37d");
        public static readonly Guid MF_MT_FRAME_RATE = new Guid("c459a2e8-3d2c-4e44-b132-fee5156c7bb0");
        public static readonly Guid MF_MT_PIXEL_ASPECT_RATIO = new Guid("c6376a1e-8d0a-4027-be45-6d9a0ad39bb6");

        public static readonly Guid MFMediaType_Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid MFVideoFormat_H264 = new Guid("34363248-0000-0010-8000-00aa00389b71");
        public static readonly Guid MFVideoFormat_WMV3 = new Guid("33564d57-0000-0010-8000-00aa00389b71");
        public static readonly Guid MFVideoFormat_RGB32 = new Guid("00000016-0000-0010-8000-00aa00389b71");
    }

    public enum MFStartup
    {
        /// <summary>
        /// Must match the SDK value, since the enum is passed to MFStartup as its flags.
        /// </summary>
        FULL = 0
    }

    public enum MFVideoInterlaceMode
    {
        MFVideoInterlace_Progressive = 2
    }

    /// <summary>
    /// Passed only as null here, so no methods are declared.
    /// </summary>
    [ComImport, Guid("2cd2d921-c447-44a7-a13c-4adabfc247e3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFAttributes
    {
    }

    /// <summary>
    /// Passed only as null here, so no methods are declared.
    /// </summary>
    [ComImport, Guid("ad4c1b00-4bf7-422f-9175-756693d9130d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFByteStream
    {
    }

    /// <summary>
    /// The IMFAttributes slots up to SetGUID, in vtable order; the IMFMediaType methods behind them
    /// are not called.
    /// </summary>
    [ComImport, Guid("44ae0fa8-ea31-4109-8d2e-4cae4997c555"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFMediaType
    {
        /// <summary>
        /// Members must stay in vtable order: adding, removing or reordering one shifts every later
        /// slot and calls the wrong native method. They return void, so a failed HRESULT is thrown
        /// as an exception.
        /// </summary>
        void GetItem([In] ref Guid guidKey, IntPtr pValue);
        void GetItemType([In] ref Guid guidKey, out int pType);
        void CompareItem([In] ref Guid guidKey, IntPtr Value, out bool pbResult);
        void Compare(IMFAttributes pTheirs, int MatchType, out bool pbResult);
        void GetUINT32([In] ref Guid guidKey, out uint punValue);
        void GetUINT64([In] ref Guid guidKey, out ulong punValue);
        void GetDouble([In] ref Guid guidKey, out double pfValue);
        void GetGUID([In] ref Guid guidKey, out Guid pguidValue);
        void GetStringLength([In] ref Guid guidKey, out uint pcchLength);
        void GetString([In] ref Guid guidKey, IntPtr pwszValue, uint cchBufSize, out uint pcchLength);
        void GetAllocatedString([In] ref Guid guidKey, out IntPtr ppwszValue, out uint pcchLength);
        void GetBlobSize([In] ref Guid guidKey, out uint pcbBlobSize);
        void GetBlob([In] ref Guid guidKey, IntPtr pBuf, uint cbBufSize, out uint pcbBlobSize);
        void GetAllocatedBlob([In] ref Guid guidKey, out IntPtr ppBuf, out uint pcbSize);
        void GetUnknown([In] ref Guid guidKey, [In] ref Guid riid, out IntPtr ppv);
        void SetItem([In] ref Guid guidKey, IntPtr Value);
        void DeleteItem([In] ref Guid guidKey);
        void DeleteAllItems();
        /// <summary>
        /// LPStruct passes the Guid as a pointer to a GUID, which is the REFGUID the native setter
        /// takes. The ref Guid form in IMFSample passes it the same way.
        /// </summary>
        void SetUINT32([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, uint unValue);
        void SetUINT64([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, ulong unValue);
        void SetDouble([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, double fValue);
        void SetGUID([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, [In, MarshalAs(UnmanagedType.LPStruct)] Guid guidValue);
    }

    /// <summary>
    /// The IMFAttributes slots first, then the IMFSample methods up to AddBuffer, in vtable order.
    /// </summary>
    [ComImport, Guid("c40a00f2-b93a-4d80-ae8c-5a1c634f58e4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFSample
    {
        /// <summary>
        /// IMFSample derives from IMFAttributes, so these 30 inherited slots must come before its
        /// own methods.
        /// </summary>
        void GetItem([In] ref Guid guidKey, IntPtr pValue);
        void GetItemType([In] ref Guid guidKey, out int pType);
        void CompareItem([In] ref Guid guidKey, IntPtr Value, out bool pbResult);
        void Compare(IMFAttributes pTheirs, int MatchType, out bool pbResult);
        void GetUINT32([In] ref Guid guidKey, out uint punValue);
        void GetUINT64([In] ref Guid guidKey, out ulong punValue);
        void GetDouble([In] ref Guid guidKey, out double pfValue);
        void GetGUID([In] ref Guid guidKey, out Guid pguidValue);
        void GetStringLength([In] ref Guid guidKey, out uint pcchLength);
        void GetString([In] ref Guid guidKey, IntPtr pwszValue, uint cchBufSize, out uint pcchLength);
        void GetAllocatedString([In] ref Guid guidKey, out IntPtr ppwszValue, out uint pcchLength);
        void GetBlobSize([In] ref Guid guidKey, out uint pcbBlobSize);
        void GetBlob([In] ref Guid guidKey, IntPtr pBuf, uint cbBufSize, out uint pcbBlobSize);
        void GetAllocatedBlob([In] ref Guid guidKey, out IntPtr ppBuf, out uint pcbSize);
        void GetUnknown([In] ref Guid guidKey, [In] ref Guid riid, out IntPtr ppv);
        void SetItem([In] ref Guid guidKey, IntPtr Value);
        void DeleteItem([In] ref Guid guidKey);
        void DeleteAllItems();
        void SetUINT32([In] ref Guid guidKey, uint unValue);
        void SetUINT64([In] ref Guid guidKey, ulong unValue);
        void SetDouble([In] ref Guid guidKey, double fValue);
        void SetGUID([In] ref Guid guidKey, [In] ref Guid guidValue);
        void SetString([In] ref Guid guidKey, [MarshalAs(UnmanagedType.LPWStr)] string wszValue);
        void SetBlob([In] ref Guid guidKey, IntPtr pBuf, uint cbBufSize);
        void SetUnknown([In] ref Guid guidKey, IntPtr pUnknown);
        void LockStore();
        void UnlockStore();
        void GetCount(out uint pcItems);
        void GetItemByIndex(uint unIndex, out Guid pguidKey, IntPtr pValue);
        void CopyAllItems(IMFAttributes pDest);

        /// <summary>
        /// Sample time and duration are in 100-nanosecond units.
        /// </summary>
        void GetSampleFlags(out uint pdwSampleFlags);
        void SetSampleFlags(uint dwSampleFlags);
        void GetSampleTime(out ulong phnsSampleTime);
        void SetSampleTime(ulong hnsSampleTime);
        void GetSampleDuration(out ulong phnsSampleDuration);
        void SetSampleDuration(ulong hnsSampleDuration);
        void GetBufferCount(out uint pdwBufferCount);
        void GetBufferByIndex(uint dwIndex, out IMFMediaBuffer ppBuffer);
        void ConvertToContiguousBuffer(out IMFMediaBuffer ppBuffer);
        void AddBuffer(IMFMediaBuffer pBuffer);
    }

    /// <summary>
    /// The IMFMediaBuffer methods up to SetCurrentLength, in vtable order.
    /// </summary>
    [ComImport, Guid("045fa593-8799-42b8-bc8d-8968c6453507"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFMediaBuffer
    {
        /// <summary>
        /// Lock pairs with Unlock, and the pointer is valid only until Unlock. The max length is
        /// the allocated size; the current length is the number of bytes holding data.
        /// </summary>
        void Lock(out IntPtr ppbBuffer, out uint pcbMaxLength, out uint pcbCurrentLength);
        void Unlock();
        void GetCurrentLength(out uint pcbCurrentLength);
        /// <summary>
        /// Must not exceed the max length. Only this many bytes are read from the buffer.
        /// </summary>
        void SetCurrentLength(uint cbCurrentLength);
    }

    /// <summary>
    /// The IMFSinkWriter methods up to Finalize, in vtable order. Finalize is named DoFinalize
    /// here, because Finalize is the destructor name in C#.
    /// </summary>
    [ComImport, Guid("3137f1cd-fe5e-4805-a5d8-fb477448cb3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFSinkWriter
    {
        /// <summary>
        /// The returned index names the stream in SetInputMediaType, WriteSample and the other
        /// per-stream calls.
        /// </summary>
        void AddStream(IMFMediaType pTargetMediaType, out uint pdwStreamIndex);
        void SetInputMediaType(uint dwStreamIndex, IMFMediaType pInputMediaType, IMFAttributes pEncodingParameters);
        /// <summary>
        /// Call this after every AddStream and SetInputMediaType. No stream can be added once
        /// writing has begun.
        /// </summary>
        void BeginWriting();
        void WriteSample(uint dwStreamIndex, IMFSample pSample);
        void SendStreamTick(uint dwStreamIndex, long llTimestamp);
        void PlaceMarker(uint dwStreamIndex, IntPtr pvContext);
        void NotifyEndOfSegment(uint dwStreamIndex);
        void Flush(uint dwStreamIndex);
        /// <summary>
        /// Call once after the last sample. Until it succeeds, the output file is not complete.
        /// </summary>
        void DoFinalize();
    }
}

/*
 * Encodes a series of raw 32-bit RGB frames into a video file through the Media Foundation sink
 * writer. Callers set the public fields (path, size, frame rate, bit rate, output subtype) before
 * the first AddVideoStream call, which opens the writer lazily. Each call then copies one frame
 * into a sample and writes it with a running timestamp. Close completes the file, releases the COM
 * objects and shuts Media Foundation down; a later AddVideoStream opens again. COM errors are
 * rethrown through MFUtil.ThrowExceptionForHR.
 */
using System;
using System.Runtime.InteropServices;
using Welbetor.LS.PF.Utility.MediaFoundation;

namespace Welbetor.LS.PF.Utility
{
    public class MMSinkWriter
    {
        public string FilePath;
        public uint VIDEO_WIDTH;
        public uint VIDEO_HEIGHT;
        public uint VIDEO_FPS;
        public uint VIDEO_BIT_RATE;
        /// <summary>
        /// Output subtype, H.264 by default; it is read only in Open, so a change takes effect only
        /// before the writer is opened.
        /// </summary>
        public Guid VIDEO_ENCODING_FORMAT = Definitions.MFVideoFormat_H264;
        /// <summary>
        /// Input frames are always described as RGB32, which is why AddVideoStream assumes 4 bytes
        /// per pixel.
        /// </summary>
        private readonly Guid VIDEO_INPUT_FORMAT = Definitions.MFVideoFormat_RGB32;

        private IMFMediaType mediaTypeOut;
        private IMFMediaType mediaTypeIn;
        private IMFSinkWriter sinkWriter;
        private bool isOpen;
        private uint streamIndex;
        /// <summary>
        /// Presentation time of the next sample in 100-nanosecond units, advanced by rtDuration
        /// after every write.
        /// </summary>
        private ulong rtStart;
        private long rtDuration;

        private void Open()
        {
            try
            {
                // Media Foundation must be started before any sink writer or media type is
                // created; Close balances this with MFShutdown.
                MFUtil.ThrowExceptionForHR(Methods.MFStartup(0x00020070, MFStartup.FULL));
                MFUtil.ThrowExceptionForHR(Methods.MFCreateSinkWriterFromURL(FilePath, null, null, out sinkWriter));

                MFUtil.ThrowExceptionForHR(Methods.MFCreateMediaType(out mediaTypeOut));
                mediaTypeOut.SetGUID(Definitions.MF_MT_MAJOR_TYPE, Definitions.MFMediaType_Video);
                mediaTypeOut.SetGUID(Definitions.MF_MT_SUBTYPE, VIDEO_ENCODING_FORMAT);
                mediaTypeOut.SetUINT32(Definitions.MF_MT_AVG_BITRATE, VIDEO_BIT_RATE);
                mediaTypeOut.SetUINT32(Definitions.MF_MT_INTERLACE_MODE, (uint)MFVideoInterlaceMode.MFVideoInterlace_Progressive);
                Methods.MFSetAttributeSize(mediaTypeOut, Definitions.MF_MT_FRAME_SIZE, VIDEO_WIDTH, VIDEO_HEIGHT);
                Methods.MFSetAttributeRatio(mediaTypeOut, Definitions.MF_MT_FRAME_RATE, VIDEO_FPS, 1);
                Methods.MFSetAttributeRatio(mediaTypeOut, Definitions.MF_MT_PIXEL_ASPECT_RATIO, 1, 1);

                // streamIndex returned here identifies the stream in SetInputMediaType and in
                // every WriteSample.
                sinkWriter.AddStream(mediaTypeOut, out streamIndex);

                MFUtil.ThrowExceptionForHR(Methods.MFCreateMediaType(out mediaTypeIn));
                mediaTypeIn.SetGUID(Definitions.MF_MT_MAJOR_TYPE, Definitions.MFMediaType_Video);
                mediaTypeIn.SetGUID(Definitions.MF_MT_SUBTYPE, VIDEO_INPUT_FORMAT);
                mediaTypeIn.SetUINT32(Definitions.MF_MT_INTERLACE_MODE, (uint)MFVideoInterlaceMode.MFVideoInterlace_Progressive);
                Methods.MFSetAttributeSize(mediaTypeIn, Definitions.MF_MT_FRAME_SIZE, VIDEO_WIDTH, VIDEO_HEIGHT);
                Methods.MFSetAttributeRatio(mediaTypeIn, Definitions.MF_MT_FRAME_RATE, VIDEO_FPS, 1);
                Methods.MFSetAttributeRatio(mediaTypeIn, Definitions.MF_MT_PIXEL_ASPECT_RATIO, 1, 1);

                // 入力
                sinkWriter.SetInputMediaType(
                    streamIndex,       // Stream index.
                    mediaTypeIn,       // Input media type.
                    null);             // No encoding parameters.

                // Tell the sink writer to start accepting data.
                sinkWriter.BeginWriting();

                // Timestamps restart at zero each time a writer is opened, so every file's
                // timeline begins at time 0.
                rtStart = 0;
                rtDuration = 0;

                // Set only after every step has succeeded, so a failed Open leaves isOpen false
                // and the next AddVideoStream tries to open again.
                isOpen = true;
            }
            catch (COMException e)
            {
                MFUtil.ThrowExceptionForHR(e.HResult);
            }
        }

        public void AddVideoStream(IntPtr frame)
        {
            IMFSample pSample = null;
            IMFMediaBuffer pBuffer = null;
            try
            {
                // 開いているかチェック
                if (!this.isOpen)
                {
                    this.Open();
                }

                // Example: at VIDEO_FPS 7 this yields about 1,428,571 units per frame.
                MFUtil.ThrowExceptionForHR(Methods.MFFrameRateToAverageTimePerFrame((int)VIDEO_FPS, 1, out rtDuration));

                IntPtr pData = IntPtr.Zero;

                // Create a new memory buffer.
                int stride = (int)VIDEO_WIDTH * 4;
                // Example: 640 by 480 gives a stride of 2,560 and a buffer of 1,228,800 bytes;
                // frame must point to at least that many bytes with rows packed back to back.
                int cbBuffer = stride * (int)VIDEO_HEIGHT;
                MFUtil.ThrowExceptionForHR(Methods.MFCreateMemoryBuffer(cbBuffer, out pBuffer));

                uint dwMaxBufferLength;
                uint dwCurrentLength;

                // Lock the buffer and copy the video frame to the buffer.
                pBuffer.Lock(out pData, out dwMaxBufferLength, out dwCurrentLength);

                // Copies stride bytes per row for VIDEO_HEIGHT rows, using the same stride for
                // source and destination.
                MFUtil.ThrowExceptionForHR(Methods.MFCopyImage(pData, stride, frame, stride, stride, (int)VIDEO_HEIGHT));
                	
                pBuffer.Unlock();

                // Set the data length of the buffer.
                pBuffer.SetCurrentLength((uint)cbBuffer);

                MFUtil.ThrowExceptionForHR(Methods.MFCreateSample(out pSample));
                pSample.AddBuffer(pBuffer);
                // Example: at 7 fps the third frame gets start time 2,857,142.
                pSample.SetSampleTime((ulong)rtStart);
                pSample.SetSampleDuration((ulong)rtDuration);

                // WRITE サンプル
                sinkWriter.WriteSample(streamIndex, pSample);

                // UpdateTime
                rtStart += (ulong)rtDuration;
            }
            catch (COMException e)
            {
                MFUtil.ThrowExceptionForHR(e.HResult);
            }
            finally
            {
                if (pSample != null)
                {
                    // Releasing in finally frees each frame's sample and buffer even when writing
                    // fails.
                    Marshal.FinalReleaseComObject(pSample);
                }
                if (pBuffer != null)
                {
                    Marshal.FinalReleaseComObject(pBuffer);
                }
                pSample = null;
                pBuffer = null;
            }
        }

        public void Close()
        {
            try
            {
                if (sinkWriter != null)
                {
                    // Finalizing completes the output file; frames written after this need a fresh
                    // Open.
                    sinkWriter.DoFinalize();
                }
            }
            catch (COMException e)
            {
                MFUtil.ThrowExceptionForHR(e.HResult);
            }
            finally
            {
                if (mediaTypeOut != null)
                {
                    Marshal.FinalReleaseComObject(mediaTypeOut);
                }
                if (mediaTypeIn != null)
                {
                    Marshal.FinalReleaseComObject(mediaTypeIn);
                }
                if (sinkWriter != null)
                {
                    Marshal.FinalReleaseComObject(sinkWriter);
                }
                mediaTypeOut = null;
                mediaTypeIn = null;
                sinkWriter = null;
            }

            try
            {
                // Pairs with the MFStartup in Open; the finally clears isOpen even if shutdown
                // fails, so the next AddVideoStream reopens.
                MFUtil.ThrowExceptionForHR(Methods.MFShutdown());
            }
            finally
            {
                isOpen = false;
            }
        }
    }
}

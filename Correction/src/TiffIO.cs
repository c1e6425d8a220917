/*
 * Reads and writes single-frame, uncompressed 16-bit grayscale TIFF files through the WPF imaging
 * classes. Pixels are converted to and from flat ushort arrays and two-dimensional double, int and
 * bool arrays indexed [row, column]. Every reader decodes only the first frame, copies its pixels
 * assuming two bytes per pixel, and then unpacks them row by row. Writers clamp values into the
 * range 0 to 65535 and build a Gray16 frame. The double reader and writer split their rows across
 * ThreadUtil.ParallelFor.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Correction
{
    public class TiffIO
    {
        /// <summary>
        /// Returns the decoded frame together with its pixels as a row-major array, where pixel (x,
        /// y) sits at y * PixelWidth + x.
        /// </summary>
        public BitmapSource ReadTiff(string fileName, out ushort[] value)
        {
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                TiffBitmapDecoder decoder = new TiffBitmapDecoder(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                //一番目のFrameのみ読込み
                BitmapSource frame = decoder.Frames[0];

                value = new ushort[frame.PixelWidth * frame.PixelHeight] ;
                // The stride of 2 * PixelWidth bytes treats each pixel as one ushort, so the input
                // is read as 16-bit single-channel data.
                frame.CopyPixels( value, sizeof( ushort ) * frame.PixelWidth, 0 );

                return frame ;
            }
        }

        public void WriteTiff(string fileName, ushort[] value, int height, int width, double dpiX, double dpiY)
        {
            // value must hold width * height samples laid out row by row, matching the stride of 2
            // * width bytes.
            BitmapSource bitmap = BitmapSource.Create( width, height, dpiX, dpiY, PixelFormats.Gray16, null, value,
                                                        sizeof( ushort ) * width ) ;

            TiffBitmapEncoder encoder = new TiffBitmapEncoder() ;
            encoder.Frames.Add( BitmapFrame.Create( bitmap ) ) ;
            encoder.Compression = TiffCompressOption.None ;

            // FileMode.Create replaces any existing file.
            using( FileStream stream = new FileStream( fileName, FileMode.Create ) )
            {
                encoder.Save( stream ) ;
            }
        }

		public double[,] ReadTiff(string fileName )
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				TiffBitmapDecoder decoder = new TiffBitmapDecoder(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
				//一番目のFrameのみ読込み
				BitmapSource frame = decoder.Frames[0];

				ushort[] value = new ushort[frame.PixelHeight * frame.PixelWidth] ;
				frame.CopyPixels( value, sizeof( ushort ) * frame.PixelWidth, 0 );

				double[,] readData = new double[frame.PixelHeight, frame.PixelWidth] ;

                // Each call converts rows start to end - 1, so calls over different row ranges
                // write different cells of readData.
                Action<int, int> action = ( start,end ) =>
                    {
                        for( int y = start ; y < end ; y++ )
                        {
                            int tmp = y * frame.PixelWidth ;
                            for( int x = 0 ; x < frame.PixelWidth ; x++ )
                            {
                                readData[y,x] = value[tmp + x] ;
                            }
                        }
                    } ;
                ThreadUtil.ParallelFor( frame.PixelHeight, action ) ;
				
				return readData ;
			}
		}

        /// <summary>
        /// Fills the caller's buffer in place instead of allocating, so repeated reads of same-size
        /// images can reuse one array.
        /// </summary>
        public bool ReadTiff( string fileName, ref double[,] bufffer )
        {
            using( FileStream fileStream = new FileStream( fileName, FileMode.Open, FileAccess.Read ) )
            {
                TiffBitmapDecoder decoder = new TiffBitmapDecoder( fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default );
                //一番目のFrameのみ読込み
                BitmapSource frame = decoder.Frames[0] ;
                // Returns false without reading any pixels when the buffer is null or is not
                // exactly [PixelHeight, PixelWidth]; the caller must allocate it beforehand.
                if( bufffer == null || bufffer.GetLength( 1 ) != frame.PixelWidth || bufffer.GetLength( 0 ) != frame.PixelHeight )
                {
                    fileStream.Close() ;
                    return false ;
                }
                ushort[] value = new ushort[frame.PixelHeight * frame.PixelWidth] ;
                frame.CopyPixels( value, sizeof( ushort ) * frame.PixelWidth, 0 );

                double[,] writeArray = bufffer ;
                Action<int, int> action = ( start, end ) =>
                    {
                        for( int y = start ; y < end ; y++ )
                        {
                            int tmp = y * frame.PixelWidth ;
                            for( int x = 0 ; x < frame.PixelWidth ; x++ )
                            {
                                writeArray[y, x] = value[tmp + x] ;
                            }
                        }
                    } ;
                ThreadUtil.ParallelFor( frame.PixelHeight, action ) ;
            }
            return true ;
        }

		public void WriteTiff(string fileName, double[,] data)
		{
			int width = data.GetLength(1);
			int height = data.GetLength(0);
			//ushort用意
            WriteableBitmap bmp = new WriteableBitmap( width, height, 72, 72, PixelFormats.Gray16, null ) ;


            unsafe
            {
                // Lock gives exclusive access to the back buffer until Unlock, and the pointer is
                // used only between the two.
                bmp.Lock() ;
                ushort* sourcePointer = (ushort*)bmp.BackBuffer.ToPointer() ;
                // BackBufferStride may include row padding, so rows are addressed by the stride in
                // ushort units rather than by width.
                int rowPitch = bmp.BackBufferStride / sizeof( ushort ) ;
                Action<int, int> action = ( start, end ) =>
                    {
                        for( int u = start ; u < end ; u++ )
                        {
                            int t = u * rowPitch ;

                            for( int i = 0 ; i < width ; i++ )
                            {
                                // Negative values become 0 and values above 65535 become 65535;
                                // all others are truncated toward zero, so 1234.7 is written as
                                // 1234.
                                sourcePointer[i + t] = data[u,i] < 0 ? (ushort)0 :
                                       data[u, i] <= 65535 ? (ushort)data[u, i] :
                                       (ushort)65535 ;
                            }
                        }
                    } ;

                ThreadUtil.ParallelFor( height, action ) ;

                // Marks the whole image as changed while the buffer is still locked, before
                // Unlock.
                bmp.AddDirtyRect( new System.Windows.Int32Rect( 0, 0, bmp.PixelWidth, bmp.PixelHeight ) ) ;
                bmp.Unlock() ;
            }

            TiffBitmapEncoder encoder = new TiffBitmapEncoder() ;
            encoder.Frames.Add( BitmapFrame.Create( bmp ) ) ;
            encoder.Compression = TiffCompressOption.None ;

            using( FileStream stream = new FileStream( fileName, FileMode.Create ) )
            {
                encoder.Save( stream ) ;
            }
		}

		public void ReadTiff( string fileName, out int[,] readData )
		{
			using ( FileStream fileStream = new FileStream( fileName, FileMode.Open, FileAccess.Read ) )
			{
				TiffBitmapDecoder decoder = new TiffBitmapDecoder( fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default );
				//一番目のFrameのみ読込み
				BitmapSource frame = decoder.Frames[0];

				ushort[] value = new ushort[frame.PixelHeight * frame.PixelWidth] ;
				frame.CopyPixels( value, sizeof( ushort ) * frame.PixelWidth, 0 );

				readData = new int[frame.PixelHeight, frame.PixelWidth] ;

				for( int i = 0; i < frame.PixelHeight; i++ )
				{
					int j = i * frame.PixelWidth;

					for( int x = 0; x < frame.PixelWidth; x++ )
					{
						// Same unpacking as the double reader, but done on one thread.
						readData[i, x] = value[j + x];
					}
				}
			}
		}

		public void WriteTiff( string fileName, int[,] data )
		{
			int width = data.GetLength( 1 ) ;
			int height = data.GetLength( 0 ) ;
			//ushort用意
			ushort[] source = new ushort[width * height];

			int i, j, k;
			for( i = 0; i < height; i++ )
			{
				j = i * width;

				for( k = 0; k < width; k++ )
				{
					// Same clamping as the double writer; int values need no truncation.
					source[j + k] = data[i, k] < 0 ? (ushort)( 0 ) : data[i, k] <= 65535 ? (ushort)data[i, k] : (ushort)( 65535 ) ;
				}
			}

			// A stride of width * 2 bytes has no padding, which matches the packed source array.
			BitmapSource bitmap = BitmapSource.Create( width, height, 72, 72, PixelFormats.Gray16, null, source, width * 2 ) ;

			TiffBitmapEncoder encoder = new TiffBitmapEncoder() ;
			encoder.Frames.Add( BitmapFrame.Create( bitmap ) ) ;
			encoder.Compression = TiffCompressOption.None ;

			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				encoder.Save( stream ) ;
			}
		}

		public void ReadTiff( string fileName, out bool[,] readData )
		{
			using( FileStream fileStream = new FileStream( fileName, FileMode.Open, FileAccess.Read ) )
			{
				TiffBitmapDecoder decoder = new TiffBitmapDecoder( fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default ) ;
				//一番目のFrameのみ読込み
				BitmapSource frame = decoder.Frames[0] ;

                ushort[] value = new ushort[frame.PixelHeight * frame.PixelWidth] ;
				frame.CopyPixels( value, sizeof( ushort ) * frame.PixelWidth, 0 );

				readData = new bool[frame.PixelHeight, frame.PixelWidth];

				for( int i = 0; i < frame.PixelHeight; i++ )
				{
					int j = i * frame.PixelWidth;

					for( int x = 0; x < frame.PixelWidth; x++ )
					{
                        // Any nonzero sample reads as true, so a mask written with any nonzero
                        // setValue reads back unchanged.
                        readData[i,x] = value[j + x] > 0 ? true : false ;
					}
				}
			}
		}

        public void WriteTiff(string fileName, bool[,] data)
        {
            // True pixels are written as 1.
            WriteTiff( fileName, data, 1 ) ;
        }

        public void WriteTiff(string fileName, bool[,] data, ushort setValue )
        {
            int width = data.GetLength( 1 ) ;
            int height = data.GetLength( 0 ) ;
            //ushort用意
            ushort[] source = new ushort[width * height];

            int i, j, k;
            for( i = 0 ; i < height ; i++ )
            {
                j = i * width ;

                for( k = 0 ; k < width ; k++ )
                {
                    // false becomes 0 and true becomes setValue, so a setValue of 0 writes an
                    // all-zero image.
                    source[j + k] = data[i, k] ? setValue : (ushort)0 ;
                }
            }

            BitmapSource bitmap = BitmapSource.Create( width, height, 72, 72, PixelFormats.Gray16, null, source, width * 2 ) ;

            TiffBitmapEncoder encoder = new TiffBitmapEncoder() ;
            encoder.Frames.Add( BitmapFrame.Create( bitmap ) ) ;
            encoder.Compression = TiffCompressOption.None ;

            using( FileStream stream = new FileStream( fileName, FileMode.Create ) )
            {
                encoder.Save( stream ) ;
            }
        }
    }
}

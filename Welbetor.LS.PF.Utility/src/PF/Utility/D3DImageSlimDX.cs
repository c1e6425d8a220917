using System;
using System.Windows;
using System.Windows.Interop;
using SlimDX.Direct3D11;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// D3DImage that presents the shared SlimDX Direct3D 11 texture of the 3D viewer.
    /// The SlimDX stand-in (stubs/SlimDX) creates no device and gives no shared Direct3D 9 surface,
    /// so the texture is kept but no back buffer is set and nothing is shown.
    /// </summary>
    public class D3DImageSlimDX : D3DImage, IDisposable
    {
        private Texture2D backBufferTexture;

        /// <summary>
        /// Takes the texture the viewer renders into as the image's back buffer.
        /// </summary>
        public void SetBackBufferSlimDX(Texture2D texture)
        {
            this.backBufferTexture = texture;
        }

        /// <summary>
        /// Marks the whole back buffer dirty so that WPF presents the newly rendered frame.
        /// </summary>
        public void InvalidateD3DImage()
        {
            if (this.backBufferTexture == null || !this.IsFrontBufferAvailable || this.PixelWidth == 0 || this.PixelHeight == 0) return;

            this.Lock();
            this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
            this.Unlock();
        }

        /// <summary>
        /// Releases the back buffer.
        /// </summary>
        public void Dispose()
        {
            this.Lock();
            this.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            this.Unlock();
            this.backBufferTexture = null;
        }
    }
}

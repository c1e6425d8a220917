/*
 * Declares the standard sender-and-EventArgs callback type for capture events.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    public delegate void CaptureEventHandler(object sender, EventArgs e);
}

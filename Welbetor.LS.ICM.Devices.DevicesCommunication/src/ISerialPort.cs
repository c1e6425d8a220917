/*
 * Derives from SerialPort and redeclares its open, close, read, write and buffer-discard methods,
 * plus IsOpen, as virtual members that only call the base versions, so a subclass can override
 * them. These members hide the SerialPort members rather than override them. Virtual dispatch
 * therefore applies only when the object is used through this type or a subclass. A reference
 * typed as SerialPort still reaches the base members.
 */
using System.IO.Ports;
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class ISerialPort : SerialPort
    {
        #region Methods virtualized of SerialPort Class
        public virtual void Close() { base.Close(); }
        public virtual void DiscardInBuffer() { base.DiscardInBuffer(); }
        public virtual void DiscardOutBuffer() { base.DiscardOutBuffer(); }
        public virtual void Open() { base.Open(); }
        public virtual int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, count); }
        public virtual int Read(char[] buffer, int offset, int count) { return base.Read(buffer, offset, count); }
        public virtual int ReadByte() { return base.ReadByte(); }
        public virtual int ReadChar() { return base.ReadChar(); }
        public virtual string ReadExisting() { return base.ReadExisting(); }
        public virtual string ReadLine() { return base.ReadLine(); }
        public virtual string ReadTo(string value) { return base.ReadTo(value); }
        public virtual void Write(string text) { base.Write(text); }
        public virtual void Write(byte[] buffer, int offset, int count) { base.Write(buffer, offset, count); }
        public virtual void Write(char[] buffer, int offset, int count) { base.Write(buffer, offset, count); }
        public virtual void WriteLine(string text) { base.WriteLine(text); }
        #endregion

        #region Properties overrided of SerialPort
        /// <summary>
        /// IsOpen is hidden with the new keyword; the methods above hide their base members too,
        /// only without the keyword.
        /// </summary>
        public virtual new bool IsOpen { get { return base.IsOpen; } }
        #endregion
    }
}

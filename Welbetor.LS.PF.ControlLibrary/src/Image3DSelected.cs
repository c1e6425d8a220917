/*
 * Wraps one settable boolean in a class, so holders share it by reference.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    public class Image3DSelected
    {
        public bool Value { get; set; }
    }
}

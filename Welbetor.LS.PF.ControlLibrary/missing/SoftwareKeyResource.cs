namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// Written for the build (no part holds it): the analyzer's measurement data lists import it
    /// (using static) and use none of its members.
    /// </summary>
    public static class SoftwareKeyResource
    {
    }
}

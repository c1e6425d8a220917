namespace Welbetor.LS.ICM.ImageLib.Images;

using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

/// <summary>
/// ImageDescription decoder
/// 【Description】
///   Decodes ImageDescription to an instance of the ImageDescription class.
/// </summary>
public class ImageDescriptionDecoder
{
    /// <summary>
    /// An instance of the ImageDescription class is created from the string of ImageDescription.
    /// </summary>
    /// <param name="descriptionStr">ImageDescription</param>
    /// <returns>ImageDescription: An instance of the ImageDescription class is created from the string of ImageDescription.</returns>
	public static ImageDescription DecodeImageDescription(string descriptionStr)
	{
        // Null input returns null rather than an empty description.
        ImageDescription imageDescription = null;
		if (descriptionStr != null)
		{
            using (var strReader = new StringReader(descriptionStr))
            {
                // Throws on text that is not well-formed XML; nothing here catches it.
                XDocument xdoc = XDocument.Load(strReader);
                if (xdoc.Root.Name.LocalName == "ImageDescription")
                {
                    imageDescription = DecodeLegacy(descriptionStr, imageDescription);
                }
                else if (xdoc.Root.Name.LocalName == "OME")
                {
                    // Throws a NullReferenceException if the OME root lacks CustomAttributes or
                    // YCVImageDescription in the root's namespace.
                    string ycvDescription = xdoc.Root.Element(xdoc.Root.Name.Namespace + "CustomAttributes").Element(xdoc.Root.Name.Namespace + "YCVImageDescription").ToString();
                    int firstIndex = ycvDescription.IndexOf(">");
                    int lastIndex = ycvDescription.LastIndexOf("<");
                    // Equals lastIndex - firstIndex - 1, the inner text length. For "<a>xyz</a>":
                    // firstIndex 2, lastIndex 6, length 3, giving "xyz".
                    int lenght = ycvDescription.Length - firstIndex - (ycvDescription.Length - lastIndex) - 1;
                    string ycvDescriptionStrippedTag = ycvDescription.Substring(firstIndex + 1, lenght);
                    // The inner markup is rewrapped so the same ImageDescription deserializer
                    // handles both the plain and OME-embedded formats.
                    imageDescription = DecodeLegacy("<ImageDescription>" + ycvDescriptionStrippedTag + "</ImageDescription>", imageDescription);
                }
                else
                {
                    // An unrecognized root gives a non-null description flagged IsEmpty, so
                    // callers can tell it apart from null input.
                    imageDescription = new ImageDescription() { IsEmpty = true };
                }
            }
		}
        return imageDescription;
    }

    /// <summary>
    /// An instance of the ImageDescription class is created from the string of ImageDescription(old format).
    /// </summary>
    /// <param name="descriptionStr">ImageDescription</param>
    /// <param name="imageDescription">ImageDescription class</param>
    /// <returns>ImageDescription: An instance of the ImageDescription class is created from the string of ImageDescription(old format).</returns>
    private static ImageDescription DecodeLegacy(string descriptionStr, ImageDescription imageDescription)
    {
        // The incoming imageDescription argument is ignored and replaced by the deserialized
        // result.
        imageDescription = StringSerializer<ImageDescription>.DecodeFromXML(descriptionStr);

        return imageDescription;
    }

    /// <summary>
    /// An instance of the ImageDescription class is created from the string of ImageDescription(old format).
    /// </summary>
    /// <param name="descriptionStr">ImageDescription</param>
    /// <returns>ImageDescription: An instance of the ImageDescription class is created from the string of ImageDescription(old format).</returns>
    public static ImageDescription DecodeLegacy(string descriptionStr)
    {
        return StringSerializer<ImageDescription>.DecodeFromXML(descriptionStr);
    }
}

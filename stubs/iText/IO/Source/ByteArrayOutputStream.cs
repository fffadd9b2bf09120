// Stand-in for iText 7's iText.IO.Source.ByteArrayOutputStream: an in-memory output stream (the namespace is imported by the exporter).
using System.IO;

namespace iText.IO.Source
{
    public class ByteArrayOutputStream : MemoryStream
    {
    }
}

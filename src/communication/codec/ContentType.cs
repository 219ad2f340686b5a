/*
 * Wraps the content-type string a codec declares, such as "text/plain" from TextCodec.
 */
namespace com.garrarel.snowstorm.communication.codec
{
    public class ContentType
    {
        public readonly string HeaderRepresentation;

        public ContentType(string headerRepresentation)
        {
            HeaderRepresentation = headerRepresentation;
        }
    }
}

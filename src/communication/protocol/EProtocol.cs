/*
 * Transport kinds a channel constructor accepts; Tcp is the only value.
 */
namespace com.garrarel.snowstorm.communication.protocol
{
    public enum EProtocol
    {
        Tcp
    }
}

/*
 * Reasons passed to OnConnectionLost; IOError is the only value.
 */
namespace com.garrarel.snowstorm.communication.channel
{
    public enum EConnectionLossCause
    {
        IOError
    }
}

/*
 * Holds the session, and with it the access token, that a channel is built with.
 */
namespace com.garrarel.snowstorm.communication.driver
{
    public class CommunicationDriverBase
    {
        public readonly Session Session;

        public CommunicationDriverBase(Session session)
        {
            Session = session;
        }
    }
}

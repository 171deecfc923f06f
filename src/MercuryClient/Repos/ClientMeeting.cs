namespace MercuryClient.Repos;

public class ClientMeeting
{
}

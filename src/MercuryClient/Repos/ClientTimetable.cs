namespace MercuryClient.Repos;

public class ClientTimetable
{
}

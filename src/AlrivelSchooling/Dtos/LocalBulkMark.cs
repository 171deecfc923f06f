namespace AlrivelSchooling.Dtos;

public class LocalBulkMark
{
}

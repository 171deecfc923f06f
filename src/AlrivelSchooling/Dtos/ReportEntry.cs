namespace AlrivelSchooling.Dtos;

public class ReportEntry
{
}

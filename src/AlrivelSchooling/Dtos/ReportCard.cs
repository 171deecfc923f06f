namespace AlrivelSchooling.Dtos;

public class ReportCard
{
}

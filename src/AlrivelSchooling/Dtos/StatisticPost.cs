namespace AlrivelSchooling.Dtos;

public class StatisticPost
{
}

namespace AlrivelSchooling.Dtos;

public class ForecastGrade
{
}

namespace AlrivelSchooling.Dtos;

public class ScheduleWork
{
}

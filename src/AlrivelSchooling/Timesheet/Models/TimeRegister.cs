namespace AlrivelSchooling.Timesheet.Models;

public class TimeRegister
{
}

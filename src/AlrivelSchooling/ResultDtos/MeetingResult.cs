namespace AlrivelSchooling.ResultDtos;

public class MeetingResult
{
}

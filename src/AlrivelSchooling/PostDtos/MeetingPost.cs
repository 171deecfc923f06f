namespace AlrivelSchooling.PostDtos;

public class MeetingPost
{
}

namespace AlrivelSchooling.ResultDtos;

public class BehaviourNoteResult
{
}

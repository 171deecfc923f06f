namespace AlrivelSchooling.PostDtos;

public class BehaviourNotePost
{
}

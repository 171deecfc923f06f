namespace AlrivelSchooling.Models;

public class BehaviourNote
{
}

namespace AlrivelSchooling;

public class AssignmentPost
{
}

namespace AlrivelSchooling.Models;

public class Exam
{
}

namespace AlrivelSchooling.Models;

public class Student
{
}

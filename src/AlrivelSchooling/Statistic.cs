namespace AlrivelSchooling;

public class Statistic
{
}

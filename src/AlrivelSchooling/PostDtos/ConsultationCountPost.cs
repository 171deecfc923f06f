namespace AlrivelSchooling.PostDtos;

public class ConsultationCountPost
{
}

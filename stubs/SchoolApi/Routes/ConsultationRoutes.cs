namespace SchoolApi.Routes;

public static class ConsultationRoutes
{
    public static void MapConsultationRoutes(this IEndpointRouteBuilder api)
    {
    }
}

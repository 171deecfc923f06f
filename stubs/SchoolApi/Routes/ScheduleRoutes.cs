namespace SchoolApi.Routes;

public static class ScheduleRoutes
{
    public static void MapScheduleRoutes(this IEndpointRouteBuilder api)
    {
    }
}

namespace SchoolApi.Routes;

public static class WorkRoutes
{
    public static void MapWorkRoutes(this IEndpointRouteBuilder api)
    {
    }
}

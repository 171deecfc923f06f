namespace SchoolApi.Routes;

public static class CoreRoutes
{
    public static void MapCoreRoutes(this IEndpointRouteBuilder api)
    {
    }
}

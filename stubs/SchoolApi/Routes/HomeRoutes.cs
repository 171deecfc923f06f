namespace SchoolApi.Routes;

public static class HomeRoutes
{
    public static void MapHomeRoutes(this IEndpointRouteBuilder api)
    {
    }
}

namespace SchoolApi.Routes;

public static class ExamRoutes
{
    public static void MapExamRoutes(this IEndpointRouteBuilder api)
    {
    }
}

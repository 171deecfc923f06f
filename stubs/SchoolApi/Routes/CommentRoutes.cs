namespace SchoolApi.Routes;

public static class CommentRoutes
{
    public static void MapCommentRoutes(this IEndpointRouteBuilder api)
    {
    }
}

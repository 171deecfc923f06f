// Stand-in for the school's API server, which is no part of this project: a minimal API over an
// in-memory store seeded from seed.json, serving the routes that the MercuryClient repositories call.
using SchoolApi;
using SchoolApi.Routes;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
builder.Services.AddSingleton(_ => Db.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));

var app = builder.Build();
app.UseCors();

var api = app.MapGroup("/api");
api.MapCoreRoutes();
api.MapWorkRoutes();
api.MapExamRoutes();
api.MapCommentRoutes();
api.MapConsultationRoutes();
api.MapHomeRoutes();
api.MapScheduleRoutes();

app.Run();

public partial class Program;

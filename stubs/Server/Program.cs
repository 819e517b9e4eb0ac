// Stand-in for the deadlines server that the client talks to, which is not part of this project:
// the calls ApiClient and the view models make, with the data kept in memory. Listens on
// http://localhost:5000 unless --urls says otherwise; the admin PIN is the AdminPin setting, and
// with none set every admin call is refused.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

var gate = new object();
var students = new Dictionary<string, string>();
var subjects = new List<Subject>();
var deadlines = new List<Deadline>();
var completions = new Dictionary<(string Isu, int Id), DateTime>();
int nextSubjectId = 1, nextDeadlineId = 1;

IResult Fail(int status, string text) => Results.Text(text, statusCode: status);

string? Student(HttpRequest request)
{
    var isu = request.Headers["X-User-Isu"].ToString();
    return students.ContainsKey(isu) ? isu : null;
}

bool IsAdmin(HttpRequest request) =>
    app.Configuration["AdminPin"] is { Length: > 0 } pin && request.Headers.Authorization == $"Bearer {pin}";

app.MapGet("/api/auth/check-isu", (string? isu) =>
{
    if (string.IsNullOrWhiteSpace(isu)) return Fail(400, "Укажите номер ИСУ");
    lock (gate) return Results.Ok(new { exists = students.ContainsKey(isu.Trim()) });
});

app.MapPost("/api/auth/register", (Credentials body) =>
{
    if (string.IsNullOrWhiteSpace(body.Isu) || string.IsNullOrWhiteSpace(body.Pin)) return Fail(400, "Укажите номер ИСУ и ПИН-код");
    lock (gate)
    {
        if (!students.TryAdd(body.Isu.Trim(), body.Pin.Trim())) return Fail(409, "Этот номер ИСУ уже зарегистрирован");
        return Results.Ok();
    }
});

app.MapPost("/api/auth/login", (Credentials body) =>
{
    lock (gate)
    {
        if (!students.TryGetValue(body.Isu?.Trim() ?? "", out var pin)) return Fail(404, "Студент не найден");
        return pin == body.Pin?.Trim() ? Results.Ok() : Fail(401, "Неверный ПИН-код");
    }
});

app.MapGet("/api/deadlines", (HttpRequest request) =>
{
    lock (gate)
    {
        if (Student(request) is not { } isu) return Fail(401, "Войдите по номеру ИСУ");
        return Results.Ok(deadlines.OrderBy(d => d.DueDateUtc).Select(d =>
        {
            var done = completions.TryGetValue((isu, d.Id), out var at);
            return new
            {
                d.Id, d.Title, d.Description, d.DueDateUtc, isCompleted = done, completedAtUtc = done ? at : (DateTime?)null,
                d.SubjectId, subject = subjects.Find(s => s.Id == d.SubjectId), d.AttachmentUrls,
            };
        }).ToList());
    }
});

app.MapPut("/api/deadlines/{id:int}/toggle", (int id, HttpRequest request) =>
{
    lock (gate)
    {
        if (Student(request) is not { } isu) return Fail(401, "Войдите по номеру ИСУ");
        if (!deadlines.Exists(d => d.Id == id)) return Fail(404, "Дедлайн не найден");
        DateTime? completedAtUtc = null;
        if (!completions.Remove((isu, id))) completions[(isu, id)] = (completedAtUtc = DateTime.UtcNow).Value;
        return Results.Ok(new { isCompleted = completedAtUtc != null, completedAtUtc });
    }
});

app.MapGet("/api/subjects", (HttpRequest request) =>
{
    if (!IsAdmin(request)) return Fail(401, "Неверный ПИН администратора");
    lock (gate) return Results.Ok(subjects.ToList());
});

app.MapPost("/api/subjects", (NewSubject body, HttpRequest request) =>
{
    if (!IsAdmin(request)) return Fail(401, "Неверный ПИН администратора");
    if (string.IsNullOrWhiteSpace(body.Name)) return Fail(400, "Укажите название предмета");
    lock (gate)
    {
        var subject = new Subject(nextSubjectId++, body.Name.Trim(), body.ColorCode, body.DefaultClassTime);
        subjects.Add(subject);
        return Results.Ok(subject);
    }
});

app.MapDelete("/api/subjects/{id:int}", (int id, HttpRequest request) =>
{
    if (!IsAdmin(request)) return Fail(401, "Неверный ПИН администратора");
    lock (gate)
    {
        if (subjects.RemoveAll(s => s.Id == id) == 0) return Fail(404, "Предмет не найден");
        deadlines = deadlines.Select(d => d.SubjectId == id ? d with { SubjectId = 0 } : d).ToList();
        return Results.Ok();
    }
});

app.MapPost("/api/deadlines", (NewDeadline body, HttpRequest request) =>
{
    if (!IsAdmin(request)) return Fail(401, "Неверный ПИН администратора");
    if (string.IsNullOrWhiteSpace(body.Title)) return Fail(400, "Укажите название дедлайна");
    lock (gate)
    {
        if (body.SubjectId != 0 && !subjects.Exists(s => s.Id == body.SubjectId)) return Fail(400, "Предмет не найден");
        var deadline = new Deadline(nextDeadlineId++, body.Title.Trim(), body.Description, body.DueDateUtc.ToUniversalTime(), body.SubjectId, body.AttachmentUrls);
        deadlines.Add(deadline);
        return Results.Ok(deadline);
    }
});

app.Run();

record Credentials(string? Isu, string? Pin);
record NewSubject(string? Name, string? ColorCode, TimeSpan? DefaultClassTime);
record NewDeadline(string? Title, string? Description, DateTime DueDateUtc, int SubjectId, string? AttachmentUrls);
record Subject(int Id, string Name, string? ColorCode, TimeSpan? DefaultClassTime);
record Deadline(int Id, string Title, string? Description, DateTime DueDateUtc, int SubjectId, string? AttachmentUrls);

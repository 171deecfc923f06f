namespace AlrivelSchooling.Dtos;

/// <summary>A student's grade so far: their mark over the class's works.</summary>
public class ForecastGrade
{
    public StudentDto Student { get; set; }

    public ReportEntry Entry { get; set; }
}

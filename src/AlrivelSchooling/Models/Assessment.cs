namespace AlrivelSchooling.Models;

/// <summary>A teacher's assessment, scored 1 to 5.</summary>
public class Assessment
{
    public string TeacherId { get; set; }

    public DateTime Date { get; set; }

    public double Score { get; set; }

    public string Comment { get; set; }
}

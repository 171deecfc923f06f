using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

/// <summary>An exam paper: a work of the class counted in the exam with its weight (%).</summary>
public class ExamTestResult
{
    public Work Test { get; set; }
    public int Weight { get; set; }
}

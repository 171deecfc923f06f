/*
 * Holds a piece of class work, with its date, description, possible mark, type and board, as sent
 * to the API.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.PostDtos;

public class WorkPost
{
    public string Id { get; set; }

    public string ClassId { get; set; }

    public DateTime Date { get; set; }

    public string Description { get; set; }

    public int PossibleMark { get; set; }

    public WorkType Type { get; set; }

    public ExamBoard Board { get; set; }

    /// <summary>
    /// Copies seven fields of a Work, and any other Work data is left behind; a null Work gives
    /// null.
    /// </summary>
    public static explicit operator WorkPost(Work w) => w is null ? null : new()
    {
        Id = w.Id, ClassId = w.ClassId, Date = w.Date, Description = w.Description,
        PossibleMark = w.PossibleMark, Type = w.Type, Board = w.Board
    };
}

namespace Beldetro.Models;

/// <summary>
/// One business day on the day report; Date is the day on which it starts at 06:00.
/// </summary>
public class DaySummary
{
    public DateTime Date { get; set; }
    public decimal TotalPaid { get; set; }
    public decimal TotalUnpaid { get; set; }

    public string DisplayDate => $"{Date:dd/MM/yyyy}";
    public decimal TotalAmount => TotalPaid + TotalUnpaid;
}

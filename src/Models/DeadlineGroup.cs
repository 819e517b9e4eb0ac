/*
 * A dated bucket of deadlines. Count and CountBadge are read live from Deadlines, e.g. one item
 * shows "1 task", and raise no notifications.
 */
using System.Collections.ObjectModel;

namespace Client.Models;

public class DeadlineGroup
{
    public bool IsToday { get; set; }
    public int Count => Deadlines.Count;
    public string CountBadge => $"{Count} {(Count == 1 ? "task" : "tasks")}";
    public string DateHeader { get; set; } = string.Empty;
    public ObservableCollection<DeadlineDto> Deadlines { get; set; } = [];
}

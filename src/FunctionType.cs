/// <summary>
/// Functionopen table id of the daily-task feature (see FunctionId for the full list).
/// </summary>
public static class FunctionType
{
    public const int DailyTask = 5;
}

/// <summary>
/// Task table "type" values: 1 is a main task (achievement), 2 a daily task. TaskConfMgr treats
/// every value other than 1 as daily. Int constants, as they are compared with the int column.
/// </summary>
public static class TaskCategory
{
    public const int Main = 1;
    public const int Daily = 2;
}

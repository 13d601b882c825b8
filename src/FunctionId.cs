/// <summary>
/// Ids of the functionopen table (same ids MainWin uses: 1 sign, 2 turntable, 3 illustrated,
/// 4 store, 5 daily tasks, 6 achievements). QINAIDAO is the daily sign-in.
/// </summary>
public static class FunctionId
{
    public const int QINAIDAO = 1;
    public const int TURNTABLE = 2;
}

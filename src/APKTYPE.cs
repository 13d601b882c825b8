#region 模块1
/// <summary>
/// Values are explicit and not in declaration order: Development is 0, Release 1, Test 2.
/// </summary>
public enum APKTYPE
{
    Release = 1,//线上版本
    Development = 0,//联调版本
    Test = 2//测试版本
}
#endregion

using UnityEngine;
/// <summary>
/// Values are matched against task config by number, so they must not be renumbered.
/// </summary>
public enum TaskType
{
    Task1 = 1,  //BUY1 首次购买{0}道3星美食 category  
    Task2 = 2,   //BUY2 获得{0}关的{1}星
    Task3 = 3,   //BUY3 在第{0}关获得{1}点热度或第{2}关获得{3}星
    Task4 = 4,  //BUY4 首次购买场景       viewId
    Task5 = 5,   //BUY5 下场执行1次任意场景          
    Task6 = 6,    //BUY6 挑战关卡时失败{0}次
    Task7 = 7,  //BUY7 挑战关卡时返回主城{0}次
    Task8 = 8,   //BUY8 购买任意装饰品{0}件
    Task9 = 9,//BUY9 点击宝箱{0}次
    Task10 = 10,  //BUY10 将选定进入下场的任意食谱售出{0}件
    Task11 = 11, // BUY11 挑战{0}次关卡
    Task12 = 12,  //BUY12 领取{0}次离线收益
    Task13 = 13,  //BUY13 每天挑战{0}次关卡
}

public class Task 
{
    public int id;
    public int num;
    public bool received;
}

public class DailyRewardPackage
{
    public int id;
    public int num;
}

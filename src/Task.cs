/*
 * Plain records: task id, count, received flag; reward package id, count.
 */
using UnityEngine;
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

/*
 * Lazily created singleton that holds a dictionary from string keys to GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

//对象池管理器
public class PoolManager:Singleton<PoolManager>
{
    private Dictionary<string, GameObject> objPool = new Dictionary<string, GameObject>();
}

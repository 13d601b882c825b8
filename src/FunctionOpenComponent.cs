/*
 * Caches every function-open config by id at Init and answers whether a function is unlocked. Ids
 * must be unique, because Dictionary.Add throws on a duplicate, and looking up an unknown id
 * throws KeyNotFoundException.
 */
using System.Collections.Generic;
public class FunctionOpenComponent : Singleton<FunctionOpenComponent>
{
    private Dictionary<int, FunctionOpenConf> functionCf;

    protected override void Init()
    {
        base.Init();
        functionCf = new Dictionary<int, FunctionOpenConf>();
        FunctionOpenConf[] confs = Singleton<FunctionOpenConfMgr>.Instance.GetAllModel();
        for (int i = 0; i < confs.Length; i++)
        {
            functionCf.Add(confs[i].id, confs[i]);
        }
    }

    public FunctionOpenConf GetFunctionClData(int id)
    {
        return functionCf[id];
    }

    public bool CheckFunctionUnLockState(int id)
    {
        FunctionOpenConf cf = functionCf[id];
        if (cf.type == FunctionOpenCondition.Default)
        {
            return true;
        }

        if (cf.type == FunctionOpenCondition.PassLevel)
        {
            return Singleton<MissionComponent>.Instance.HasPassSomeMission(cf.limit);
        }

        // Condition types other than Default and PassLevel count as unlocked.
        return true;
    }
}

/*
 * Reads the chapter table and turns a chapter's unlock_3 text into integer arrays, caching the
 * result per chapter id in _unLockCondition.
 */
using System.Collections.Generic;


public class ChapterConfMgr : TableManager<ChapterConf, ChapterConfMgr>
{
    Dictionary<int, List<int[]>> _unLockCondition = new Dictionary<int, List<int[]>>();
    public override string TableName()
    {
        return "chapter";
    }

    /// <summary>
    /// Groups are split on ';' and numbers on ','. For example, "1,2;3,4" gives [1,2] and [3,4]. A
    /// null unlock_3 yields an empty list, and every piece must parse as an integer or int.Parse
    /// throws. Later calls return the cached list, so callers share one instance.
    /// </summary>
    public List<int[]> GetUnLockCondition(int chapterId) {
        List<int[]> unLockCondition;
        if (!_unLockCondition.TryGetValue(chapterId, out unLockCondition))
        {
            unLockCondition = new List<int[]>();

            string condition = GetModel(chapterId).unlock_3;
            if (condition != null)
            {
                var conArr = condition.Split(';');
                int condiNum = conArr.Length;
                for (int i = 0; i < condiNum; i++)
                {
                    var datas = conArr[i].Split(',');
                    int count = datas.Length;
                    int[] data = new int[count];
                    for(int j = 0; j < count; j++) 
                    {
                        data[j] = int.Parse(datas[j]);
                    }
                    unLockCondition.Add(data);
                }
            }
            _unLockCondition.Add(chapterId, unLockCondition);
        }
        return unLockCondition;
    }
}

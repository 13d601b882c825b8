/*
 * Holds one chapter row, keyed by id. Its name text is looked up through StringConfMgr on first
 * read and kept in _name.
 */
using System.Collections.Generic;


public class ChapterConf : ITableModel
{
    public int id;
    public int unlock_1;
    public int unlock_2;
    public string unlock_3;
    public int name;
    public string icon;

    public Dictionary<int, int> gifts;
    string _name;

    public object Key()
    {
        return id;
    }

    public string Name { 
        get {
            if (string.IsNullOrEmpty(_name)) {
                _name = Singleton<StringConfMgr>.Instance.GetLanguage(name);
            }
            return _name; 
        }
    }

    /// <summary>
    /// Returns the smallest gifts key above curNum, capped at 999. For example, keys 3, 6 and 9
    /// with curNum 5 give 6, and when no key is above curNum it returns 999.
    /// </summary>
    public int GetGiftStar(int curNum) {
        int giftStar = 999;
        foreach (var star in gifts.Keys) {
            if (star > curNum && star <= giftStar) {
                giftStar = star;
            }
        }
        return giftStar;
    }
}

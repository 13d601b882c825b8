/*
 * Shows one of three child objects, Level1 to Level3, as the current upgrade level. Awake caches
 * them, so SetLevel must not run before Awake.
 */
using UnityEngine;

public class UpGradeScript : MonoBehaviour {

    GameObject level1;
    GameObject level2;
    GameObject level3;

    void Awake()
    {
        level1 = transform.Find("Level1").gameObject;
        level2 = transform.Find("Level2").gameObject;
        level3 = transform.Find("Level3").gameObject;
    }

    public void SetLevel(int level)
    {
        // Values other than 1, 2 or 3 match no case and leave all three children as they were.
        switch(level)
        {
            // Each case sets all three objects, so exactly one stays active whatever was shown
            // before.
            case 1:
                {
                    level1.SetActive(true);
                    level2.SetActive(false);
                    level3.SetActive(false);
                    break;
                }

            case 2:
                {
                    level1.SetActive(false);
                    level2.SetActive(true);
                    level3.SetActive(false);
                    break;
                }

            case 3:
                {
                    level1.SetActive(false);
                    level2.SetActive(false);
                    level3.SetActive(true);
                    break;
                }
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}

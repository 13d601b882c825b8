/*
 * Spawns copies of a randomly chosen sprite under this transform at random intervals between
 * minUpdateTime and maxUpdateTime. Each copy slides along local X to moveDis over moveTime with
 * DOTween and is destroyed when its tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class MoveLoginFood : MonoBehaviour
{
    public float minUpdateTime = 1;
    public float maxUpdateTime = 2;
    [Range(4.5f, 5)]
    public float moveTime = 5;
    public float moveDis = 1200;
    public Transform[] sprites;
    float curTime;
    void Start()
    {
        curTime = UnityEngine.Random.Range(minUpdateTime, maxUpdateTime);
    }

    void Update()
    {
        this.curTime -= Time.deltaTime;
        if (curTime <= 0)
        {

            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // sprites.Length - 1 can be picked.
            var food = GameObject.Instantiate(sprites[UnityEngine.Random.Range(0, sprites.Length)].gameObject, this.transform);
            food.transform.localPosition = Vector3.zero;
            food.transform.DOLocalMoveX(this.moveDis, this.moveTime).onComplete = () =>
              {
                  GameObject.Destroy(food);
              };
            curTime = UnityEngine.Random.Range(minUpdateTime, maxUpdateTime);
        }
    }
}

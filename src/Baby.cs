/*
 * A serializable spawn entry that CityBorn picks from. InitBaby clones the body prefab at the
 * spawner's position, applies flip and sorting order, then calls Play. Play walks the clone to the
 * spawner's nextBorn, fades it out over one second and destroys it.
 */
using System;
using DG.Tweening;
using UnityEngine;


    [Serializable]
    public class Baby
    {
        [Header("动画")]
        public GameObject body;
        public enum FlipType
        {
            None = 0,
            X = 1
        }

        [Header("翻转")]
        public FlipType flip = FlipType.None;

        public void InitBaby(CityBorn born)
        {
            GameObject bodyInstance = GameObject.Instantiate(body);
            bodyInstance.transform.position = born.transform.position;
            SpriteRenderer spriteRenderer = bodyInstance.GetComponent<SpriteRenderer>();
            if (flip == FlipType.X)
            {
                spriteRenderer.flipX=true;
            }

            spriteRenderer.sortingOrder = born.babyOrder;

            Play(born, bodyInstance.transform);
        }


        public void Play(CityBorn born, Transform baby)
        {
            // With no nextBorn the clone is never moved or destroyed and stays where it spawned.
            if (born.nextBorn != null)
            {
                DTContorl.Move(baby, born.nextBorn.position, born.moveTime, () =>
                {
                    baby.GetComponent<SpriteRenderer>().DOFade(0, 1).onComplete = () =>
                    {
                        GameObject.Destroy(baby.gameObject);
                    };
                });
            }
        }
    }

/*
 * Spawns Baby entries on a random timer. Start sets the first delay, and Update counts it down by
 * frame time. Once it runs out, Update picks a random entry, calls InitBaby and draws a new delay.
 * More babies follow only when changeBaby is set and nextBorn exists; otherwise the first baby is
 * the only one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;


    public class CityBorn : MonoBehaviour
    {
        [Header("可生成的娃娃")]
        public List<Baby> Babies;

        public int babyOrder = 0;

        [Header("到达的位置(没有则表示在原地)")]
        public Transform nextBorn;

        [Header("移动时间")]
        public float moveTime;

        [Header("随机出生最小时间")]
        [Min(2)]
        public int minBornTime;

        [Min(2)]
        [Header("随机出生最大时间")]
        public int maxBornTime;

        [Header("是否要刷新当前的娃娃,原地不动的可不刷新")]
        public bool changeBaby;

        private float bornTime;

        private Baby curBaby;

        private void Awake()
        {
            // Disabling here keeps Update from indexing an empty list.
            if (Babies == null || Babies.Count == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            RandomBornTime();
        }

        void Update()
        {
            if (bornTime > 0)
            {
                bornTime -= Time.deltaTime;
                return;
            }

            if (changeBaby||curBaby==null)
            {
                if (curBaby != null && nextBorn == null)
                {
                    return;
                }
                curBaby = Babies[Random.Range(0, Babies.Count)];
                curBaby.InitBaby(this);
                RandomBornTime();
            }
        }

        private void RandomBornTime()
        {
            // The int overload excludes the max, so min 2 and max 5 give 2, 3 or 4 seconds.
            bornTime = Random.Range(minBornTime, maxBornTime);
        }
    }

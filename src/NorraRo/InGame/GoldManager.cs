/*
 * Keeps the gold pieces in play, drawing them from and returning them to an ObjectPuller pool.
 * ThrowAllGold turns each unbumped cover wall above level 1 into a gold piece flung outward from
 * the wall's position, and drops that wall back to level 1. TakeAllGold fades every piece in turn,
 * adds its Volume to CommonService.Gold and returns it to the pool. Both report completion through
 * a callback timed from the ConfigManager animation lengths rather than from the animations
 * themselves.
 */
using System.Collections.Generic;
using NorraRo.InGame.Wall;
using UnityEngine;
using BicUtil.ObjectPuller;
using System;
using NorraRo.Models;

namespace NorraRo.InGame
{
    public class GoldManager:MonoBehaviour
    {
        #region Field
        [SerializeField] GoldController goldPrefab;
        [SerializeField] RectTransform goldArea;
        [SerializeField] BicUtil.ObjectPuller.ObjectPuller goldPuller;
        [SerializeField] Transform goldPullingArea;
        #endregion Field

        #region serviceAccessor
        /// <summary>
        /// Counts pieces, not their Volume; TotalGoldEarned sums the Volume.
        /// </summary>
        public int MedalCount
        {
            get { return goldList.Count; }
        }
        public int TotalGoldEarned
        {
            get
            {
                int totalEarningGold = 0;

                for (int i = 0; i < goldList.Count; i++)
                {
                    totalEarningGold += goldList[i].Model.Volume.AsInt;
                }
                return totalEarningGold;
            }
        }
        #endregion serviceAccessor


        public event System.Action OnThrowGold = () => { };

        #region privateField
        /// <summary>現在存在しているゴールドのリスト</summary>
        List<GoldController> goldList = new List<GoldController>() ;
        #endregion privateField


        #region instancitation
        private void Awake()
        {
            init();
        }

        private IPullingObject getGoldInPulling()
        {
            return GameObject.Instantiate(goldPrefab);
        }
        private void destroyGoldInPulling(IPullingObject _pullingWallBox)
        {
            var goldController = _pullingWallBox as GoldController;
            // A piece handed back to the pool is moved under goldPullingArea.
            goldController.Parent = goldPullingArea;
        }
        #endregion instancitation

        #region publicMethod
        private void init()
        {
            goldPuller.Init(getGoldInPulling, destroyGoldInPulling);
        }
        /// <summary>すべてのゴールドを放り投げるメソッド</summary>
        public void ThrowAllGold(Action _callback)
        {
            float maxDelay = 0;

            foreach (WallCoverModel _wall in WallService.CoverTable)
            {
                #region checkWallHasBeGold
                if (_wall.Level.AsInt > 1 && !_wall.IsBumped.AsBool)
                {
                    // goldList does not grow during this loop because pieces are made inside the
                    // delayed calls, so the delay always lies between 0 and 1 second: with 3
                    // pieces already out it is Range(0, 4) / 4.
                    float delay = UnityEngine.Random.Range(0f, goldList.Count + 1f) / (goldList.Count + 1);
                    // Read now, because the delayed call runs later and sets the wall to level 1
                    // itself.
                    int goldLevel = _wall.Level.AsInt;

                    maxDelay = Mathf.Max(maxDelay, delay);

                    LeanTween.delayedCall(delay, () =>
                    {
                        GoldController gold = createGold(goldLevel);
                        gold.Model.Position.AsObject = _wall.InitialPosition.AsVector;
                        // The direction points from the origin of the wall coordinates through the
                        // wall, so a wall at (0, 100) sends its gold straight up at 150 to 249
                        // units.
                        float angle = Mathf.Atan2(_wall.InitialPosition.AsVector.y, _wall.InitialPosition.AsVector.x);
                        int power = UnityEngine.Random.Range(150, 250);
                        float x = power * Mathf.Cos(angle);
                        float y = power * Mathf.Sin(angle);

                        _wall.Level.AsInt = 1;
                        _wall.Binder.Controller.SetDisableWithAnimation();


                        gold.ThrowGold(new Vector2(x, y), ConfigManager.Instance.GoldThrowAnimationTime);

                        OnThrowGold();
                    });
                }
                #endregion checkWallHasBeGold
            }

            if(maxDelay>0)
            {
                // Waits for the last delayed throw plus one throw animation and 0.1 s; when no
                // wall qualifies, maxDelay stays 0 and the callback runs at once.
                LeanTween.delayedCall(maxDelay + ConfigManager.Instance.GoldThrowAnimationTime + 0.1f, _callback);
            }
            else
            {
                _callback();
            }
        }

        /// <summary>すべての獲得したゴールドを消すメソッド</summary>
        public void TakeAllGold(Action _callback)
        {
            int maxCount = goldList.Count;//ループ内で増加数を防ぐため、ループ前にゴールドの最大数を確定しておく
            float delay = ConfigManager.Instance.GoldDisableAnimatinoInterval;

            for (int i = 0; i < maxCount; i++)
            {
                GoldController gold = goldList[i];
                // Starts are staggered by i times the interval: with 0.1 s and five pieces, the
                // last one starts at 0.4 s.
                gold.SetDisableWithAnimation(() =>
                {
                    NorraRo.Data.CommonService.Gold.AsInt += gold.Model.Volume.AsInt;

                    goldPuller.PullingObject(gold);
                }, i * delay);
            }

            // The list empties at once, so MedalCount reads 0 before the fades end, while Gold
            // grows piece by piece in the callbacks.
            goldList.Clear();

            if(maxCount <= 0)
            {
                _callback();
            }
            else
            {
                // With a 0.5 s fade, a 0.1 s interval and five pieces, this waits 0.5 + 0.5 + 0.1
                // = 1.1 s.
                LeanTween.delayedCall(ConfigManager.Instance.GoldDisableAnimationTime + maxCount * delay + 0.1f, _callback);
            }
        }

        /// <summary>ゴールドを生成するメソッド</summary>
        private GoldController createGold(int _goldLevel)
        {
            GoldController gold = goldPuller.GetObject<GoldController>();
            gold.Parent = goldArea;
            gold.Model.Level.AsInt = _goldLevel;

            goldList.Add(gold);

            return gold;
        }
        #endregion publicMethod
    }
}

/*
 * Holds the gameplay tuning values set in the Unity Inspector and makes the scene's component
 * reachable through the static Instance property. Awake stores the component in a static field, so
 * classes that read ConfigManager.Instance, such as GameManager, GoldManager and WallService, get
 * null until that Awake has run. Those readers fetch each value at the moment they use it instead
 * of caching it, so a value changed in the Inspector during play is picked up on the next read.
 * For example, RewindTime feeds the rewind speed, and the gold animation times set how long
 * GoldManager waits before calling back.
 */
using UnityEngine;

namespace NorraRo.InGame
{
    /// <summary>
    /// ゲーム中のパラメータ（設定）を管理するクラス
    /// </summary>
    public class ConfigManager :MonoBehaviour
    {
        #region static
        /// <summary>インスタンス</summary>
        private static ConfigManager _instance = null;
        /// <summary>生成時のイベントハンドラー</summary>
        static void setSingletonObject(ConfigManager _object)
        {
            // There is no check for an existing instance: if two ConfigManager components wake,
            // the later one replaces the earlier, and nothing here clears the field when the
            // object is destroyed.
            _instance = _object;
        }
        /// <summary>ConfigManagerクラスのインスタンスへのゲッタ</summary>
        public static ConfigManager Instance
        {
            get
            {
                // Returns null until Awake runs; the callers in this code use the result directly,
                // so they depend on this component being in the scene.
                return _instance;
            }
        }
        #endregion ////////////////////////////////////////////////////////////////////// static

        /// <summary>
        /// Awake is used rather than Start so the instance is set before other objects' Start
        /// methods, such as GameManager.Start loading the first state, can reach it.
        /// </summary>
        private void Awake()
        {
            setSingletonObject(this);
        }


        #region Unity Inspector
        #region 打つ系
        /// <summary>撃つ力の倍率</summary>
        public float ShootPower = 50;
        #endregion ////////////////////////////////////////////////////////////////////// 打つ系

        #region 壁関連
        /// <summary>新しく生成する2つの壁の座標の最低距離</summary>
        public float MinimumDistanceBetweenTargets = 200f;

        /// <summary>壁の最大サイズ</summary>
        public int WallSplitSize = 100;

        /// <summary>壁の最大レベル</summary>
        public int WallLevelMax = 4;
        #endregion ////////////////////////////////////////////////////////////////////// 壁関連

        #region 他
        /// <summary>ドラッグ位置のコントロールのY座標オフセット設定</summary>
        public int ControlYOffset = 100;

        /// <summary>スロー再生時の制御</summary>
        public float SlowBallVelocity = 200;
        #endregion ////////////////////////////////////////////////////////////////////// 他

        #region バランス系
        /// <summary>ターゲットの最初のサイズ</summary>
        [Header("Ballance")]
        public float StartingTargetSize=100f;
    
        /// <summary>ターゲットの最小サイズ</summary>
        public float MinimumTargetSize=50f;
    
        /// <summary>指定回数回次嘔吐するごとにターゲットの縮小する大きさ</summary>
        public float DecrementTargetSizeByLeveling = 10;
    
        /// <summary>ターゲットのサイズを小さくするタイミング</summary>
        public int IntervalOfTargetSizeLeveling = 3;
        #endregion ////////////////////////////////////////////////////////////////////// バランス系

        #region アニメーション系
        #endregion ////////////////////////////////////////////////////////////////////// アニメーション系

        #region リプレイ時間系
        /// <summary>リプレイのスピード</summary>
        [Header("Animation")]
        public float RewindTime = 2;
        #endregion ////////////////////////////////////////////////////////////////////// リプレイ時間系

        #region アニメーション時間系
        /// <summary>ターゲットのアニメーション再生時間</summary>
        public float TargetAnimationTime= 0.2f;

        /// <summary>ゴールドが外へ射出されるアニメーション再生時間</summary>
        public float GoldThrowAnimationTime = 0.5f;

        /// <summary>ゴールドが消失するアニメーション再生時間</summary>
        public float GoldDisableAnimationTime = 0.5f;

        /// <summary>ゴールドが消失するアニメーションのインターバル</summary>
        public float GoldDisableAnimatinoInterval = 0.1f;

        /// <summary>壁が復活するアニメーションの時間</summary>
        public float WallRestoreAnimationTime = 0.3f;
        #endregion ////////////////////////////////////////////////////////////////////// アニメーション時間系
        #endregion Unity Inspector
    }
}

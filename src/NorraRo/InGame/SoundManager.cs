/*
 * Plays short sound effects in response to game events: wall splits, target bumps, gold throws and
 * the aim state turning to Shoot. Awake runs the base class setup and then subscribes each
 * handler, so the linked managers and the aim state must be ready by then. Each Play method reads
 * the shared sound setting and plays only when it equals 1.
 */
using UnityEngine;
using UnityEngine.UI;

using NorraRo.InGame.Aim;

using BicUtil.SingletonBase;

namespace NorraRo.InGame
{
    public class SoundManager : MonoBehaviourSoftBase<SoundManager>
    {
        [Header("LinkingObjects")]
        [SerializeField] private WallManager wallManager;
        [SerializeField] private TargetManager targetManager;
        [SerializeField] private GoldManager goldManager;
        [Header("ViewObjects")]
        [SerializeField] AudioSource shootSound;
        [SerializeField] AudioSource bumpedTargetSound;
        [SerializeField] AudioSource bumpedWallSound;
        [SerializeField] AudioSource coinSound;

        private void Awake()
        {
            base.Awake();
            init();
        }

        private void init()
        {
            // The wall split event passes an argument the sound does not need, so a lambda adapts
            // it to the parameterless PlayBumpedWall.
            wallManager.OnSplitWall += (obj) => {  PlayBumpedWall(); };
            targetManager.OnBumped += PlayBumpedTarget;
            goldManager.OnThrowGold += PlayCoin;

            // Plays the shoot sound (while the sound is ON) each time the aim state changes to Shoot.
            Data.GameService.AimState.SetOnChangedStateTo(AimState.Shoot, PlayShoot);
        }


        public void PlayShoot()
        {
            // Silent while the pause popup's sound switch is OFF.
            if (Data.CommonService.IsOnSound.AsInt == 1)
                shootSound.Play();
        }

        public void PlayBumpedTarget()
        {
            // Same setting check as PlayShoot; any value other than 1 keeps this sound silent.
            if (Data.CommonService.IsOnSound.AsInt == 1)
                bumpedTargetSound.Play();
        }

        public void PlayBumpedWall()
        {
            if (Data.CommonService.IsOnSound.AsInt == 1)
                bumpedWallSound.Play();
        }
        public void PlayCoin()
        {
            if (Data.CommonService.IsOnSound.AsInt == 1)
                coinSound.Play();
        }

    }
}

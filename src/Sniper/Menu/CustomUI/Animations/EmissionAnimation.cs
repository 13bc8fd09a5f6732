/*
 * Flies a burst of currency icons from one world position to another. Awake saves the instance in
 * a static field, so callers use the static Emit. Start moves the object under the object named
 * "Canvas" and hides every child Image; these Images are the icons that get reused. Emit records
 * the origin, destination and reward type, plays the matching sound and starts a coroutine. The
 * coroutine launches the icons one at a time. A call made while a burst is running, or with no
 * instance, is dropped.
 */
using Sniper.Entity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI.Animations
{
    public class EmissionAnimation : MonoBehaviour
    {
        [SerializeField]
        private Sprite _coinSprite = default;
        [SerializeField]
        private Sprite _dollarSprite = default;
        [SerializeField]
        private Sprite _expSprite = default;

        public float EmitRate = .1f;
        public float AnimationSpeed = 1f;
        public float Distortion = 5f;

        private Image[] _coins;

        private static EmissionAnimation _instance;

        private Vector3 _origin;
        private Vector3 _destination;
        private Reward.RewardType _rewardType;
        private bool _emitting;

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        private void Start()
        {
            transform.SetParent(GameObject.Find("Canvas").transform);
            _coins = GetComponentsInChildren<Image>();
            foreach (Image img in _coins)
            {
                img.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The positions go straight into transform.position for UI Images.
        /// </summary>
        public static void Emit(Vector3 worldPosFrom, Vector3 worldPosTo, Reward.RewardType currencyType)
        {
            if (_instance == null || _instance._emitting)
            {
                return;
            }

            _instance._origin = worldPosFrom;
            _instance._destination = worldPosTo;
            _instance._rewardType = currencyType;

            switch (currencyType)
            {
                case Reward.RewardType.Currency:
                    SoundManager.PlaySound(SoundManager.Sounds.Coins);
                    break;
                case Reward.RewardType.SuperCurrency:
                    SoundManager.PlaySound(SoundManager.Sounds.Dollars);
                    break;
                case Reward.RewardType.Exp:
                    SoundManager.PlaySound(SoundManager.Sounds.Experience);
                    break;
            }

            _instance.StartCoroutine(_instance.EmitRoutine());
        }

        private IEnumerator EmitRoutine()
        {
            // Cleared only after the last icon has been launched, so the whole burst takes about
            // icon count × EmitRate seconds. The last icons may still be flying after the flag
            // clears.
            _instance._emitting = true;
            foreach (Image coin in _coins)
            {
                switch (_rewardType)
                {
                    case Reward.RewardType.Currency:
                        coin.sprite = _coinSprite;
                        break;
                    case Reward.RewardType.SuperCurrency:
                        coin.sprite = _dollarSprite;
                        break;
                    case Reward.RewardType.Exp:
                        coin.sprite = _expSprite;
                        break;
                }

                // Each icon starts within ±Distortion on X and Y of the origin and ends within
                // ±Distortion of the destination. Z is 0 because the two-argument Vector3
                // constructor is used.
                coin.transform.position = new Vector3(Random.Range(-Distortion, Distortion) + _origin.x, Random.Range(-Distortion, Distortion) + _origin.y);
                coin.gameObject.SetActive(true);

                LeanTween.move(coin.gameObject, new Vector3(Random.Range(-Distortion, Distortion) + _destination.x, Random.Range(-Distortion, Distortion) + _destination.y), AnimationSpeed).setEaseInOutQuad();

                // Over AnimationSpeed seconds the icon fades in for the first 30%, holds for 40%
                // and fades out for 30%, matching the length of the move. It is then deactivated
                // so the next burst can reuse it. This needs a CanvasGroup on every icon.
                LTSeq sequence = LeanTween.sequence(true);
                sequence.append(LeanTween.alphaCanvas(coin.GetComponent<CanvasGroup>(), 1f, AnimationSpeed * .3f));
                sequence.append(AnimationSpeed * .4f);
                sequence.append(LeanTween.alphaCanvas(coin.GetComponent<CanvasGroup>(), 0f, AnimationSpeed * .3f));
                sequence.append(() =>
                {
                    coin.gameObject.SetActive(false);
                });
                // Staggers the launches; with EmitRate 0.1 and 10 icons, the last one leaves about
                // a second after the first.
                yield return new WaitForSeconds(EmitRate);
            }
            _emitting = false;
        }
    }
}
